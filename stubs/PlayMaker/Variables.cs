// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables (named values, "None" when a variable slot is left empty) and the owner choice.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public abstract class NamedVariable
	{
		public string Name { get; set; } = "";
		public bool UseVariable { get; set; }
		public bool IsNone => UseVariable && string.IsNullOrEmpty(Name);
	}

	[Serializable]
	public class FsmFloat : NamedVariable
	{
		public float Value { get; set; }
		public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
	}

	[Serializable]
	public class FsmInt : NamedVariable
	{
		public int Value { get; set; }
	}

	[Serializable]
	public class FsmBool : NamedVariable
	{
		public bool Value { get; set; }
		public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
	}

	[Serializable]
	public class FsmString : NamedVariable
	{
		public string Value { get; set; } = "";
	}

	[Serializable]
	public class FsmGameObject : NamedVariable
	{
		public GameObject Value { get; set; }
	}

	[Serializable]
	public class FsmVector3 : NamedVariable
	{
		public Vector3 Value { get; set; }
	}

	[Serializable]
	public class FsmObject : NamedVariable
	{
		public UnityEngine.Object Value { get; set; }
	}

	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	[Serializable]
	public class FsmOwnerDefault
	{
		public OwnerDefaultOption OwnerOption { get; set; }
		public FsmGameObject GameObject { get; set; } = new FsmGameObject();
	}

	// The variables an FSM declares, by name. Asking for a name the FSM doesn't have yet adds it,
	// so the host and the game share the same variable object.
	[Serializable]
	public class FsmVariables
	{
		List<NamedVariable> variables = new List<NamedVariable>();

		T Get<T>(string name) where T : NamedVariable, new()
		{
			int i = variables.FindIndex(v => v.Name == name);
			if (i >= 0 && variables[i] is T typed) return typed;
			var created = new T { Name = name };
			if (i >= 0) variables[i] = created; else variables.Add(created);
			return created;
		}

		public FsmFloat GetFsmFloat(string name) => Get<FsmFloat>(name);
		public FsmBool GetFsmBool(string name) => Get<FsmBool>(name);
		public FsmString GetFsmString(string name) => Get<FsmString>(name);
		public FsmGameObject GetFsmGameObject(string name) => Get<FsmGameObject>(name);
		public FsmObject GetFsmObject(string name) => Get<FsmObject>(name);
	}
}

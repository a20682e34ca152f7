// Stand-in for PlayMaker (HutongGames.PlayMaker): the inspector attributes its actions carry; they only hold their values.
using System;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// Each attribute class stores its constructor arguments in read-only properties, and an
	/// ActionCategory value is kept as its enum name.
	/// </summary>
	public enum ActionCategory { Math, Level }

	public enum UIHint { Variable }

	public sealed class ActionCategoryAttribute : Attribute
	{
		public string Category { get; }
		public ActionCategoryAttribute(string category) { Category = category; }
		public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
	}

	public sealed class TooltipAttribute : Attribute
	{
		public string Text { get; }
		public TooltipAttribute(string text) { Text = text; }
	}

	public sealed class UIHintAttribute : Attribute
	{
		public UIHint Hint { get; }
		public UIHintAttribute(UIHint hint) { Hint = hint; }
	}

	public sealed class RequiredFieldAttribute : Attribute { }

	public sealed class CheckForComponentAttribute : Attribute
	{
		public Type ComponentType { get; }
		public CheckForComponentAttribute(Type type) { ComponentType = type; }
	}

	public sealed class ObjectTypeAttribute : Attribute
	{
		public Type ObjectType { get; }
		public ObjectTypeAttribute(Type type) { ObjectType = type; }
	}

	public sealed class ActionSectionAttribute : Attribute
	{
		public string Section { get; }
		public ActionSectionAttribute(string section) { Section = section; }
	}
}

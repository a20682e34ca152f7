// Stand-in for Unity's engine (UnityEngine): legacy networking's NetworkView, its ids, RPC calls and BitStream, in one process.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum RPCMode { Server, Others, All, OthersBuffered, AllBuffered }

	[AttributeUsage(AttributeTargets.Method)] public sealed class RPC : Attribute { }

	public struct NetworkPlayer
	{
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer p && p.index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID
	{
		internal int id, levelPrefix;
		internal bool scene;
		internal NetworkPlayer owner;
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id && a.scene == b.scene; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return !(a == b); }
		public override bool Equals(object o) { return o is NetworkViewID v && v == this; }
		public override int GetHashCode() { return scene ? -id : id; }
		public override string ToString() { return scene ? "SceneID: " + id + " Level Prefix: " + levelPrefix : "AllocatedID: " + id; }
	}

	public struct NetworkMessageInfo
	{
		internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView view) { this.sender = sender; this.timestamp = timestamp; networkView = view; }
		public NetworkPlayer sender { get; }
		public double timestamp { get; }
		public NetworkView networkView { get; }
	}

	public class NetworkView : Behaviour
	{
		[NonSerialized] NetworkViewID id;
		[NonSerialized] bool hasId;
		public int group;

		// A view placed in the scene gets a scene id owned by the server; Network.Instantiate gives allocated ids.
		public NetworkViewID viewID
		{
			get
			{
				if (!hasId) Assign(Network.NewSceneID());
				return id;
			}
		}
		public bool isMine { get { return viewID.owner == Network.player; } }
		internal void Assign(NetworkViewID value) { id = value; hasId = true; }

		public void RPC(string name, RPCMode mode, params object[] args)
		{
			args = args ?? new object[0];
			if (!Network.isServer && !Network.isClient)
			{
				Debug.LogError("Can't send RPC function '" + name + "' since no connection was started.");
				return;
			}
			Network.Sent(this, name, mode, args);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer))
				Deliver(name, args, Network.player);
		}

		// Runs the [RPC] methods called `name` on every script of this object, as a received call does.
		internal void Deliver(string name, object[] args, NetworkPlayer sender)
		{
			if (this == null) return;
			bool found = false;
			foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = FindRpc(script.GetType(), name, args.Length);
				if (m == null) continue;
				found = true;
				ParameterInfo[] ps = m.GetParameters();
				object[] call = ps.Length == args.Length ? (object[])args.Clone()
					: args.Concat(new object[] { new NetworkMessageInfo(sender, Network.time, this) }).ToArray();
				bool fits = true;
				for (int i = 0; i < args.Length; i++)
					fits &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (!fits)
				{
					Debug.LogError("RPC '" + name + "' on '" + gameObject.name + "': the parameters sent don't match the RPC declaration");
					continue;
				}
				try
				{
					object result = m.Invoke(script, call);
					if (result is IEnumerator routine) script.StartCoroutine(routine);
				}
				catch (TargetInvocationException e) { Player.Log(e.InnerException); }
			}
			if (!found)
				Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}

		static MethodInfo FindRpc(Type type, string name, int argCount)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == argCount || (ps.Length == argCount + 1 && ps[argCount].ParameterType == typeof(NetworkMessageInfo))) return m;
				}
			return null;
		}

		// OnSerializeNetworkView of the observed script (the first one of this object that has it), writing into or reading from the stream.
		internal void Serialize(BitStream stream, NetworkMessageInfo info)
		{
			// This stub has no observed property, so the first script found with
			// OnSerializeNetworkView is called. Unity calls the component assigned to
			// NetworkView.observed.
			foreach (MonoBehaviour script in gameObject.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = script.GetType().GetMethod("OnSerializeNetworkView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, new[] { typeof(BitStream), typeof(NetworkMessageInfo) }, null);
				if (m == null) continue;
				try { m.Invoke(script, new object[] { stream, info }); }
				catch (TargetInvocationException e) { Player.Log(e.InnerException); }
				return;
			}
		}
	}

	// The values a view's scripts write for the other peers and read back on them, in order, as bytes.
	public class BitStream
	{
		readonly MemoryStream data = new MemoryStream();
		BinaryWriter writer;
		BinaryReader reader;
		internal double timestamp;

		internal BitStream() { writer = new BinaryWriter(data); }
		public bool isWriting { get { return writer != null; } }
		public bool isReading { get { return reader != null; } }
		internal void StartReading()
		{
			writer?.Flush();
			writer = null;
			data.Position = 0;
			reader = reader ?? new BinaryReader(data);
		}

		float Value(float v)
		{
			if (isWriting) { writer.Write(v); return v; }
			try { return reader.ReadSingle(); }
			catch (EndOfStreamException) { Debug.LogError("BitStream: read past the end of the data"); return v; }
		}
		/// <summary>
		/// Only float, int, bool, Vector3 and Quaternion can be serialized in this stub. Unity's
		/// BitStream also has Serialize overloads for char, short, NetworkPlayer and NetworkViewID,
		/// and a float overload taking a maxDelta.
		/// </summary>
		public void Serialize(ref float value) { value = Value(value); }
		public void Serialize(ref int value)
		{
			if (isWriting) { writer.Write(value); return; }
			try { value = reader.ReadInt32(); }
			catch (EndOfStreamException) { Debug.LogError("BitStream: read past the end of the data"); }
		}
		public void Serialize(ref bool value)
		{
			if (isWriting) { writer.Write(value); return; }
			try { value = reader.ReadBoolean(); }
			catch (EndOfStreamException) { Debug.LogError("BitStream: read past the end of the data"); }
		}
		public void Serialize(ref Vector3 value) { value = new Vector3(Value(value.x), Value(value.y), Value(value.z)); }
		public void Serialize(ref Quaternion value) { value = new Quaternion(Value(value.x), Value(value.y), Value(value.z), Value(value.w)); }
	}
}

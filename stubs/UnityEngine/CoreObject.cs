// Stand-in for Unity's engine (UnityEngine): objects, game objects, components and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName;
		public virtual string name { get { return objName; } set { objName = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return id; }
		public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return id; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj != null) Player.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj != null) Player.DestroyNow(obj); }
		/// <summary>
		/// allowAssets is ignored here, so any object is destroyed. Unity refuses to destroy an
		/// asset with DestroyImmediate unless allowAssets is true, and logs an error instead.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowAssets) { DestroyImmediate(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Player.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Player.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Player.Clone(original, null, null); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Player.Live())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}
		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }
		public static Object[] FindObjectsOfTypeIncludingAssets(Type type)
		{
			var found = FindObjectsOfType(type).ToList();
			lock (assets) found.AddRange(assets.Select(w => w.TryGetTarget(out Object o) ? o : null).Where(o => o != null && type.IsInstanceOfType(o)));
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}
		// Objects that are not in a scene (materials, textures, data assets), found by FindObjectsOfTypeIncludingAssets.
		static readonly List<WeakReference<Object>> assets = new List<WeakReference<Object>>();
		public Object()
		{
			if (!(this is GameObject) && !(this is Component))
				lock (assets) { if (assets.Count % 256 == 255) assets.RemoveAll(w => !w.TryGetTarget(out _)); assets.Add(new WeakReference<Object>(this)); }
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keepOnLoad, isTemplate;
		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag only compares strings. Unity throws
		/// when a tag that is not defined in the tag manager is assigned.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// There is no range check here. Unity accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			isTemplate = Player.makingTemplate > 0;
			AddComponent(typeof(Transform));
			if (!isTemplate) Player.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue) return false;
				Transform p = transform.parent;
				return p == null ? !isTemplate : p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			var before = Player.ActiveStates(this);
			activeSelfValue = value;
			Player.ActivationChanged(before);
		}
		public void SetActiveRecursively(bool state)
		{
			var before = Player.ActiveStates(this);
			foreach (Transform t in transform.Tree()) t.gameObject.activeSelfValue = state;
			Player.ActivationChanged(before);
		}
		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Player.FillSerialized(c, 0);
			components.Add(c);
			Player.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Player.FindType(className)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = Player.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Player.Send(this, methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			foreach (Transform t in transform.Tree().ToList())
				if (t.gameObject.activeInHierarchy) any |= Player.Send(t.gameObject, methodName, value, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = transform; t != null; t = t.parent) any |= Player.Send(t.gameObject, methodName, value, SendMessageOptions.DontRequireReceiver);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Player.Live().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
				{
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Player.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Player.Live().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer));
			// Every primitive except the sphere gets a BoxCollider here. Unity gives capsules and
			// cylinders a CapsuleCollider, and planes and quads a MeshCollider.
			go.AddComponent(type == PrimitiveType.Sphere ? typeof(SphereCollider) : typeof(BoxCollider));
			go.renderer.sharedMaterial = new Material((Shader)null) { name = "Default-Material" };   // as Unity gives a primitive
			return go;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool active { get { return go.active; } set { go.active = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessageUpwards(methodName, value, options); }

		public Renderer renderer { get { return go.renderer; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }
		public Light light { get { return go.light; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public NetworkView networkView { get { return go.networkView; } }
		public GUIText guiText { get { return go.guiText; } }
		public GUITexture guiTexture { get { return go.guiTexture; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (go != null && go.activeInHierarchy && Player.Awoken(this))
					Player.Send(this, value ? "OnEnable" : "OnDisable", null);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;
		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Player.StartRoutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(string methodName) { Player.StopRoutines(this, r => r.methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { Player.StopRoutines(this, r => r.Holds(routine)); }
		public void StopCoroutine(Coroutine routine) { Player.StopRoutines(this, r => r == routine); }
		public void StopAllCoroutines() { Player.StopRoutines(this, r => true); }

		public void Invoke(string methodName, float time) { Player.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Player.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Player.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Player.CancelInvokes(this, methodName); }
		public bool IsInvoking() { return Player.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Player.IsInvoking(this, methodName); }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// No Awake or OnEnable is sent to the new instance here. Unity calls both when
		/// CreateInstance makes a ScriptableObject.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { var o = (ScriptableObject)Activator.CreateInstance(type, true); Player.FillSerialized(o, 0); return o; }
		public static ScriptableObject CreateInstance(string className) { return CreateInstance(Player.FindType(className)); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Only 0 or 1 here. Unity reports intermediate progress while the load runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public int priority { get; set; }
		/// <summary>
		/// The loader here ignores this, so a level loads at the end of the frame even when it is
		/// false. Unity holds the load near 0.9 progress until it is set to true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitFor;
		internal float waitUntil;
		internal bool done;
		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { this.owner = owner; this.methodName = methodName; stack.Push(routine); }
		internal bool Holds(IEnumerator e) { return stack.Contains(e); }
	}
}

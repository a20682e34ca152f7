// Stand-in for Unity's engine (UnityEngine): the player loop, scenes, Time and Application. `Player` is the host API
// (stand-in only): a host or test registers scene builders, builds objects as a scene load would, and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
		static readonly List<Scene> scenes = new List<Scene>();
		static readonly List<LevelRequest> levelRequests = new List<LevelRequest>();
		static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
		internal static int makingTemplate;
		static int building;

		/// <summary>Names of the levels loaded, in order (host API).</summary>
		public static readonly List<string> LoadedLevels = new List<string>();
		/// <summary>Exceptions thrown by the game's code and logged, as Unity logs them (host API).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;

		class Scene { public int index; public string name; public Action build; }
		class LevelRequest { public int index = -1; public string name; public bool additive; public AsyncOperation op; }
		class Invocation { public MonoBehaviour owner; public string name; public float time, rate; }

		public static void Reset()
		{
			foreach (GameObject go in all.ToList()) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			all.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear(); scenes.Clear(); levelRequests.Clear();
			LoadedLevels.Clear(); Exceptions.Clear(); OpenedUrls.Clear(); QuitRequested = false;
			Time.Reset(); Application.loadedLevel = 0; Application.loadedLevelName = ""; Application.platform = RuntimePlatform.WindowsPlayer; SystemInfo.deviceModel = "PC";
			Network.ResetHost(); Input.Reset(); GUI.Reset(); Gizmos.Reset(); Graphics.Reset(); Resources.Reset(); Application.RegisterLogCallback(null); Physics.HostRaycast = null;
		}

		public static void RegisterScene(string name, Action build) { RegisterScene(scenes.FirstOrDefault(s => s.name == name)?.index ?? (scenes.Count == 0 ? 0 : scenes.Max(s => s.index) + 1), name, build); }
		public static void RegisterScene(int index, string name, Action build)
		{
			scenes.RemoveAll(s => s.index == index || s.name == name);
			scenes.Add(new Scene { index = index, name = name, build = build });
		}
		internal static bool HasScene(string name, int index) { return scenes.Any(s => s.name == name || (name == null && s.index == index)); }

		/// <summary>Creates objects as a scene load does: Awake and OnEnable run once all of them exist with their fields set.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { if (--building == 0) AwakePending(); }
		}
		/// <summary>Makes a prefab: a template kept out of the scene, whose components wake only in its instances.</summary>
		public static GameObject Prefab(Func<GameObject> make)
		{
			makingTemplate++;
			try { return make(); } finally { makingTemplate--; }
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }
		public static void RunSeconds(float seconds) { float end = Time.time + seconds; while (Time.time < end) Step(); }
		/// <summary>Runs frames until the condition holds (waiting in real time for background work such as WWW), at most maxSeconds of real time.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 10f)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > maxSeconds) return false;
				Step();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		public static void Step()
		{
			foreach (Behaviour b in Behaviours().Where(b => !b.started).ToList())
				if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.started) { b.started = true; Call(b, "Start", null, false); }
			CallAll("FixedUpdate");
			CallAll("Update");
			foreach (Invocation inv in invokes.Where(i => i.time <= Time.time).ToList())
			{
				if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (inv.rate < 0f) invokes.Remove(inv); else inv.time += Math.Max(inv.rate, 0.0001f);
				if (!Call(inv.owner, inv.name, null, true)) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
			}
			foreach (Coroutine co in routines.ToList())
				if (Ready(co, false)) Advance(co);
			CallAll("LateUpdate");
			// Called once per frame here. Unity calls OnGUI several times a frame, once for each
			// GUI event such as layout, repaint and input.
			CallAll("OnGUI");
			foreach (Coroutine co in routines.ToList())
				if (Ready(co, true)) Advance(co);
			foreach (var d in toDestroy.Where(d => d.Value <= Time.time).ToList()) { toDestroy.Remove(d); DestroyNow(d.Key); }
			routines.RemoveAll(r => r.done || r.owner.destroyed);
			foreach (LevelRequest r in levelRequests.ToList()) { levelRequests.Remove(r); DoLoad(r); }
			Time.Advance();
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) return false;
			object w = co.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return Time.frameCount >= co.waitUntil;
			if (w is WaitForSeconds) return Time.time >= co.waitUntil;
			if (w is Coroutine c) return c.done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			// WaitForFixedUpdate, like any other instruction not matched above, resumes in the
			// next frame's pass after Update and the Invoke calls. In Unity it resumes right after
			// FixedUpdate.
			return true;
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine, name);
			routines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			while (co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Log(e); co.stack.Clear(); break; }
				if (co.done) return; // the routine stopped itself (StopAllCoroutines inside it)
				if (!moved) { co.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.waitFor = cur;
				if (cur is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
				else if (cur == null || !(cur is YieldInstruction || cur is WWW)) { co.waitFor = null; co.waitUntil = Time.frameCount + 1; }
				return;
			}
			co.done = true;
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in routines.Where(r => r.owner == owner && which(r)).ToList()) { co.done = true; co.stack.Clear(); }
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, name = name, time = Time.time + time, rate = rate });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string name) { invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name)); }
		internal static bool IsInvoking(MonoBehaviour owner, string name) { return invokes.Any(i => i.owner == owner && (name == null || i.name == name)); }

		// ---- objects ----
		internal static void Register(GameObject go) { all.Add(go); }
		internal static IEnumerable<GameObject> Live() { return all.Where(g => !g.destroyed && !g.isTemplate).ToList(); }
		static IEnumerable<Behaviour> Behaviours()
		{
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => b.awoken);
		}
		static void CallAll(string message)
		{
			foreach (Behaviour b in Behaviours().ToList())
				if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, message, null, false);
		}

		internal static bool Awoken(Component c) { return c.awoken; }

		internal static void ComponentAdded(Component c)
		{
			if (building > 0 || makingTemplate > 0 || c.go.isTemplate || !c.go.activeInHierarchy) return;
			Wake(c);
		}
		static void Wake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			Call(c, "Awake", null, false);
			if (c is Behaviour b && b.enabled && !c.destroyed && c.go.activeInHierarchy) Call(c, "OnEnable", null, false);
		}
		static void AwakePending()
		{
			foreach (GameObject go in Live())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToList()) Wake(c);
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject go)
		{
			return go.transform.Tree().Select(t => new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeInHierarchy)).ToList();
		}
		internal static void ActivationChanged(List<KeyValuePair<GameObject, bool>> before)
		{
			if (building > 0) return;
			foreach (var kv in before)
			{
				GameObject go = kv.Key;
				bool now = go.activeInHierarchy;
				if (now == kv.Value || go.isTemplate) continue;
				foreach (Component c in go.components.ToList())
				{
					if (now) { if (!c.awoken) Wake(c); else if (c is Behaviour b && b.enabled) Call(c, "OnEnable", null, false); }
					else if (c.awoken && c is Behaviour b && b.enabled)
					{
						Call(c, "OnDisable", null, false);
						if (c is MonoBehaviour mb) StopRoutines(mb, r => true);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t) { toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.Tree().Reverse().ToList())
				{
					GameObject g = t.gameObject;
					bool wasActive = g.activeInHierarchy;
					foreach (Component c in g.components.ToList()) EndComponent(c, wasActive);
					g.destroyed = true;
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				all.RemoveAll(g => g.destroyed);
			}
			else if (obj is Component c)
			{
				EndComponent(c, c.go.activeInHierarchy);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void EndComponent(Component c, bool wasActive)
		{
			if (c.destroyed) return;
			if (c.awoken && wasActive && c is Behaviour b && b.enabled) Call(c, "OnDisable", null, false);
			if (c.awoken) Call(c, "OnDestroy", null, false);
			c.destroyed = true;
			if (c is MonoBehaviour mb) { StopRoutines(mb, r => true); CancelInvokes(mb, null); }
		}

		// ---- messages ----
		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}

		internal static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name;
			if (!methods.TryGetValue(key, out MethodInfo[] found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				methods[key] = found = list.ToArray();
			}
			return found.FirstOrDefault(m => m.GetParameters().Length == args) ?? found.FirstOrDefault();
		}
		static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo m = FindMethod(type, name, value == null ? 0 : 1);
			if (m == null || value == null || m.GetParameters().Length == 0 || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
			return methods[type.FullName + ":" + name].FirstOrDefault(o => o.GetParameters().Length == 1 && o.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? m;
		}

		internal static bool Send(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool any = false;
			if (go != null && !go.destroyed && go.activeInHierarchy)
				foreach (Component c in go.components.ToList())
					if (!c.destroyed) any |= Call(c, name, value, true);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
			return any;
		}
		internal static bool Send(Component c, string name, object value) { return Call(c, name, value, true); }

		static bool Call(Component c, string name, object value, bool withValue)
		{
			MethodInfo m = FindMethod(c.GetType(), name, withValue ? value : null);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator e && c is MonoBehaviour mb) StartRoutine(mb, e, name);
			}
			catch (TargetInvocationException e) { Log(e.InnerException); }
			catch (ArgumentException e) { Log(e); }
			return true;
		}
		internal static void Log(Exception e) { Exceptions.Add(e); Debug.LogException(e); }

		// ---- instantiation ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go)
			{
				GameObject copy = CloneTree(go, position, rotation);
				return copy;
			}
			if (original is Component comp)
			{
				var map = new Dictionary<Object, Object>();
				CloneTree(comp.gameObject, position, rotation, map);
				return map[comp];
			}
			var clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			clone.id = new Object().id;
			clone.name = original.name + "(Clone)";
			return clone;
		}

		static GameObject CloneTree(GameObject source, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map = null)
		{
			map = map ?? new Dictionary<Object, Object>();
			GameObject copy;
			int template = makingTemplate;
			makingTemplate = 0;
			building++;
			try
			{
				copy = CopyObjects(source, null, map);
				copy.name = source.name + "(Clone)";
				if (position.HasValue) copy.transform.localPosition = position.Value;
				if (rotation.HasValue) copy.transform.localRotation = rotation.Value;
				foreach (var kv in map)
					if (kv.Key is Component from && !(from is Transform)) CopyFields(from, kv.Value, map);
			}
			finally { building--; makingTemplate = template; }
			if (building == 0 && template == 0) AwakePending();
			return copy;
		}

		static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic, hideFlags = source.hideFlags };
			go.activeSelfValue = source.activeSelfValue;
			Transform st = source.transform, t = go.transform;
			map[source] = go; map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
			foreach (Component c in source.components.Skip(1))
			{
				if (c.destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in st.children) CopyObjects(child.gameObject, t, map);
			return go;
		}

		static readonly Assembly engine = typeof(Player).Assembly;
		static IEnumerable<FieldInfo> Fields(Type type, Type stop)
		{
			for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (t.Assembly == engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						yield return f;
		}
		/// <summary>Serialized fields are never null in objects Unity makes: arrays, lists, strings and [Serializable] classes get empty values.</summary>
		internal static void FillSerialized(object obj, int depth)
		{
			if (depth > 4 || obj.GetType().Assembly == engine) return;
			foreach (FieldInfo f in Fields(obj.GetType(), typeof(Component)))
			{
				// Nor are the elements of an array of a [Serializable] class (made even without a default constructor).
				Array a = f.GetValue(obj) as Array;
				Type et = a != null && a.Rank == 1 ? a.GetType().GetElementType() : null;
				if (et != null && et.IsClass && et.IsSerializable && et != typeof(string) && !typeof(Object).IsAssignableFrom(et) && !typeof(Delegate).IsAssignableFrom(et))
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) { object e = et.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(et) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(et); FillSerialized(e, depth + 1); a.SetValue(e, i); }
				if (f.GetValue(obj) != null || f.DeclaringType.Assembly == engine) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(obj, "");
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
				else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					object v = Activator.CreateInstance(t);
					f.SetValue(obj, v);
					FillSerialized(v, depth + 1);
				}
			}
		}
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType(), typeof(Component)))
				f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || depth > 8) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array arr)
			{
				var na = (Array)arr.Clone();
				for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return na;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) nl.Add(CopyValue(item, map, depth + 1));
				return nl;
			}
			if (type.IsSerializable && !(v is Delegate) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(IEnumerable).IsAssignableFrom(type))
			{
				object nv = Activator.CreateInstance(type);
				foreach (FieldInfo f in Fields(type, null)) f.SetValue(nv, CopyValue(f.GetValue(v), map, depth + 1));
				return nv;
			}
			return v;
		}

		// ---- scenes ----
		internal static AsyncOperation RequestLevel(string name, int index, bool additive)
		{
			var op = new AsyncOperation();
			levelRequests.Add(new LevelRequest { name = name, index = index, additive = additive, op = op });
			return op;
		}

		static void DoLoad(LevelRequest r)
		{
			Scene scene = scenes.FirstOrDefault(s => r.name != null ? s.name == r.name : s.index == r.index);
			// As Unity: a level not in the build is not loaded; the error is logged and the scene stays.
			if (scene == null) { Debug.LogError("Level '" + (r.name ?? r.index.ToString()) + "' couldn't be loaded (not registered by the host)"); r.op.isDone = true; return; }
			string name = scene.name;
			int index = scene.index;
			if (!r.additive)
			{
				foreach (GameObject go in Live().Where(g => g.transform.parent == null && !g.keepOnLoad)) DestroyNow(go);
				Application.loadedLevel = index;
				Application.loadedLevelName = name;
				Time.levelLoadTime = Time.time;
			}
			LoadedLevels.Add(name);
			Build(scene.build);
			r.op.isDone = true;
			foreach (GameObject go in Live())
				if (go.activeInHierarchy) Send(go, "OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
		}
		internal static bool LoadingLevel { get { return levelRequests.Count > 0; } }
	}

	public static class Time
	{
		public const float step = 0.02f;
		public static float timeScale = 1f;
		public static float time { get; private set; }
		/// <summary>
		/// A fixed 0.02 s per frame scaled by timeScale. In Unity, deltaTime is the measured length
		/// of the previous frame.
		/// </summary>
		public static float deltaTime { get { return step * timeScale; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get { return step; } }
		/// <summary>
		/// Setting it changes no timing here, because each Step calls FixedUpdate exactly once.
		/// Unity runs FixedUpdate zero or more times a frame to keep pace with this interval.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = step;
		/// <summary>
		/// Equal to time here. In Unity it is the time at which the latest FixedUpdate started,
		/// which can lag behind time.
		/// </summary>
		public static float fixedTime { get { return time; } }
		static float frameRealtime;
		static readonly System.Diagnostics.Stopwatch inFrame = System.Diagnostics.Stopwatch.StartNew();
		// Frame steps, plus the real time spent inside the current frame, so that a loop waiting on it inside one frame ends.
		public static float realtimeSinceStartup { get { return frameRealtime + (float)inFrame.Elapsed.TotalSeconds; } }
		public static float unscaledTime { get { return realtimeSinceStartup; } }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		public static float maximumDeltaTime = 0.3333f;
		public static int captureFramerate;
		internal static float levelLoadTime;
		internal static void Advance() { time += deltaTime; frameRealtime += step; inFrame.Restart(); frameCount++; }
		internal static void Reset() { time = 0f; frameRealtime = 0f; inFrame.Restart(); frameCount = 0; levelLoadTime = 0f; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback logCallback;

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel { get { return Player.LoadingLevel; } }
		/// <summary>
		/// Always 0 here, and registered scenes are not counted. Unity returns the number of levels
		/// in the build settings.
		/// </summary>
		public static int levelCount { get { return 0; } }
		public static void LoadLevel(int index) { Player.RequestLevel(null, index, false); }
		public static void LoadLevel(string name) { Player.RequestLevel(name, -1, false); }
		/// <summary>
		/// Completes in a single step at the end of the current frame, just as LoadLevel does here.
		/// Unity loads the level in the background over several frames.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) { return Player.RequestLevel(null, index, false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Player.RequestLevel(name, -1, false); }
		public static void LoadLevelAdditive(int index) { Player.RequestLevel(null, index, true); }
		public static void LoadLevelAdditive(string name) { Player.RequestLevel(name, -1, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Player.RequestLevel(null, index, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Player.RequestLevel(name, -1, true); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Player.HasScene(name, -1); }
		public static bool CanStreamedLevelBeLoaded(int index) { return Player.HasScene(null, index); }

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Stored only: frames run as fast as the host steps them. Unity caps the frame rate to
		/// this value.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		static string dataFolder = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		/// <summary>
		/// A folder beside the program, created on first read and settable here. In Unity this path
		/// is read-only and points to a per-platform user data folder.
		/// </summary>
		public static string persistentDataPath { get { Directory.CreateDirectory(dataFolder); return dataFolder; } set { dataFolder = value; } }
		/// <summary>
		/// The program's own base directory here. Unity gives the game's data folder instead.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		/// <summary>
		/// The shared system temp folder here. Unity gives a per-application cache folder.
		/// </summary>
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		/// <summary>
		/// Only records the URL for the host to inspect. Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Player.OpenedUrls.Add(url); }
		/// <summary>
		/// The process keeps running: this only sets a flag the host can read and sends
		/// OnApplicationQuit at once. Unity's player sends OnApplicationQuit and then exits.
		/// </summary>
		public static void Quit()
		{
			Player.QuitRequested = true;
			foreach (GameObject go in Player.Live()) go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
		}
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logCallback?.Invoke(condition, stackTrace, type); }
	}
}

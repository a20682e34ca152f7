// Stand-in for Unity's engine (UnityEngine.Resources, TextAsset): loads the plain files of the Resources/ folder beside the assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public override string ToString() { return text; }
	}

	// Files: <path>.prefab.json  {"name","active","tag","layer","position","rotation","scale","components":[{"type","enabled","fields"}],"children"}
	//        <path>.asset.json   {"type","fields"}   (a ScriptableObject; a MonoBehaviour type gives a template object holding it)
	//        <path>.txt .xml .json .bytes .csv      TextAsset
	//        <path>.png .wav .mat ...               blank placeholder of the asked type
	// Field values: numbers, strings, bools, enum names, arrays/lists, objects for nested classes, number arrays for
	// Vector2/3/4, Color, Rect, Quaternion, {"asset":"path"} for another asset, {"ref":"child/path"} for an object of the same prefab.
	public static class Resources
	{
		static readonly string[] textExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] textureExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".tif", ".tiff", ".exr" };
		static readonly string[] audioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly string[] modelExt = { ".fbx", ".obj", ".3ds", ".blend", ".dae" };
		static Dictionary<string, List<string>> index;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// Unity's resource paths have no extension and ignore case.
		static Dictionary<string, List<string>> Index
		{
			get
			{
				if (index != null) return index;
				index = new Dictionary<string, List<string>>();
				if (!Directory.Exists(Root)) return index;
				foreach (string file in Directory.EnumerateFiles(Root, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
					string key = rel.EndsWith(".prefab.json") || rel.EndsWith(".asset.json") ? rel.Substring(0, rel.Length - 5) : rel;
					key = key.Substring(0, key.Length - Path.GetExtension(key).Length).ToLowerInvariant();
					if (!index.TryGetValue(key, out var list)) index[key] = list = new List<string>();
					list.Add(file);
				}
				return index;
			}
		}

		// Host API (stand-in only): forget the loaded assets and the file list, as a new process would.
		public static void Reset() { cache.Clear(); index = null; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			type = type ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			Index.TryGetValue(path.ToLowerInvariant(), out var files);
			files = files ?? new List<string>();
			string prefab = files.FirstOrDefault(f => f.EndsWith(".prefab.json"));
			string asset = files.FirstOrDefault(f => f.EndsWith(".asset.json"));
			string other = files.FirstOrDefault(f => f != prefab && f != asset);
			string ext = other == null ? "" : Path.GetExtension(other).ToLowerInvariant();
			string name = path.Substring(path.LastIndexOf('/') + 1);

			string data = prefab ?? asset;
			if (data != null)
			{
				Object o = Cached(data, () => FromJson(File.ReadAllText(data), name));
				if (type.IsInstanceOfType(o)) return o;
				if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			}
			if (other != null && textExt.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
				return Cached(other, () => new TextAsset { name = name, bytes = File.ReadAllBytes(other) });
			if (other != null && type == typeof(Object))
			{
				// A model file gives an empty template GameObject named after the path. Unity
				// would give the hierarchy, meshes and renderers imported from the model.
				if (textureExt.Contains(ext)) type = typeof(Texture2D);
				else if (audioExt.Contains(ext)) type = typeof(AudioClip);
				else if (ext == ".mat") type = typeof(Material);
				else if (ext == ".ttf" || ext == ".otf") type = typeof(Font);
				else if (modelExt.Contains(ext)) return Cached(other, () => Player.Prefab(() => new GameObject(name)));
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			// For these types a blank object is returned and cached even when no file matches the
			// path. Unity's Resources.Load returns null for an asset that does not exist.
			if (typeof(Texture).IsAssignableFrom(type) || type == typeof(AudioClip) || type == typeof(AnimationClip) || type == typeof(Material) || type == typeof(Mesh) || type == typeof(Font))
				return Cached(path.ToLowerInvariant() + "|" + type.FullName, () => Blank(type, name, other));
			return null;
		}

		static Object Cached(string key, Func<Object> make)
		{
			if (cache.TryGetValue(key, out Object o) && o != null) return o;
			return cache[key] = make();
		}

		// A .png beside a Texture2D request is decoded; everything else is blank.
		static Object Blank(Type type, string name, string file)
		{
			var o = (Object)Activator.CreateInstance(type, true);
			if (o is Texture2D t && file != null && file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) t.LoadImage(File.ReadAllBytes(file));
			o.name = name;
			return o;
		}

		// The one loader of the plain JSON form: a data asset when the root names a "type", else a prefab (an inactive
		// template outside every scene, copied by Instantiate). Also reads asset bundles fetched by WWW.
		internal static Object FromJson(string json, string name)
		{
			using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
			JsonElement root = doc.RootElement;
			var pending = new List<Action<GameObject>>();
			if (root.TryGetProperty("type", out JsonElement typeName))
			{
				Type t = FindType(typeName.GetString());
				root.TryGetProperty("fields", out JsonElement fields);
				if (typeof(Component).IsAssignableFrom(t))
				{
					// A MonoBehaviour data asset: a template object holding just that component.
					GameObject holder = Player.Prefab(() => new GameObject(name));
					Component c = holder.GetComponent(t) ?? holder.AddComponent(t);
					if (fields.ValueKind == JsonValueKind.Object) SetFields(c, fields, pending);
					return holder;
				}
				var o = (Object)Activator.CreateInstance(t, true);
				o.name = name;
				if (fields.ValueKind == JsonValueKind.Object) SetFields(o, fields, pending);
				Player.FillSerialized(o, 0);
				return o;
			}
			GameObject go = Player.Prefab(() => Build(root, name, null, pending));
			foreach (var p in pending) p(go);
			return go;
		}

		static Type FindType(string name)
		{
			Type t = Player.FindType(name);
			if (t == null) throw new InvalidOperationException("Resources: unknown type " + name);
			return t;
		}

		static GameObject Build(JsonElement e, string defaultName, Transform parent, List<Action<GameObject>> pending)
		{
			var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName);
			if (e.TryGetProperty("active", out JsonElement a)) go.activeSelfValue = a.GetBoolean();
			if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			if (e.TryGetProperty("position", out JsonElement pos)) t.localPosition = (Vector3)Value(pos, typeof(Vector3), pending);
			if (e.TryGetProperty("rotation", out JsonElement rot))
				t.localRotation = rot.GetArrayLength() == 4 ? (Quaternion)Value(rot, typeof(Quaternion), pending) : Quaternion.Euler((Vector3)Value(rot, typeof(Vector3), pending));
			if (e.TryGetProperty("scale", out JsonElement scale)) t.localScale = (Vector3)Value(scale, typeof(Vector3), pending);
			var made = new List<(Component, JsonElement)>();
			if (e.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement c in comps.EnumerateArray())
				{
					Type ct = FindType(c.GetProperty("type").GetString());
					// A component already added through RequireComponent is taken instead of adding a second one.
					Component comp = go.GetComponents(ct).FirstOrDefault(x => x.GetType() == ct && !made.Any(m => m.Item1 == x)) ?? go.AddComponent(ct);
					made.Add((comp, c));
				}
			foreach (var (comp, c) in made)
			{
				if (c.TryGetProperty("enabled", out JsonElement en) && comp is Behaviour b) b.enabled = en.GetBoolean();
				if (c.TryGetProperty("fields", out JsonElement fields)) SetFields(comp, fields, pending);
			}
			if (e.TryGetProperty("children", out JsonElement children))
				foreach (JsonElement c in children.EnumerateArray()) Build(c, "GameObject", t, pending);
			return go;
		}

		static void SetFields(object target, JsonElement fields, List<Action<GameObject>> pending)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				MemberInfo m = Member(target.GetType(), p.Name);
				if (m is FieldInfo f) Assign(p.Value, f.FieldType, v => f.SetValue(target, v), pending);
				else if (m is PropertyInfo pi) Assign(p.Value, pi.PropertyType, v => pi.SetValue(target, v), pending);
				else Debug.LogWarning("Resources: no field " + p.Name + " on " + target.GetType().Name);
			}
		}

		static MemberInfo Member(Type t, string name)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (; t != null; t = t.BaseType)
			{
				MemberInfo m = (MemberInfo)t.GetField(name, all) ?? t.GetProperty(name, all);
				if (m is PropertyInfo p && !p.CanWrite) continue;
				if (m != null) return m;
			}
			return null;
		}

		// References inside the prefab ({"ref"}) are set once the whole tree is built.
		static void Assign(JsonElement v, Type type, Action<object> set, List<Action<GameObject>> pending)
		{
			if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out JsonElement r))
				pending.Add(root => set(Ref(root, r.GetString(), type)));
			else set(Value(v, type, pending));
		}

		static object Ref(GameObject root, string path, Type type)
		{
			Transform t = path == "" ? root.transform : root.transform.Find(path);
			if (t == null) return null;
			if (type.IsInstanceOfType(t.gameObject)) return t.gameObject;
			return t.gameObject.GetComponent(type);
		}

		static object Value(JsonElement v, Type type, List<Action<GameObject>> pending)
		{
			if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (type == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : (object)v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(type))
				return v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out JsonElement a) ? Load(a.GetString(), type) : null;
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = v.EnumerateArray().ToList();
				IList list = type.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					int at = i;
					if (type.IsArray) Assign(items[i], et, x => list[at] = x, pending);
					else { list.Add(et.IsValueType ? Activator.CreateInstance(et) : null); Assign(items[i], et, x => list[at] = x, pending); }
				}
				return list;
			}
			if (v.ValueKind == JsonValueKind.Array)
			{
				// Vector2/3/4, Color, Rect, Quaternion: the constructor taking as many floats as there are numbers.
				float[] n = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
				ConstructorInfo c = type.GetConstructors().First(k => k.GetParameters().Length == n.Length && k.GetParameters().All(p => p.ParameterType == typeof(float)));
				return c.Invoke(n.Cast<object>().ToArray());
			}
			object o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null || type.IsValueType
				? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			SetFields(o, v, pending);
			Player.FillSerialized(o, 0);   // as Unity's serializer: fields the data leaves out are "" / empty, never null
			return o;
		}
	}
}

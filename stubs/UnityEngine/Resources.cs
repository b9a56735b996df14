// Stand-in for the Unity engine: Resources, reading the project's prefab (.prefab), asset (.asset),
// sprite (.png, never decoded) and clip (.wav, never decoded) files under EngineHost.ResourcesRoot.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Only Load and LoadAll exist here, while Unity's Resources also has LoadAsync, UnloadAsset
	/// and UnloadUnusedAssets; nothing placed in the cache is ever released.
	/// </summary>
	public static class Resources
	{
		static readonly string[] extensions = { ".prefab", ".asset", ".png", ".wav" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string basePath = Path.Combine(EngineHost.ResourcesRoot, path);
			foreach (var ext in extensions)
			{
				if (!File.Exists(basePath + ext)) continue;
				Object obj = LoadFile(basePath + ext);
				if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) obj = go.GetComponent(type);
				if (obj != null && type.IsInstanceOfType(obj)) return obj;
			}
			return null;
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			var result = new List<Object>();
			string dir = Path.Combine(EngineHost.ResourcesRoot, path);
			if (Directory.Exists(dir))
			{
				foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
					if (extensions.Contains(Path.GetExtension(file)) && Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(file), type) is Object o && !result.Contains(o))
						result.Add(o);
			}
			else if (Load(path, type) is Object single) result.Add(single);
			return result.ToArray();
		}

		static Object LoadFile(string file)
		{
			if (cache.TryGetValue(file, out var cached) && cached != null) return cached;
			string name = Path.GetFileNameWithoutExtension(file);
			Object obj;
			switch (Path.GetExtension(file))
			{
				case ".png": obj = new Sprite(name); break;
				case ".wav": obj = new AudioClip(name); break;
				case ".asset": obj = LoadAsset(file, name); break;
				default: obj = LoadPrefab(file); break;
			}
			cache[file] = obj;
			return obj;
		}

		static Object LoadAsset(string file, string name)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			string typeName = doc.RootElement.GetProperty("type").GetString();
			Type type = FindType(typeName);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogError("Resources: unknown asset type " + typeName + " in " + file);
				return null;
			}
			var so = ScriptableObject.CreateInstance(type);
			so.name = name;
			foreach (var p in doc.RootElement.EnumerateObject())
				if (p.Name != "type") SetMember(so, p.Name, p.Value, null, file);
			return so;
		}

		static GameObject LoadPrefab(string file)
		{
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			var made = new List<(Component, JsonElement)>();
			GameObject root = BuildNode(doc.RootElement, null, made, file);
			foreach (var (c, e) in made)
				foreach (var p in e.EnumerateObject())
					if (p.Name != "type") SetMember(c, p.Name, p.Value, root, file);
			return root;
		}

		static GameObject BuildNode(JsonElement e, Transform parent, List<(Component, JsonElement)> made, string file)
		{
			var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject");
			if (parent == null) go.isAsset = true;
			else go.transform.SetParent(parent, false);
			if (e.TryGetProperty("active", out var a)) go.SetActiveRaw(a.GetBoolean());
			if (e.TryGetProperty("components", out var comps))
				foreach (var ce in comps.EnumerateArray())
				{
					string typeName = ce.GetProperty("type").GetString();
					Type type = FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type))
						Debug.LogError("Resources: unknown component type " + typeName + " in " + file);
					else made.Add((go.GetComponent(type) is Component existing && (type == typeof(Transform) || type == typeof(RectTransform))
						? existing : go.AddComponent(type), ce));
				}
			if (e.TryGetProperty("children", out var children))
				foreach (var ch in children.EnumerateArray()) BuildNode(ch, go.transform, made, file);
			return go;
		}

		/// <summary>
		/// Unlike Unity's serializer, which fills only public or [SerializeField] fields, this sets
		/// any instance field, public or private, or any writable property of that name, searching
		/// base classes too; a name with no match logs an error and is skipped.
		/// </summary>
		static void SetMember(object target, string name, JsonElement value, GameObject root, string file)
		{
			const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				if (t.GetField(name, flags) is FieldInfo f)
				{
					f.SetValue(target, ReadMember(value, f.FieldType, f.GetValue(target), root));
					return;
				}
				if (t.GetProperty(name, flags) is PropertyInfo p && p.CanWrite)
				{
					p.SetValue(target, ReadMember(value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, root));
					return;
				}
			}
			Debug.LogError("Resources: " + target.GetType().Name + " has no member " + name + " (" + file + ")");
		}

		// A GameObject/Component value is a path under the prefab root, a Sprite/AudioClip/ScriptableObject
		// value is a Resources path, anything else is read as JsonUtility reads it.
		static object ReadMember(JsonElement value, Type type, object current, GameObject root)
		{
			Type et = JsonUtility.ElementType(type);
			if (et != null && typeof(Object).IsAssignableFrom(et))
			{
				var items = value.EnumerateArray().Select(v => ReadMember(v, et, null, root)).ToList();
				return JsonUtility.Collection(type, et, items);
			}
			if (!typeof(Object).IsAssignableFrom(type)) return JsonUtility.ReadValue(value, type, current);
			if (value.ValueKind != JsonValueKind.String) return null;
			string path = value.GetString();
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Transform t = root == null ? null : path == "" ? root.transform : root.transform.Find(path);
				if (t == null) { Debug.LogError("Resources: no object at " + path + " in prefab " + root?.name); return null; }
				return type == typeof(GameObject) ? t.gameObject : t.GetComponent(type);
			}
			return path == "" ? null : Load(path, type);
		}

		internal static Type FindType(string name)
		{
			if (types.TryGetValue(name, out var found)) return found;
			var assemblies = AssemblyLoadContext.GetLoadContext(typeof(Object).Assembly).Assemblies.Concat(AppDomain.CurrentDomain.GetAssemblies());
			foreach (var asm in assemblies)
			{
				Type[] all;
				try { all = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
				found = all.FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t));
				if (found != null) break;
			}
			types[name] = found;
			return found;
		}
	}
}

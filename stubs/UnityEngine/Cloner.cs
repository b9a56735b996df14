// Stand-in for the Unity engine: copies a GameObject tree the way Instantiate does (serialized values
// copied, references into the copied tree remapped to the copies).
#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are what Unity reads too
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		public static GameObject Clone(GameObject src)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = Build(src, map, pairs);
			root.SetActiveRaw(false);
			root.name = src.name + "(Clone)";
			foreach (var (o, c) in pairs) CopyFields(o, c, map);
			root.SetActive(src.activeSelf);
			return root;
		}

		static GameObject Build(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var go = new GameObject(src.name);
			go.SetActiveRaw(src.activeSelf);
			map[src] = go;
			foreach (var c in src.components)
			{
				Component copy = go.AddComponentRaw(c.GetType());
				map[c] = copy;
				if (c is Transform t) copy.transform.CopyLocal(t);
				else pairs.Add((c, copy));
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
			}
			foreach (var child in src.transform.children)
			{
				GameObject cc = Build(child.gameObject, map, pairs);
				cc.transform._parent = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly || (t.Namespace ?? "").StartsWith("DG.");

		internal static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
				&& t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngine(t);
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (engine ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
			}
		}

		internal static bool IsSerialized(FieldInfo f)
			=> (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && IsSerializableType(f.FieldType);

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
			return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0 || IsEngine(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null field of a serializable class type stays null here. Unity's serializer does
			// not keep null for such fields, so Unity would give the clone a new default instance.
			if (v == null || v is string || v is Delegate) return v is Delegate ? null : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			// Two fields sharing one plain object share one copy here. Unity's serializer copies
			// such objects inline, so each field would get its own copy.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a)
			{
				var arr = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = arr;
				for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				map[v] = list;
				foreach (var item in (IList)v) if (!(item is Delegate)) list.Add(CopyValue(item, map));
				return list;
			}
			if (t.IsValueType || !((t.Attributes & TypeAttributes.Serializable) != 0 || IsEngine(t)) || t.IsGenericType) return v;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			map[v] = copy;
			// Every field not marked NonSerialized is copied, private and readonly ones included.
			// Unity copies only the fields it serializes.
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (var f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(copy, CopyValue(f.GetValue(v), map));
			return copy;
		}
	}
}

// Stand-in for the Unity engine: JsonUtility on System.Text.Json (public and [SerializeField] fields,
// enums as numbers, keys missing from the text keep the field's current value).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			// Writes any type as given, so an array or primitive passed at top level becomes a
			// JSON array or value; Unity's ToJson only serializes objects and returns {} for
			// those.
			using (var w = new Utf8JsonWriter(ms, options)) WriteValue(w, obj, obj.GetType());
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
			using var doc = JsonDocument.Parse(json);
			return ReadValue(doc.RootElement, type, null);
		}
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using var doc = JsonDocument.Parse(json);
			ReadValue(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite);
		}

		static bool IsBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
			|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(ValueType);

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; !IsBase(t); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Cloner.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)) yield return f;
		}

		/// <summary>An array or List of the given type holding the items.</summary>
		internal static object Collection(Type t, Type et, List<object> items)
		{
			if (t.IsArray)
			{
				var arr = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
				return arr;
			}
			var list = (IList)Activator.CreateInstance(t);
			foreach (var item in items) list.Add(item);
			return list;
		}

		internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType()
			: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		static void WriteValue(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (ElementType(t) is Type et)
			{
				w.WriteStartArray();
				if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, item, et);
				w.WriteEndArray();
			}
			else
			{
				if (v == null) v = Activator.CreateInstance(t, true);
				w.WriteStartObject();
				foreach (var f in Fields(t))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(v), f.FieldType);
				}
				w.WriteEndObject();
			}
		}

		internal static object ReadValue(JsonElement e, Type t, object current)
		{
			if (t == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
			if (t.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive)
			{
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
				if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(e.GetDouble(), t);
				if (t == typeof(ulong)) return e.GetUInt64();
				return Convert.ChangeType(e.TryGetInt64(out long l) ? l : (long)e.GetDouble(), t);
			}
			if (ElementType(t) is Type et)
			{
				var items = new List<object>();
				if (e.ValueKind == JsonValueKind.Array)
					foreach (var item in e.EnumerateArray()) items.Add(ReadValue(item, et, null));
				return Collection(t, et, items);
			}
			object obj = current ?? Activator.CreateInstance(t, true);
			if (e.ValueKind != JsonValueKind.Object) return obj;
			foreach (var f in Fields(t))
				if (e.TryGetProperty(f.Name, out var p)) f.SetValue(obj, ReadValue(p, f.FieldType, f.GetValue(obj)));
			return obj;
		}
	}
}

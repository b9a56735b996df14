// Stand-in for the Unity engine: ScriptableObject, a data asset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		/// <summary>
		/// Unlike Unity, whose CreateInstance runs Awake and OnEnable, this only constructs the
		/// object, private constructors included, and sets an empty name.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			return so;
		}

		internal ScriptableObject Clone()
		{
			var copy = CreateInstance(GetType());
			Cloner.CopyFields(this, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
			copy.name = name + "(Clone)";
			return copy;
		}
	}
}

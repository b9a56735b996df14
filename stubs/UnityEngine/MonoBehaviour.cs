// Stand-in for the Unity engine: MonoBehaviour, whose messages (Awake, Update, ...) are found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) { found = m; break; }
				if (found != null) break;
			}
			methods[(type, name)] = found;
			return found;
		}

		// Calls a message method if this script has one; returns whether it had.
		internal bool Receive(string name, object arg)
		{
			var m = FindMethod(GetType(), name);
			if (m == null) return false;
			var ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					try { arg = pt.IsEnum ? Enum.Parse(pt, arg.ToString()) : Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture); }
					catch (Exception) { arg = null; }
				}
				if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
				args = new[] { arg };
			}
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
			return true;
		}

		internal override void EngineAwake() => Receive("Awake", null);
		internal override void EngineEnable() => Receive("OnEnable", null);
		internal override void EngineDisable() => Receive("OnDisable", null);
		internal override void EngineDestroy() { StopAllCoroutines(); Receive("OnDestroy", null); }
		/// <summary>
		/// A Start declared as IEnumerator is only called here, which does not run its body; Unity
		/// runs such a Start as a coroutine.
		/// </summary>
		internal override void EngineStart() => Receive("Start", null);
		internal override void EngineUpdate() => Receive("Update", null);
		internal override void EngineFixedUpdate() => Receive("FixedUpdate", null);
		internal override void EngineLateUpdate() => Receive("LateUpdate", null);

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			co.Step();
			if (!co.done) EngineHost.coroutines.Add(co);
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.done = true; }
		public void StopAllCoroutines()
		{
			foreach (var co in EngineHost.coroutines) if (co.owner == this) co.done = true;
		}

		public void Invoke(string methodName, float time)
			=> EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.time + time });
	}
}

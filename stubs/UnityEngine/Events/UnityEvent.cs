// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): runtime listeners only.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase {
		protected readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void Add(Delegate call) {
			if (call != null) m_Calls.Add(call);
		}

		// As in Unity: removes every registration of the same target and method.
		protected void Remove(Delegate call) {
			if (call != null) m_Calls.RemoveAll(d => d.Target == call.Target && d.Method == call.Method);
		}

		public void RemoveAllListeners() {
			m_Calls.Clear();
		}

		// Listeners added or removed while invoking take effect from the next Invoke.
		protected Delegate[] Snapshot() {
			return m_Calls.ToArray();
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }

		public void Invoke() {
			foreach (Delegate d in Snapshot()) ((UnityAction) d)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }

		public void Invoke(T0 arg0) {
			foreach (Delegate d in Snapshot()) ((UnityAction<T0>) d)(arg0);
		}
	}
}

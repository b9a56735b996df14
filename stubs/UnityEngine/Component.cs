// Stand-in for the Unity engine: Component, the base of everything attached to a GameObject.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject?.transform;
		public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; } }

		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		internal virtual void DestroyNow()
		{
			if (destroyed) return;
			// This destroys the whole GameObject. Unity refuses to destroy a Transform on its own
			// and logs an error instead.
			if (this is Transform) { gameObject.DestroyNow(); return; }
			if (this is Behaviour b)
			{
				b.Deactivate();
				b.CallDestroy();
				EngineHost.Unregister(b);
			}
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, live, started;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (!value) Deactivate();
				else if (awoken && gameObject.activeInHierarchy) Activate();
			}
		}
		public bool isActiveAndEnabled => live;

		internal void Activate()
		{
			if (destroyed) return;
			if (!awoken)
			{
				awoken = true;
				EngineAwake();
				if (destroyed || !gameObject.activeInHierarchy) return;
			}
			if (_enabled && !live)
			{
				live = true;
				EngineEnable();
			}
		}
		internal void Deactivate()
		{
			if (!live) return;
			live = false;
			EngineDisable();
		}
		internal void CallDestroy()
		{
			if (!awoken || destroyed) return;
			awoken = false;
			EngineDestroy();
		}

		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }
		internal virtual void EngineStart() { }
		internal virtual void EngineUpdate() { }
		internal virtual void EngineFixedUpdate() { }
		internal virtual void EngineLateUpdate() { }
		internal virtual void EngineTick(float dt) { }
	}
}

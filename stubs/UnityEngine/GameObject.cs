// Stand-in for the Unity engine: GameObject, the node of the scene tree that holds components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		bool _activeSelf = true;
		public Transform transform { get; internal set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject._activeSelf || t.gameObject.isAsset) return false;
				return true;
			}
		}

		internal void SetActiveRaw(bool value) => _activeSelf = value;

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) PropagateActive(after);
		}

		// Runs Awake/OnEnable (or OnDisable) down the tree for objects whose activeInHierarchy changed.
		internal void PropagateActive(bool active)
		{
			if (destroyed) return;
			foreach (var c in components.ToArray())
			{
				if (!(c is Behaviour b) || b.destroyed) continue;
				if (active) { if (activeInHierarchy) b.Activate(); }
				else { b.Deactivate(); (b as MonoBehaviour)?.StopAllCoroutines(); }
			}
			foreach (var child in transform.children.ToArray())
				if (child.gameObject._activeSelf && child.parent == transform) child.gameObject.PropagateActive(active);
		}

		/// <summary>
		/// Unlike Unity, where calling a method on a destroyed GameObject throws
		/// MissingReferenceException, this stub never checks destroyed here and adds the component
		/// anyway.
		/// </summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			Component c;
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (transform is RectTransform || type == typeof(Transform)) return transform;
				var rt = new RectTransform();
				rt.TakeOver(transform);
				c = rt;
			}
			else
			{
				c = (Component)Activator.CreateInstance(type, true);
				c.gameObject = this;
				components.Add(c);
			}
			if (c is Behaviour b)
			{
				EngineHost.Register(b);
				if (activeInHierarchy) b.Activate();
			}
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponentRaw(Type type)
		{
			if (type == typeof(Transform)) return transform;
			if (type == typeof(RectTransform)) return AddComponent(type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b) EngineHost.Register(b);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		// Calls the named method (public or not) on every script of this object; Unity logs an error when none has it.
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && mb.Receive(methodName, value)) received = true;
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Trim('/').Split('/');
			bool rootOnly = name.StartsWith("/");
			foreach (var go in all.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i]) { t = t.parent; i--; }
				if (i < 0 && (!rootOnly || t == null)) return go;
			}
			return null;
		}

		internal void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) PropagateActive(false);
			var tree = new List<GameObject>();
			Gather(tree);
			foreach (var go in tree)
				foreach (var c in go.components.ToArray())
					if (c is Behaviour b) b.CallDestroy();
			transform.DetachFromParent();
			foreach (var go in tree)
			{
				foreach (var c in go.components) { c.destroyed = true; if (c is Behaviour b) EngineHost.Unregister(b); }
				go.destroyed = true;
				all.Remove(go);
			}
		}
		void Gather(List<GameObject> list)
		{
			list.Add(this);
			foreach (var c in transform.children) c.gameObject.Gather(list);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{ m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}

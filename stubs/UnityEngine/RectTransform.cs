// Stand-in for the Unity engine: RectTransform, a Transform with a rect computed from anchors, sizeDelta and pivot.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition;

		internal RectTransform() { }

		Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
				float h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}

		// The point in the parent's space that anchoredPosition is measured from.
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				return new Vector2(pr.x + pr.width * Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x),
					pr.y + pr.height * Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
			}
		}

		public override Vector3 localPosition
		{
			get { Vector2 a = AnchorReference + anchoredPosition; return new Vector3(a.x, a.y, _localPosition.z); }
			set { anchoredPosition = (Vector2)value - AnchorReference; _localPosition.z = value.z; }
		}

		internal override void CopyLocal(Transform from)
		{
			base.CopyLocal(from);
			if (from is RectTransform r)
			{
				anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
				sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition;
			}
		}

		// Replaces the GameObject's plain Transform, keeping its place in the tree and its local values.
		internal void TakeOver(Transform old)
		{
			GameObject go = old.gameObject;
			gameObject = go;
			int i = go.components.IndexOf(old);
			go.components[i] = this;
			go.transform = this;
			_parent = old._parent;
			if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (var c in children) c._parent = this;
			old.children.Clear();
			old._parent = null;
			localRotation = old.localRotation;
			localScale = old.localScale;
			localPosition = old.localPosition;
			old.destroyed = true;
		}
	}
}

// Stand-in for Unity's event system: the host's way to deliver a tap or a drag to a GameObject's handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public static class PointerInput {
		// Press and click: the click goes to the nearest object up from target (itself first) with a click handler.
		public static void Tap(GameObject target) {
			GameObject press = FindHandler<IPointerClickHandler>(target);
			if (press == null) return;
			PointerEventData data = new PointerEventData {
				pointerId = 0, position = PositionOf(target), pointerPress = press, pointerEnter = target
			};
			Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
		}

		// Begin/drag on the drag handler above `from`, pointer enter on the enter handler above `to`, drag, end drag.
		public static void Drag(GameObject from, GameObject to) {
			GameObject drag = FindHandler<IBeginDragHandler>(from, typeof(IDragHandler));
			PointerEventData data = new PointerEventData {
				pointerId = 0, position = PositionOf(from), pointerPress = drag, pointerDrag = drag
			};
			if (drag != null) {
				Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
				Execute<IDragHandler>(drag, h => h.OnDrag(data));
			}
			data.position = PositionOf(to);
			GameObject enter = FindHandler<IPointerEnterHandler>(to);
			if (enter != null) {
				data.pointerEnter = enter;
				Execute<IPointerEnterHandler>(enter, h => h.OnPointerEnter(data));
			}
			if (drag != null) {
				Execute<IDragHandler>(drag, h => h.OnDrag(data));
				Execute<IEndDragHandler>(drag, h => h.OnEndDrag(data));
			}
		}

		static Vector2 PositionOf(GameObject go) {
			return go != null ? (Vector2) go.transform.position : Vector2.zero;
		}

		// Components of go that implement T and may receive events (active in hierarchy, enabled if a Behaviour).
		static List<T> Handlers<T>(GameObject go) {
			List<T> list = new List<T>();
			if (go == null || !go.activeInHierarchy) return list;
			foreach (Component c in go.GetComponents<Component>()) {
				if (!(c is T handler)) continue;
				Behaviour b = c as Behaviour;
				if (b == null || b.enabled) list.Add(handler);
			}
			return list;
		}

		static GameObject FindHandler<T>(GameObject start, Type alsoAccepted = null) {
			if (start == null) return null;
			for (Transform t = start.transform; t != null; t = t.parent) {
				if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
				if (alsoAccepted != null && Handlers<Component>(t.gameObject).Exists(c => alsoAccepted.IsInstanceOfType(c)))
					return t.gameObject;
			}
			return null;
		}

		// As Unity's ExecuteEvents: an exception in one handler is logged and the others still run.
		static void Execute<T>(GameObject go, Action<T> call) {
			foreach (T h in Handlers<T>(go)) {
				try {
					call(h);
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
			}
		}
	}
}

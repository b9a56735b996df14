// Stand-in for Unity's event system: the pointer event passed to the handlers.
namespace UnityEngine.EventSystems {
	public class PointerEventData {
		public int pointerId;
		public Vector2 position;
		public GameObject pointerPress;
		public GameObject pointerDrag;
		public GameObject pointerEnter;
	}
}

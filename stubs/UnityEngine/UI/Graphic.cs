// Stand-in for Unity's UI: Graphic, the base of Image and Text (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour {
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform {
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}
	}

	public abstract class MaskableGraphic : Graphic { }
}

// Stand-in for Unity's UI: Selectable, the base of the controls that can be made non-interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		public bool interactable = true;

		public virtual bool IsInteractable() {
			return interactable;
		}
	}
}

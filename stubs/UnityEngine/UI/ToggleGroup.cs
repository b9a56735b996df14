// Stand-in for Unity's UI: ToggleGroup turns its other toggles off when one turns on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ToggleGroup : UIBehaviour {
		public bool allowSwitchOff = false;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		/// <summary>
		/// Unity throws when the toggle is not registered in this group; no such check is made
		/// here.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true) {
			foreach (Toggle t in m_Toggles.ToArray()) {
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false;
				else t.SetIsOnWithoutNotify(false);
			}
		}

		public bool AnyTogglesOn() {
			return m_Toggles.Exists(t => t.isOn);
		}

		internal void RegisterToggle(Toggle toggle) {
			if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle) {
			m_Toggles.Remove(toggle);
		}
	}
}

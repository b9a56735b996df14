// Stand-in for Unity's UI: Dropdown; a click shows its list ("Dropdown List/Item i"), a click on an item picks it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Dropdown : Selectable, IPointerClickHandler {
		[Serializable]
		public class OptionData {
			public string text;

			public OptionData() { }

			public OptionData(string text) {
				this.text = text;
			}
		}

		public List<OptionData> options = new List<OptionData>();
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();
		int m_Value;
		GameObject m_List;

		// As in Unity: clamped to the options, and nothing changes while there are none.
		public int value {
			get { return m_Value; }
			set {
				if (options.Count == 0) return;
				int v = Mathf.Clamp(value, 0, options.Count - 1);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(m_Value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable() || m_List != null) return;
			m_List = new GameObject("Dropdown List");
			m_List.transform.SetParent(transform, false);
			for (int i = 0; i < options.Count; i++) {
				GameObject item = new GameObject("Item " + i);
				item.transform.SetParent(m_List.transform, false);
				item.AddComponent<Text>().text = options[i].text;
				Toggle toggle = item.AddComponent<Toggle>();
				toggle.isOn = i == m_Value;
				int index = i;
				toggle.onValueChanged.AddListener(on => {
					value = index;
					Destroy(m_List);
					m_List = null;
				});
			}
		}

		protected override void OnDisable() {
			if (m_List != null) Destroy(m_List);
			m_List = null;
		}
	}
}

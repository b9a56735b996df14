// Stand-in for Unity's UI: Toggle, which a click switches; in a ToggleGroup one toggle stays on.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Toggle : Selectable, IPointerClickHandler {
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		ToggleGroup m_Group;
		bool m_IsOn;

		public ToggleGroup group {
			get { return m_Group; }
			set {
				SetToggleGroup(value);
			}
		}

		public bool isOn {
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		public void SetIsOnWithoutNotify(bool value) {
			Set(value, false);
		}

		protected override void OnEnable() {
			SetToggleGroup(m_Group);
		}

		protected override void OnDisable() {
			if (m_Group != null) m_Group.UnregisterToggle(this);
		}

		void SetToggleGroup(ToggleGroup newGroup) {
			if (m_Group != null) m_Group.UnregisterToggle(this);
			m_Group = newGroup;
			if (newGroup != null && IsActive()) {
				newGroup.RegisterToggle(this);
				if (m_IsOn) newGroup.NotifyToggleOn(this);
			}
		}

		void Set(bool value, bool sendCallback) {
			if (m_IsOn == value) return;
			m_IsOn = value;
			// In an active group, the last toggle on stays on unless the group allows switching off.
			if (m_Group != null && m_Group.IsActive() && IsActive()) {
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}
}

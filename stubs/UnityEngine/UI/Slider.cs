// Stand-in for Unity's UI: Slider keeps its value within minValue..maxValue.
namespace UnityEngine.UI {
	public class Slider : Selectable {
		public float minValue = 0f;
		public float maxValue = 1f;
		float m_Value;

		public float value {
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
		}
	}
}

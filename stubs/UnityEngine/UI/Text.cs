// Stand-in for Unity's UI: Text holds its string (nothing is drawn).
namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		public string text = "";
	}
}

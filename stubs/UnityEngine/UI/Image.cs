// Stand-in for Unity's UI: Image holds its sprite (nothing is drawn).
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		public Sprite sprite;
		public bool preserveAspect;

		// Unity sizes the rect to the sprite's pixels; the placeholder sprites carry no size, so the rect stays.
		public void SetNativeSize() { }
	}
}

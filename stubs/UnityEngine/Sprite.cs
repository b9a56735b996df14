// Stand-in for the Unity engine: Sprite, a named placeholder (the image is never decoded).
namespace UnityEngine
{
	public class Sprite : Object
	{
		internal Sprite(string name) { this.name = name; }
	}
}

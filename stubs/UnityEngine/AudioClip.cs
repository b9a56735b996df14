// Stand-in for the Unity engine: AudioClip, a named silent placeholder.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal AudioClip(string name) { this.name = name; }
		public float length => 0f;
	}
}

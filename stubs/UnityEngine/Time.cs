// Stand-in for the Unity engine: Time, driven by EngineHost's game time.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		internal static float fixedTime;
		internal static int frameCount;
	}
}

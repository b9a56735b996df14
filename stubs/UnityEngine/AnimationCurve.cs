// Stand-in for the Unity engine: AnimationCurve (Hermite keys, with the wrap modes before and after the keys).
using System;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{ this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		/// <summary>
		/// keys is a public field here, so changing one element changes the curve. In Unity, keys
		/// returns a copy, and only assigning a whole array takes effect.
		/// </summary>
		public Keyframe[] keys = new Keyframe[0];
		public WrapMode preWrapMode = WrapMode.Clamp;
		public WrapMode postWrapMode = WrapMode.Clamp;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public float Evaluate(float t)
		{
			if (keys == null || keys.Length == 0) return 0f;
			Keyframe first = keys[0], last = keys[keys.Length - 1];
			float span = last.time - first.time;
			if (span > 0 && (t < first.time || t > last.time))
			{
				WrapMode mode = t < first.time ? preWrapMode : postWrapMode;
				if (mode == WrapMode.Loop) t = first.time + Mathf.Repeat(t - first.time, span);
				else if (mode == WrapMode.PingPong) t = first.time + Mathf.PingPong(t - first.time, span);
			}
			if (t <= first.time) return first.value;
			if (t >= last.time) return last.value;
			int i = 1;
			while (keys[i].time < t) i++;
			Keyframe a = keys[i - 1], b = keys[i];
			float dt = b.time - a.time;
			if (dt <= 0) return b.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
				+ (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}

// Stand-in for the Unity engine: the small engine components (Camera, Canvas, CanvasGroup, ParticleSystem, AudioSource).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> cameras = new List<Camera>();
		internal Camera() { cameras.Add(this); }

		/// <summary>
		/// Ignores the MainCamera tag Unity's Camera.main requires; gives the first active, enabled
		/// camera.
		/// </summary>
		public static Camera main
		{
			get
			{
				cameras.RemoveAll(c => c.destroyed);
				return cameras.Find(c => c.isActiveAndEnabled);
			}
		}

		// No projection: screen points map to world points unchanged.
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class ParticleSystem : Component
	{
		bool emitting = true;
		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public bool enabled { get => system.emitting; set => system.emitting = value; }
		}
		public EmissionModule emission => new EmissionModule(this);
		/// <summary>
		/// Empty here; Unity's Clear removes all particles.
		/// </summary>
		public void Clear() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float volume = 1f, pitch = 1f;
		float played = -1f;

		public bool isPlaying => played >= 0f;
		public void Play() { if (clip != null) played = 0f; }
		public void Stop() => played = -1f;

		internal override void EngineDisable() => Stop();
		internal override void EngineTick(float dt)
		{
			if (played < 0f) return;
			played += dt * System.Math.Abs(pitch);
			if (!loop && (clip == null || played >= clip.length)) played = -1f;
		}
	}
}

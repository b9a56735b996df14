// Stand-in for the Unity engine: Animator, playing the clips listed in the prefab and sending their events.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField] internal List<ClipData> clips = new List<ClipData>();
		internal readonly ClipPlayback playback = new ClipPlayback();

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		/// <summary>
		/// This ignores layer and matches stateName against the clip's own name. Unity looks up a
		/// state on the given layer of the controller, and that state's name can differ from its
		/// clip's.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			ClipData clip = clips.Find(c => c.name == stateName);
			if (clip == null) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (playback.current == clip) return;
				normalizedTime = 0f;
			}
			playback.Start(clip, normalizedTime * clip.length);
		}

		internal override void EngineEnable() { if (!playback.requested && clips.Count > 0) playback.Start(clips[0], 0f); }
		internal override void EngineDisable() { playback.current = null; playback.requested = false; }
		internal override void EngineTick(float dt) => playback.Tick(dt, gameObject);
	}

	public class Animation : Behaviour
	{
		[SerializeField] internal List<ClipData> clips = new List<ClipData>();
		internal readonly ClipPlayback playback = new ClipPlayback();
		public bool playAutomatically = true;

		public bool Play(string animation)
		{
			ClipData clip = clips.Find(c => c.name == animation);
			if (clip == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			playback.Start(clip, 0f);
			return true;
		}

		internal override void EngineEnable() { if (playAutomatically && !playback.requested && clips.Count > 0) playback.Start(clips[0], 0f); }
		internal override void EngineDisable() { playback.current = null; playback.requested = false; }
		internal override void EngineTick(float dt) => playback.Tick(dt, gameObject);
	}

	[System.Serializable]
	internal sealed class ClipData
	{
		public string name = "";
		public float length;
		public List<ClipEvent> events = new List<ClipEvent>();
	}

	[System.Serializable]
	internal sealed class ClipEvent
	{
		public float time;
		public string function = "";
		public string parameter = "";
	}

	// One playing clip: time moves on each frame and every event whose time has passed is sent once.
	internal sealed class ClipPlayback
	{
		public ClipData current;
		public float time;
		public bool requested, fresh;

		public void Start(ClipData clip, float at)
		{
			current = clip;
			time = at;
			fresh = requested = true;
		}

		public void Tick(float dt, GameObject go)
		{
			requested = false;
			ClipData clip = current;
			if (clip == null) return;
			float from = time;
			bool first = fresh;
			time += dt;
			fresh = false;
			foreach (var ev in clip.events.ToArray())
			{
				if ((first ? ev.time < from : ev.time <= from) || ev.time > time) continue;
				// This always passes the string parameter. Unity's animation events can also carry
				// a float, an int or an object.
				go.SendMessage(ev.function, ev.parameter);
				if (go.destroyed || current != clip) return;
			}
		}
	}
}

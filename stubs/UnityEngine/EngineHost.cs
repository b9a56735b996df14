// Stand-in for the Unity engine: the player loop, driven by the host one frame at a time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal sealed class Invocation { public MonoBehaviour owner; public string method; public float due; }

		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();

		public static bool Paused { get; private set; }
		public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Register(Behaviour b) => behaviours.Add(b);
		internal static void Unregister(Behaviour b) => behaviours.Remove(b);
		internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.time + Math.Max(0f, t)));

		static bool Running(Behaviour b) => b.live && !b.destroyed;

		public static void RunFrame(float deltaTime)
		{
			if (Paused) { PassRealtime(deltaTime); return; }
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			RunStarts();
			// There is no Time.maximumDeltaTime clamp as in Unity, so a long frame runs every owed
			// step: deltaTime 1 with a fixed step of 0.02 gives about 50 FixedUpdate calls.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (var b in behaviours.ToArray()) if (Running(b) && b.started) Call(b.EngineFixedUpdate);
			}
			Time.deltaTime = deltaTime;
			foreach (var b in behaviours.ToArray()) if (Running(b) && b.started) Call(b.EngineUpdate);
			RunInvokes();
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.Ready) co.Step();
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var b in behaviours.ToArray()) if (Running(b)) Call(() => b.EngineTick(deltaTime));
			foreach (var b in behaviours.ToArray()) if (Running(b) && b.started) Call(b.EngineLateUpdate);
			RunDestroys();
		}

		// Start for every running behaviour that has not started, including ones added by another's Start.
		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (var b in behaviours.ToArray())
					if (Running(b) && !b.started) { b.started = true; any = true; Call(b.EngineStart); }
			}
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToArray())
			{
				if (inv.due > Time.time) continue;
				invokes.Remove(inv);
				if (inv.owner.destroyed) continue;
				if (MonoBehaviour.FindMethod(inv.owner.GetType(), inv.method) == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
				else inv.owner.Receive(inv.method, null);
			}
		}

		static void RunDestroys()
		{
			var due = destroys.FindAll(d => d.due <= Time.time);
			destroys.RemoveAll(d => d.due <= Time.time);
			foreach (var d in due) Call(() => Object.DestroyImmediate(d.obj));
		}

		static void Call(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void SendAll(string message, object arg)
		{
			foreach (var b in behaviours.ToArray())
				if (b is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.Receive(message, arg);
		}

		public static void Pause()
		{
			if (Paused) return;
			Paused = true;
			SendAll("OnApplicationFocus", false);
			SendAll("OnApplicationPause", true);
		}

		public static void Resume()
		{
			if (!Paused) return;
			Paused = false;
			SendAll("OnApplicationPause", false);
			SendAll("OnApplicationFocus", true);
		}

		public static void PassRealtime(float seconds) => Time.realtimeSinceStartup += seconds;

		/// <summary>
		/// Only sends OnApplicationQuit; Unity's quit also disables and destroys the scene's
		/// objects, which this does not.
		/// </summary>
		public static void Quit() => SendAll("OnApplicationQuit", null);
	}
}

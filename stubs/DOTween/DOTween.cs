// Stand-in for the DOTween tweening library: the tween list, DOTween.To/Kill, and the hidden runner that advances tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Linear, OutQuad }

	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static TweenRunner runner;

		public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
		{
			return Add(new TweenerCore<long>(null, getter, setter, endValue, duration,
				(a, b, p) => (long)Math.Round(a + (b - a) * (double)p)));
		}

		/// <summary>Kills every live tween whose target is targetOrId, or the tween itself when a tween is given; returns how many.</summary>
		public static int Kill(object targetOrId)
		{
			if (targetOrId == null)
				return 0;
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (ReferenceEquals(t, targetOrId) || ReferenceEquals(t.target, targetOrId))
				{
					t.Kill();
					n++;
				}
			}
			return n;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			if (runner == null)
				runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
			tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		/// <summary>One frame: tweens created during it start on the next one; a tween whose target is gone is dropped.</summary>
		internal static void Update(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed)
					continue;
				if (t.TargetGone())
				{
					t.Kill();
					continue;
				}
				if (t.completed)
					continue;
				try
				{
					t.Step(deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.Kill();
				}
			}
		}

		internal static float Evaluate(Ease ease, float p)
		{
			switch (ease)
			{
				case Ease.Linear: return p;
				default: return p * (2f - p); // OutQuad, the library's default
			}
		}
	}

	/// <summary>Lives on the "[DOTween]" GameObject and advances all tweens by the frame's game time.</summary>
	internal sealed class TweenRunner : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}

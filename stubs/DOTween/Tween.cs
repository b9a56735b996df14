// Stand-in for the DOTween tweening library: tweens and their settings.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object target;
		internal float duration, delay, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal bool autoKill = true, started, completed, killed;
		internal TweenCallback onUpdate, onComplete;

		internal Tween() { }

		/// <summary>
		/// This takes no complete flag, unlike DOTween's Kill(complete = false), so killing a tween
		/// here never jumps it to its end value.
		/// </summary>
		public void Kill()
		{
			if (killed)
				return;
			killed = true;
			DOTween.Remove(this);
		}

		internal bool TargetGone()
		{
			UnityEngine.Object o = target as UnityEngine.Object;
			return target != null && o == null;
		}

		/// <summary>Reads the start value once the delay is over, so it starts from where the target is then.</summary>
		internal abstract void Startup();
		internal abstract void Apply(float progress);

		internal void Step(float dt)
		{
			elapsed += dt;
			if (elapsed < delay)
				return;
			if (!started)
			{
				started = true;
				Startup();
			}
			float p = duration > 0f ? Math.Min(1f, (elapsed - delay) / duration) : 1f;
			Apply(p);
			if (onUpdate != null)
				onUpdate();
			if (p < 1f || killed)
				return;
			completed = true;
			if (onComplete != null)
				onComplete();
			if (autoKill)
				Kill();
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener() { }
	}

	/// <summary>A tween from the getter's value at startup to endValue, eased, written through the setter.</summary>
	internal sealed class TweenerCore<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly T endValue;
		T startValue;

		internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.lerp = lerp;
		}

		internal override void Startup()
		{
			startValue = getter();
		}

		internal override void Apply(float progress)
		{
			setter(progress >= 1f ? endValue : lerp(startValue, endValue, DOTween.Evaluate(ease, progress)));
		}
	}

	/// <summary>Shakes the local rotation through vibrato-per-second random swings (shrinking if fadeOut) and ends where it began.</summary>
	internal sealed class ShakeRotationTweener : Tweener
	{
		readonly Transform transform;
		readonly Vector3 strength;
		readonly int vibrato;
		readonly float randomness;
		readonly bool fadeOut;
		Vector3 start;
		Vector3[] points;

		internal ShakeRotationTweener(Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
		{
			this.target = transform = target;
			this.duration = duration;
			this.strength = strength;
			this.vibrato = vibrato;
			this.randomness = randomness;
			this.fadeOut = fadeOut;
		}

		internal override void Startup()
		{
			start = transform.localEulerAngles;
			int n = Math.Max(2, (int)Math.Round(vibrato * duration));
			points = new Vector3[n + 1];
			// Here randomness only sets the smallest swing size, so 90 gives swings of half to
			// full strength. Swings always run along strength's own axis and alternate in sign,
			// whereas DOTween turns each swing's direction by up to randomness degrees.
			float minScale = 1f - Math.Clamp(randomness, 0f, 180f) / 180f;
			for (int i = 1; i < n; i++)
			{
				float k = (i % 2 == 1 ? 1f : -1f) * UnityEngine.Random.Range(minScale, 1f) * (fadeOut ? (float)(n - i) / n : 1f);
				points[i] = new Vector3(strength.x * k, strength.y * k, strength.z * k);
			}
			points[0] = points[n] = new Vector3(0f, 0f, 0f);
		}

		internal override void Apply(float progress)
		{
			int n = points.Length - 1;
			float pos = progress * n;
			int i = Math.Min((int)pos, n - 1);
			float f = pos - i;
			Vector3 a = points[i], b = points[i + 1];
			transform.localEulerAngles = new Vector3(start.x + a.x + (b.x - a.x) * f, start.y + a.y + (b.y - a.y) * f, start.z + a.z + (b.z - a.z) * f);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}
	}
}

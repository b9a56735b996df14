// Stand-in for the DOTween tweening library: the DO... shortcuts on Transform and UI Graphic.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Vector3 Lerp(Vector3 a, Vector3 b, float p)
		{
			return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
		}

		static float Lerp(float a, float b, float p)
		{
			return a + (b - a) * p;
		}

		/// <summary>
		/// DOTween's DOMove, DOMoveX and DOMoveY also take an optional snapping flag that rounds
		/// values to whole numbers; these take none.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Vector3>(target, () => target.position, x => target.position = x, endValue, duration, Lerp));
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<float>(target, () => target.position.x, x =>
			{
				Vector3 p = target.position;
				target.position = new Vector3(x, p.y, p.z);
			}, endValue, duration, Lerp));
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<float>(target, () => target.position.y, y =>
			{
				Vector3 p = target.position;
				target.position = new Vector3(p.x, y, p.z);
			}, endValue, duration, Lerp));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Vector3>(target, () => target.localScale, x => target.localScale = x, endValue, duration, Lerp));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return DOTween.Add(new ShakeRotationTweener(target, duration, strength, vibrato, randomness, fadeOut));
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Color>(target, () => target.color, x => target.color = x, endValue, duration,
				(a, b, p) => new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p))));
		}
	}
}

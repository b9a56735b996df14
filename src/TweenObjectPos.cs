/*
 * On each enable, kills any earlier move, tweens the world position to TargetPos, then calls
 * OnComplete.
 */
using UnityEngine;
using DG.Tweening;

public class TweenObjectPos : MonoBehaviour
{

	public Vector3 TargetPos;
	public float DurationTime;
	public TweenCallback OnComplete;
	Tween tw;

	void OnEnable ()
	{
		if (tw != null) {
			tw.Kill ();
		}
		tw = transform.DOMove (TargetPos, DurationTime).OnComplete (OnComplete);
	}
}

/*
 * Each frame, drives local x and y scale from the curve at game time and keeps z, with an optional
 * random time offset.
 */
using UnityEngine;

public class AnimScaleByCurve : MonoBehaviour
{
	public AnimationCurve Curve;
	public bool Yonly;
	public bool Xonly;
	public bool RandomTime;
	Vector3 scale = Vector3.one;

	float randomAddTime=0;
	// Use this for initialization
	void Start ()
	{
		if (RandomTime) {
			randomAddTime=Random.Range (0.0f, 10f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// If both flags are set, x and y stay at their initial value of 1.
		if (!Yonly) {
			scale.x = Curve.Evaluate (Time.time+randomAddTime);
		} 
		if(!Xonly) {
			scale.y = Curve.Evaluate (Time.time+randomAddTime);
		}
		scale.z = transform.localScale.z;
		
		transform.localScale = scale;
		
	}
}

/*
 * Each frame, sets the world rotation to Dir scaled by the curve's value at the current game time.
 */
using UnityEngine;

public class AnimRotByCurve : MonoBehaviour
{
	public AnimationCurve Curve;

	public Vector3 Dir;

	Vector3 rot = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		float val = Curve.Evaluate (Time.time);
		transform.eulerAngles = Dir * val;
	
	}


}

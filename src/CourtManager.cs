/*
 * Holds only the constant length of one lap, 1000.
 */
using UnityEngine;
using DG.Tweening;
public class CourtManager
{
	public const float LapLength = 1000;
}

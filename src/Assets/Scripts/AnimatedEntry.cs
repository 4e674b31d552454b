/*
 * Holds waypoints, per-entry times and speeds, and animation names for an animated entry, and
 * moves its object to layer 14 on Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedEntry : MonoBehaviour
{
	public List<Transform> moveTo;
	public List<float> timePerEntry;
	public List<float> speedPerEntry;
	public string cameraAnimationName;
	public string customTPPAnimationName;
	public float customAnimTime = 1f;

	public string promptName = "enter through window";

	void Start()
	{
		gameObject.layer = 14;
	}
}

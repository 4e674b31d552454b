/*
 * Applies crossfadeDuration to the global LOD crossfade duration at start and on inspector edits.
 */
using UnityEngine;

public class CrossFadeManager : MonoBehaviour
{
	void Start()
	{
		LODGroup.crossFadeAnimationDuration = crossfadeDuration;
	}

    public float crossfadeDuration = 1;

	void OnValidate()
	{
		LODGroup.crossFadeAnimationDuration = crossfadeDuration;
	}
}

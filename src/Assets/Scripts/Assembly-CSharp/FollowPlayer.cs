/*
 * Keeps this object at a fixed offset from the camera tagged MainCamera, searching for that camera
 * again whenever the cached one is missing or inactive.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
	bool checkCamera;
	Transform currentCamera;
	public Vector3 posOffset;

	void Update()
	{
		if (currentCamera == null || !currentCamera.gameObject.activeInHierarchy)
		{
			checkCamera = true;
		}

		if (checkCamera)
		{
			checkCamera = false;
			GameObject foundCamera = GameObject.FindGameObjectWithTag("MainCamera");
			if (foundCamera != null)
			{
				currentCamera = foundCamera.transform;
			}
		}

		if (currentCamera != null)
		{
			transform.position = currentCamera.position + posOffset;
		}
	}
}

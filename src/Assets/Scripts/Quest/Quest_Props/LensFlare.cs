/*
 * Dims a LensFlare with its distance from the active MainCamera-tagged camera. When the cached
 * camera is missing or inactive, it rescans and keeps the last active match. A target brightness
 * is recomputed about once per second and approached smoothly every frame.
 */
using UnityEngine;

public class LensFlare : MonoBehaviour
{
	public Transform currentCamera;

	private float checkDistanceTimer;

	private bool checkCamera;

	private float oriBrightness;

	private float brightnessToLerp;

	private UnityEngine.LensFlare flare;

	private void Start()
	{
		flare = GetComponent<UnityEngine.LensFlare>();
		oriBrightness = flare.brightness;
	}

	private void Update()
	{
		if (currentCamera == null || !currentCamera.gameObject.activeInHierarchy)
		{
			checkCamera = true;
		}
		if (checkCamera)
		{
			checkCamera = false;
			GameObject[] cameras = GameObject.FindGameObjectsWithTag("MainCamera");
			GameObject activeCamera = null;
			foreach (GameObject cameraObj in cameras)
			{
				if (cameraObj.activeInHierarchy)
				{
					activeCamera = cameraObj;
				}
			}
			if (activeCamera != null)
			{
				currentCamera = activeCamera.transform;
			}
			// Setting the timer to 0.95 brings the next distance check forward to about 0.05
			// seconds after a rescan.
			checkDistanceTimer = 0.95f;
		}
		if (currentCamera != null)
		{
			checkDistanceTimer += Time.deltaTime;
			if (checkDistanceTimer > 1f)
			{
				checkDistanceTimer = 0f;
				float distance = Vector3.Distance(transform.position, currentCamera.transform.position);
				// This works out to original × 20 / distance, capped at the original value. Within
				// 20 units the flare is at full brightness, at 40 units it is at half, and at 80
				// units it is at a quarter.
				float brightness = oriBrightness / (distance / 20f);
				if (brightness > oriBrightness)
				{
					brightness = oriBrightness;
				}
				if (brightness < 0f)
				{
					brightness = 0f;
				}
				brightnessToLerp = brightness;
			}
		}
		flare.brightness = Mathf.Lerp(flare.brightness, brightnessToLerp, Time.deltaTime * 2.5f);
	}
}

/*
 * Fades a light out while the main camera is farther than `distanceToDisable` and back to its
 * starting intensity once it is closer, measuring distance once a second. `Start` records the
 * intensity and switches the light off, while `OnEnable` marks a one-second window in which
 * intensity jumps to its target instead of fading. With `enableShadows`, hard shadows are used
 * within three quarters of the range and none beyond.
 */
using UnityEngine;

public class OptimizeLight : MonoBehaviour
{
    private Transform currentCamera;
    private float distance;
    private float checkDistanceTimer;
    public float distanceToDisable = 30f;

    private Light light;

    private float originalIntensity;
    public bool enableShadows;

    private bool disable;
    private bool wasJustEnabled;
    private float enabledTimer;

    void Start()
    {
        if (gameObject.GetComponent<Light>())
        {
            light = gameObject.GetComponent<Light>();
            originalIntensity = light.intensity;
            // The light starts off and is switched on by `Update` if the camera is in range.
            light.enabled = false;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        wasJustEnabled = true;
        // Starting just under 1 makes the next frame, with at least 0.01 s of deltaTime, run the
        // distance check at once.
        checkDistanceTimer = 0.99f;
    }

    void Update()
    {
        checkDistanceTimer += Time.deltaTime;

        if (checkDistanceTimer >= 1f)
        {
            checkDistanceTimer = 0f;

            currentCamera = Camera.main?.transform;

            if (currentCamera != null)
            {
                distance = Vector3.Distance(transform.position, currentCamera.transform.position);
                if (distance > distanceToDisable)
                {
                    disable = true;
                }
                else
                {
                    disable = false;
                }

                // With `distanceToDisable` 30, hard shadows within 22.5 units and none beyond.
                if(enableShadows && distance<=distanceToDisable*0.75f)
                {
                    light.shadows = LightShadows.Hard;
                }
                else if (enableShadows && distance> distanceToDisable * 0.75f)
                {
                    light.shadows = LightShadows.None;
                }
            }
        }

        if(wasJustEnabled)
        {
            enabledTimer += Time.deltaTime;
            if(enabledTimer>1f)
            {
                enabledTimer = 0f;
                wasJustEnabled = false;
            }
        }

        if (disable)
        {
            if(!wasJustEnabled)
            {
                if (light.intensity != 0)
                {
                    // Fades at 3 intensity units per second, e.g. 1.5 reaches 0 in half a second.
                    light.intensity = Mathf.MoveTowards(light.intensity, 0f, Time.deltaTime * 3f);
                }
            }
            else
            {
                light.intensity = 0f;
            }

            // The light stays enabled until the fade reaches zero.
            if (light.intensity <= 0f)
            {
                light.enabled = false;
            }
            else
            {
                light.enabled = true;
            }
            
        }
        else
        {
            if (!wasJustEnabled)
            {
                if (light.intensity != originalIntensity)
                {
                    light.intensity = Mathf.MoveTowards(light.intensity, originalIntensity, Time.deltaTime * 3f);
                }
            }
            else
            {
                light.intensity = originalIntensity;
            }

            if (!light.enabled)
            {
                light.enabled = true;
            }
        }
    }
}

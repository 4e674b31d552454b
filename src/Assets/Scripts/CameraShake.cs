/*
 * Shakes and tilts the camera in local space. Shake and Rotate set timers that Update counts down,
 * moving the camera toward random nearby points or slerping it toward a target rotation. When a
 * timer runs out, the position eases back to zero and the rotation back to identity.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Quaternion originalRot;
    private Vector3 originalPos;

    [Header("Shake")]
    public float shakeDuration = 0;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    [Header("Rotation")]
    public float rotationTime;
    public Vector3 rotationForce;
    public float rotationSmooth;

    private void OnEnable()
    {
        // Enabling clears any shake left over from before the object was disabled.
        transform.localPosition = Vector3.zero;
        originalPos = Vector3.zero;
        shakeDuration = 0;
        shakeAmount = 0;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, originalPos + Random.insideUnitSphere * shakeAmount, Time.deltaTime * 10f);

            // decreaseFactor scales how fast both timers run out; at 2, a one-second shake lasts
            // half a second.
            shakeDuration -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, originalPos, (Time.deltaTime * 15f));
        }

        if (rotationTime > 0)
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(rotationForce.x, rotationForce.y, rotationForce.z), Time.deltaTime * rotationSmooth);
            rotationTime -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 2.5f);
        }
    }

    public void Rotate(Vector3 force, float time, float smooth = 2f)
    {
        rotationTime = time;
        rotationForce = force;
        rotationSmooth = smooth;
    }

    public void Shake(float time)
    {
        // Shake does nothing when camera shake is turned off in settings; Rotate ignores that
        // setting.
        if (!GameSettings.Instance.gameSettingsData.cameraShake)
            return;

        shakeDuration = time;
        shakeAmount = 0.075f;
    }
}

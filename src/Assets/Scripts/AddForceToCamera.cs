/*
 * On enable, shakes the camera with the set force, time and smooth, unless viaScript leaves
 * Animate to other callers.
 */
using UnityEngine;

public class AddForceToCamera : MonoBehaviour
{
    public CameraShake cameraShake;
    public bool viaScript = false;
    public Vector3 force;
    public float time;
    public float smooth = 2;

    void OnEnable()
    {
        if (!viaScript) { Animate(); }
    }

    public void Animate()
    {
        cameraShake.Rotate(force, time, smooth);
    }
}

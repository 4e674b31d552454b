/*
 * After spawning, waits until the end of the first frame and then, on the state authority only,
 * moves this object onto the nearest ground hit found by its ray sensor.
 */
using Fusion;
using Micosmo.SensorToolkit;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RessurectedAnimator : NetworkBehaviour
{
    public Transform cameraFollow;
    public RaySensor groundSensor;

    #region StartStop

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        if(HasStateAuthority)
        {
            CheckForGround();
        }
    }

    public void CheckForGround()
    {
        // Pulse runs the ray test now so detections are current before they are read; with no
        // detection the position stays unchanged.
        groundSensor.Pulse();

        if(groundSensor.GetNearestDetection() != null)
        {
            RayHit hiOdt = groundSensor.GetDetectionRayHit(groundSensor.GetNearestDetection());

            transform.position = hiOdt.Point;
        }
    }
    #endregion

    #region UpdateLogic

    void Update()
    {

    }

    #endregion
}

/*
 * On the state-authority peer, the player nearest the car's range sensor takes 999 damage when
 * carVelocity exceeds 2.5.
 */
using UnityEngine;
using Micosmo.SensorToolkit;
using Fusion;

public class CarHitTrigger : NetworkBehaviour
{
    public PoliceCar car;
    public RangeSensor sensor;
    public void Detected()
    {
        if (!HasStateAuthority) { return; }

        GameObject detection = sensor.GetNearestDetection();
        if(detection != null && detection.GetComponent<FPP_Player>() && car.carVelocity > 2.5f)
        {
            detection.GetComponent<FPP_Player>().RPC_DealDamage(999);
        }
    }
}

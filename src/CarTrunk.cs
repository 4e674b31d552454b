/*
 * Pins loot in a car's trunk to the car and releases it again. New loot arms a half-second timer
 * on the state-authority peer, and Update locks the detected items once that timer has run out and
 * the engine is on.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class CarTrunk : NetworkBehaviour
{
    public TriggerSensor sensor;
    public CarController carScript;
    private bool lockItems;
    private float lockItemsTimer;

    public void DetectedNewLoot()
    {
        if (HasStateAuthority)
        {
            lockItems = true;
            lockItemsTimer = 0.5f;
        }
    }

    private void Update()
    {
        if (lockItems)
        {
            lockItemsTimer -= Time.deltaTime;
            // If the engine is off when the timer runs out, locking waits until the engine is
            // turned on.
            if (lockItemsTimer <= 0f && carScript.engineOn)
            {
                lockItems = false;
                RPC_LockPickupables();
            }
        }
    }

    [Rpc]
    public void RPC_LockPickupables()
    {
        if (sensor.Detections.Count > 0)
        {
            foreach (GameObject widget in sensor.Detections)
            {
                Pickupable item = widget.GetComponent<Pickupable>();
                if (item != null && item.HasStateAuthority)
                {
                    // Only items whose state authority is on this peer are changed; the parenting
                    // keeps their world pose, so they ride along with the car without jumping.
                    widget.transform.SetParent(transform, true);
                    item.RPC_SetToKinematic(true);
                    item.RPC_SetCollisions(false);
                }
            }
        }
    }

    [Rpc]
    public void RPC_UnblockPickupables()
    {
        if (sensor.Detections.Count > 0)
        {
            foreach (GameObject widget in sensor.Detections)
            {
                Pickupable item = widget.GetComponent<Pickupable>();
                if (item != null && item.HasStateAuthority)
                {
                    // The item is detached to the scene root with its world pose kept, and
                    // collisions come back before kinematic is switched off.
                    widget.transform.SetParent(null, true);
                    item.RPC_SetCollisions(true);
                    item.RPC_SetToKinematic(false);
                }
            }
        }
    }
}

/*
 * Pulses the ground sensor and, on a hit, sends the hit point, a rotation facing along the surface
 * normal and a prefab index through an RPC. Because the index is chosen before the call, each
 * receiver instantiates the same prefab locally.
 */
using System.Collections.Generic;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class SpawnBlood : NetworkBehaviour
{
    public RaySensor groundSensor;
    public List<GameObject> bloodObjects;

    public void TriggerSpawn()
    {
        groundSensor.Pulse();
        if (groundSensor.GetNearestDetection() != null)
        {
            int random = UnityEngine.Random.Range(0, bloodObjects.Count);

            RayHit hit = groundSensor.GetDetectionRayHit(groundSensor.GetNearestDetection());

            Vector3 point = hit.Point;
            Quaternion rotation = Quaternion.LookRotation(hit.Normal);

            RPC_Spawn(point, rotation, random);
        }
    }

    [Rpc]
    public void RPC_Spawn(Vector3 point, Quaternion rotation, int bloodIndex)
    {
        // The 0.02 lift is along world Y whatever the normal is; the extra 90 degree x tilt and
        // the halved Y scale are applied on top of the look rotation.
        GameObject blood = Instantiate(bloodObjects[bloodIndex], point + new Vector3(0, 0.02f, 0), rotation);
        blood.transform.eulerAngles += new Vector3(90, 0, 0);
        blood.transform.localScale = new Vector3(1f, 0.5f, 1f);
    }
}

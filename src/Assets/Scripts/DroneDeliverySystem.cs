/*
 * Spawns a networked delivery drone and hands it its route, cargo and speed. The route transforms
 * come from the world manager's current spawn point when more than one spawn point exists, and
 * from the inspector otherwise. Fast delivery starts the drone at the fast spawn and raises its
 * speed from 12 to 16.
 */
using Fusion;
using UnityEngine;

public class DroneDeliverySystem : NetworkBehaviour
{
    public Transform normalSpawnPosition;
    public Transform fastDeliverySpawn;
    public Transform leavePoint;
    public Transform deliveryPoint;
    public GameObject drone;

    public void SpawnDrone(bool isFastDelivery, GameObject[] itemsToSpawn)
    {
        WorldManager WM = GameObject.FindGameObjectWithTag("WorldManager").GetComponent<WorldManager>();

        if (WM.spawnPoints.Count > 1)
        {
            normalSpawnPosition = WM.spawnPoints[WM.spawnPointIndex].droneSpawn;
            fastDeliverySpawn = WM.spawnPoints[WM.spawnPointIndex].droneFastSpawn;
            deliveryPoint = WM.spawnPoints[WM.spawnPointIndex].droneDeliveryPoint;
            leavePoint = WM.spawnPoints[WM.spawnPointIndex].leavePoint;
        }

        bool containsFastDeli = false;
        float flightSpeed = 12;

        // A single active bonus with free fast delivery is enough to set the flag, and later
        // bonuses cannot clear it.
        foreach(BonusPenalty bonus in WM.bonusManager.allBonuses)
        {
            if(bonus.isActive && bonus.freeFastDelivery)
            {
                containsFastDeli = true;
            }
        }

        Vector3 spawnPos = normalSpawnPosition.position;

        if (isFastDelivery || containsFastDeli || WM.alwaysFastDelivery)
        {
            spawnPos = fastDeliverySpawn.position;
            flightSpeed = 16;
        }

        Runner.Spawn(drone, spawnPos, Quaternion.identity).GetComponent<DeliveryDrone>().Begin(deliveryPoint.position, leavePoint.position, itemsToSpawn, flightSpeed);
    }
}

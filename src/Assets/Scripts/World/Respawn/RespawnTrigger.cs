/*
 * Handles objects in a trigger sensor, each only on the peer with state authority over it: a
 * living player is moved to playerRespawnPosition or the current spawn point, loot to
 * lootRespawnPosition or the loot truck, and a car beside the car sell trigger or up to height 5
 * with its velocity cleared. Each call walks the whole detection list.
 */
using Fusion;
using UnityEngine;
using Micosmo.SensorToolkit;

public class RespawnTrigger : NetworkBehaviour
{
    public TriggerSensor sensor;
    public Transform lootRespawnPosition;
    public Transform playerRespawnPosition;

    #region Trigger

    public void Detected()
    {
        // The three checks are independent, so one object can match more than one of them.
        foreach (GameObject other in sensor.Detections)
        {
            //check if the object is a player
            if (other.GetComponent<FPP_Player>())
            {
                // Only the peer with authority over the player acts, and only while that player is
                // alive.
                if (other.GetComponent<FPP_Player>().HasStateAuthority && other.GetComponent<FPP_Player>().isDead == false)
                {
                    //respawn point logic
                    WorldManager world = WorldManager.Instance;
                    Transform spawnPos = null;

                    // An explicit playerRespawnPosition wins; otherwise the first player spawn of
                    // the current spawn point is used; with neither, nobody is moved.
                    if (playerRespawnPosition)
                    {
                        spawnPos = playerRespawnPosition;
                    }
                    else if (world.spawnPoints.Count > 0 && world.spawnPoints[world.spawnPointIndex].playerSpawns.Count > 0)
                    {
                        spawnPos = world.spawnPoints[world.spawnPointIndex].playerSpawns[0];
                    }

                    if (spawnPos != null)
                    {
                        // This moves world.localPlayer rather than the detected object itself.
                        world.localPlayer.SetPlayerPosition(spawnPos.position, spawnPos.eulerAngles);
                    }
                }
            }

            //check if the object is an item
            if (other.GetComponent<Pickupable>())
            {
                if (other.GetComponent<Pickupable>().HasStateAuthority)
                {
                    // Loot goes to lootRespawnPosition when one is set, else to the loot truck.
                    if(lootRespawnPosition)
                    {
                        other.gameObject.transform.position = lootRespawnPosition.position;
                    }
                    else //if loot respawn position isn't set, set the loot at the loot truck
                    {
                        // The truck is found by the SpawnLootTruck tag; if none exists the loot
                        // stays where it is.
                        GameObject lootTruck = GameObject.FindGameObjectWithTag("SpawnLootTruck");

                        if(lootTruck)
                        {
                            other.gameObject.transform.position = lootTruck.transform.position;
                        }
                        
                    }
                    
                }
            }

            //check if the object is a car
            if (other.GetComponent<CarController>())
            {
                if (other.GetComponent<CarController>().HasStateAuthority)
                {
                    // The target is found by object name, and the car is placed 2 units above it,
                    // turned 90 degrees further in yaw.
                    GameObject carTrigger = GameObject.Find("Car Sell Trigger");

                    if(carTrigger)
                    {
                        other.transform.position = carTrigger.transform.position + new Vector3(0, 2, 0);
                        other.transform.eulerAngles = carTrigger.transform.eulerAngles + new Vector3(0, 90, 0);
                    }
                    else
                    {
                        // Without the trigger, the car keeps its x and z and is set to height 5.
                        other.transform.position = new Vector3(other.transform.position.x, 5, other.transform.position.z);
                    }

                    // Velocities are zeroed in both cases so the car doesn't keep its old motion
                    // after the move.
                    other.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    other.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
            } 
        }
    }
    
    #endregion
}

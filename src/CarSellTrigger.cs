/*
 * Sells a parked car that stands in its trigger area and pays its value into the quota.
 * RPC_SellCar inspects the sensor's nearest detection and prices the car from its value, damage,
 * bonuses and trunk loot. It then destroys the loot, spawns confetti, reports the sale and
 * despawns the car. Update refreshes the visibility of the trigger object and the arrow once per
 * second.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class CarSellTrigger : NetworkBehaviour
{
    public TriggerSensor sensor;
    public GameObject triggerObj;
    public GameObject sellArrow;
    public GameObject confetti;
    private float checkTriggerTimer;

    private void Start()
    {
        sellArrow.SetActive(false);
    }

    [Rpc]
    public void RPC_SellCar()
    {
        if (sensor.GetNearestDetection() != null)
        {
            // Only the peer holding the car's state authority goes on; on other peers, or when the
            // detection is not a car or its engine still runs, the call ends without any message.
            if (sensor.GetNearestDetection().GetComponent<CarTrigger>() && sensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.HasStateAuthority)
            {
                if (!sensor.GetNearestDetection().GetComponent<CarTrigger>().carScript.engineOn)
                {
                    if (WorldManager.Instance.policeManager.currentChaseLevel <= 0)
                    {
                        CarController car = sensor.GetNearestDetection().GetComponent<CarTrigger>().carScript;
                        bool rewardBonus = WorldManager.Instance.victoryManager.CheckIfRewardUnlocked("carsReward");
                        // Each damage point takes 0.5% off the value. Example: carValue 10000 with
                        // carDamage 20 gives 9000, the unlocked bonus raises it to 9900 and being
                        // seen by NPCs cuts it to 7425.
                        float rewardValue = car.carValue * (1f - car.carDamage * 0.005f);
                        if (rewardBonus)
                        {
                            rewardValue *= 1.1f;
                        }
                        if (car.wasSeenByNPCs)
                        {
                            rewardValue *= 0.75f;
                        }
                        // The fuel is rounded first, so a fuelLeft of 99.6 already counts as a
                        // full tank.
                        if (Mathf.RoundToInt(car.fuelLeft) >= 100)
                        {
                            WorldManager.Instance.RPC_UnlockAchievement("FULL_TANK");
                        }
                        if (car.carTrunk != null)
                        {
                            int trunkValue = 0;
                            if (car.carTrunk.sensor.Detections.Count > 0)
                            {
                                foreach (GameObject item in car.carTrunk.sensor.Detections)
                                {
                                    // Each item is priced by its damage, scaled by
                                    // multiplyValueForBox and rounded on its own before being
                                    // added.
                                    float itemValue = WorldManager.Instance.ReturnItemValueDamaged((int)item.GetComponent<Pickupable>().assignedItem.value, item.GetComponent<Pickupable>().currentDamage, item.GetComponent<Pickupable>().assignedItem.hasToBeCarried);
                                    itemValue *= (float)item.GetComponent<Pickupable>().assignedItem.multiplyValueForBox;
                                    trunkValue += Mathf.RoundToInt(itemValue);
                                }
                                // Items are destroyed in a second pass, only after all of them
                                // have been priced.
                                foreach (GameObject item in car.carTrunk.sensor.Detections)
                                {
                                    item.GetComponent<Pickupable>().RPC_Destroy(false, false);
                                }
                            }
                            rewardValue += trunkValue;
                            if (trunkValue >= 10000)
                            {
                                WorldManager.Instance.RPC_UnlockAchievement("CAR_WITH_LOOT");
                            }
                        }
                        RPC_SpawnConfetti(car.transform.position);
                        // The same rounded total goes to the quota and to the sale message.
                        WorldManager.Instance.quotaManager.RPC_AddValue(Mathf.RoundToInt(rewardValue));
                        WorldManager.Instance.RPC_CarSoldMessage(Mathf.RoundToInt(rewardValue), car.carSavePref);
                        WorldManager.Instance.RPC_UnlockAchievement("STEAL_CAR");
                        Runner.Despawn(car.GetComponent<NetworkObject>());
                    }
                    else
                    {
                        WorldManager.Instance.RPC_SendMessageToNearbyPlayers(10f, transform.position, "cant sell car during police chase", "bad", false);
                    }
                }
            }
        }
        else
        {
            WorldManager.Instance.RPC_SendMessageToNearbyPlayers(10f, transform.position, "no car detected", "bad", false);
        }
    }

    [Rpc]
    public void RPC_SpawnConfetti(Vector3 position)
    {
        Instantiate(confetti, position, Quaternion.identity);
    }

    private void Update()
    {
        checkTriggerTimer += Time.deltaTime;
        // The trigger object is active only while the local player drives, and the arrow shows
        // while the sensor detects anything.
        if (checkTriggerTimer >= 1f)
        {
            checkTriggerTimer = 0f;
            triggerObj.SetActive(WorldManager.Instance.localPlayer != null && WorldManager.Instance.localPlayer.drivingCar);
            sellArrow.SetActive(sensor.Detections.Count > 0);
        }
    }
}

/*
 * Runs a purchasable drop-off box that sends loot placed in it to the loot truck. Once the world
 * is ready and all players have spawned, the state authority acts. If the box's reward is not
 * unlocked, it deactivates the box on every client; otherwise it reads the lock state from the
 * cached save. While the box is unlocked and holds detections, a fill circle grows over 15 seconds
 * and then ships everything. The lock flag drives the lid, the lock UI and the purchase collider.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine.UI;

public class DropOffBox : NetworkBehaviour
{
    WorldManager WM;

    public string boxPref = "dropOffBox1";
    public string requiredRewardPref = "dropOffBoxReward";

    public TriggerSensor sensor;

    public int purchaseCost = 250;

    public AudioClip cashClip;

    public GameObject canvasObj;
    float optimizeTimer;

    public GameObject arrowObj;
    public GameObject circleObj;
    public Image circleFill;
    float fill;

    public GameObject lockedUI;
    public GameObject lockedLidObj;

    /// <summary>
    /// Networked, so the lock state set by the state authority reaches the visuals on every peer.
    /// </summary>
    [Networked] public bool isLocked { get; set; }
    BoxCollider buyBoxCollider;

    bool checkLoad;
    float checkTimer;

    private void Start()
    {
        buyBoxCollider = gameObject.GetComponent<BoxCollider>();

        WM = WorldManager.Instance;

        checkLoad = true;
    }

    /// <summary>
    /// The box counts as unlocked exactly when its key is present in the cache save; the stored
    /// value is not read.
    /// </summary>
    public void CheckIfLocked()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        if (ES3.KeyExists(boxPref, settings))
        {
            isLocked = false;
        }
        else
        {
            isLocked = true;
        }
    }

    [Rpc]
    public void RPC_SetUnlocked()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);

            // Saving any value marks the box as bought for CheckIfLocked.
            ES3.Save(boxPref, 1, settings);
            isLocked = false;
        }
    }

    public void SendOffLoot()
    {
        List<GameObject> hitObjs = sensor.GetDetections();
        List<Item> itemsList = new List<Item>();
        List<float> damageList = new List<float>();
        List<string> propertyList = new List<string>();

        Transform spawnPoint = GameObject.FindGameObjectWithTag("SpawnLootTruck").transform;

        // The achievement check runs on every peer whose fill reaches the end, before the
        // authority check.
        if (hitObjs.Count >= 5)
        {
            SteamAchievementManager.UnlockAchievement("DROP_OFF_5_ITEMS");
        }

        if (!HasStateAuthority)
            return;

        bool hasCarReward = WM.victoryManager.CheckIfRewardUnlocked("boxRepairsReward");

        foreach (GameObject obj in hitObjs)
        {
            if (obj.GetComponent<Pickupable>())
            {
                var itemObj = obj.GetComponent<Pickupable>();
                // With the box-repairs reward, damage on loot items is halved before transfer, so
                // 40 becomes 20. Undamaged items are left alone.
                float doubleDamageFix = itemObj.currentDamage;

                if (hasCarReward && doubleDamageFix > 0 && itemObj.assignedItem != null && itemObj.assignedItem.isLoot)
                {
                    doubleDamageFix *= 0.5f;
                }
                itemsList.Add(itemObj.assignedItem);
                damageList.Add(doubleDamageFix);
                propertyList.Add(itemObj.customProperty);
                // Originals are destroyed while they are collected. Replicas are spawned
                // afterwards at the truck point with the stored damage and property, kinematic off
                // and impact damage blocked for the landing.
                itemObj.RPC_Destroy(true, true);
            }
        }

        for (int i = 0; i < itemsList.Count; i++)
        {
            var spawnedItem = Runner.Spawn(itemsList[i].itemDropPrefab, spawnPoint.transform.position, Quaternion.identity);
            var itemObjS = spawnedItem.GetComponent<Pickupable>();
            itemObjS.RPC_SetDamage(damageList[i]);
            itemObjS.RPC_SetCustomProperty(propertyList[i]);
            itemObjS.blockDamageOnImpact = true;
            itemObjS.RPC_SetToKinematic(false);
            spawnedItem.transform.eulerAngles += itemsList[i].placementExtraRotation;
        }

        WM.RPC_SendMessageToNearbyPlayers(30, transform.position, "loot sent to truck");
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_SetOff()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (checkLoad)
        {
            checkTimer += Time.deltaTime;
            if (checkTimer >= 1)
            {
                checkTimer = 0;

                // Polled once per second until the world is ready. Non-authority peers stop here
                // and rely on the networked lock state and the RPC.
                if (WM.isReadyToPlay() && WM.allPlayersSpawned())
                {
                    if (!WM.HasStateAuthority)
                    {
                        checkLoad = false;
                        return;
                    }

                    if (!WM.victoryManager.CheckIfRewardUnlocked(requiredRewardPref))
                    {
                        RPC_SetOff();
                        checkLoad = false;
                        return;
                    }
                    else
                    {
                        CheckIfLocked();
                    }

                    checkLoad = false;
                }
            }
            return;
        }

        optimizeTimer += Time.deltaTime;
        if (optimizeTimer >= 1)
        {
            optimizeTimer = 0;

            if (WM.localPlayer != null)
            {
                float localDist = Vector3.Distance(transform.position, WM.localPlayer.transform.position);
                // The canvas shows only within 30 units of the local player, checked once a
                // second.
                canvasObj.SetActive(localDist < 30);
            }
            else
            {
                canvasObj.SetActive(false);
            }
        }

        lockedUI.SetActive(isLocked);
        lockedLidObj.SetActive(isLocked);

        buyBoxCollider.enabled = isLocked;

        if (sensor.Detections.Count > 0 && !isLocked)
        {
            circleObj.SetActive(true);
            arrowObj.SetActive(false);
            circleFill.fillAmount = fill;

            // The fill rises by one fifteenth per second, so shipping happens after 15 seconds of
            // continuous detection. Emptying the sensor or locking the box resets it.
            fill += (Time.deltaTime) / 15;
            if (fill >= 1)
            {
                fill = 0;
                SendOffLoot();
            }
        }
        else
        {
            arrowObj.SetActive(!isLocked);
            circleObj.SetActive(false);
            fill = 0;
        }
    }
}

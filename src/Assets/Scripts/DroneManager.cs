/*
 * Switches the local player between walking and flying a drone item, and counts down the beeper
 * and scanner cooldowns. ActivateDrone spawns the drone three units above the player, hides the
 * player's body and UI, and equips the gamepad. DeactivateDrone restores the player and despawns
 * the drone; it runs on Escape, on damage or on a direct call. Distance and auto-return decide
 * whether the item goes back to hand or drops where the drone was.
 */
using Fusion;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class DroneManager : MonoBehaviour
{
    public FPP_Player player;
    Item assignedDrone;
    NetworkObject spawnedDrone;

    public bool droneActive = false;

    [Header("Upgrades")]
    public List<DroneUpgrade> allUpgrades;
    public int remainingHacks = 3;

    public bool beeperCooldown;
    public float beeperTimer;

    public bool scannerCooldown;
    public float scannerTimer;

    public void ActivateDrone()
    {
        if (player.isInside)
        {
            player.ShowMessage(LocalizationManager.GetTranslation("cant activate drone inside"), 3.5f, "bad");
            return;
        }

        // The held weapon's item must be the drone. Its prefab is spawned, and its upgrades are
        // read from the first custom property of the current inventory slot.
        assignedDrone = player.weaponManager.currentWeapon.assignedItem;
        spawnedDrone = player.Runner.Spawn(assignedDrone.droneSpawnPrefab, player.transform.position + new Vector3(0, 3, 0), player.transform.rotation);
        spawnedDrone.GetComponent<DroneController>().CheckUpgrades(player.inventory.itemSlots[player.inventory.currentItemIndex].customPropertyPerItem[0]);

        player.weaponManager.ActivateWeaponByName("Drone Gamepad");

        player.DisablePlayer();
        player.DisableCanvas(true);
        player.ShowOrHideCharacter(true);
        CursorLockManager.Instance.LockCursor(shouldLock: true);

        droneActive = true;
    }

    public void ScannerCooldown()
    {
        scannerCooldown = true;
        scannerTimer = 15f;
    }

    public void BeeperCooldown()
    {
        beeperCooldown = true;
        beeperTimer = 30f;
    }

    public void ReceivedDamage()
    {
        if (droneActive)
        {
            DeactivateDrone();
        }
    }

    void Update()
    {
        // Escape ends the flight and skips the cooldown ticking for this frame.
        if(droneActive && player.rewiredPlayer.GetButtonDown("Escape"))
        {
            DeactivateDrone();
            return;
        }

        // The timers count down by frame time and clamp at zero. ScannerCooldown sets 15 seconds
        // and BeeperCooldown sets 30.
        if (beeperCooldown)
        {
            beeperTimer -= Time.deltaTime;
            if(beeperTimer <= 0)
            {
                beeperTimer = 0;
                beeperCooldown = false;
            }
        }

        if (scannerCooldown)
        {
            scannerTimer -= Time.deltaTime;
            if (scannerTimer <= 0)
            {
                scannerTimer = 0;
                scannerCooldown = false;
            }
        }
    }

    public void DeactivateDrone()
    {
        player.EnablePlayer(true);
        player.DisableCanvas(false);
        player.ShowOrHideCharacter(false);
        player.fadeUI.Play();

        // If the drone is more than 5 units away and has no auto-return, it is dropped as an item
        // where it is, with the slot's current property, and the held item is destroyed. Otherwise
        // the item goes back to hand. For example, at 8 units it drops unless auto-return is on.
        if (Vector3.Distance(spawnedDrone.transform.position, player.transform.position) > 5 && !spawnedDrone.GetComponent<DroneController>().autoReturn)
        {
            player.Runner.Spawn(assignedDrone.itemDropPrefab, spawnedDrone.transform.position, spawnedDrone.transform.rotation).GetComponent<Pickupable>().RPC_SetCustomProperty(player.inventory.itemSlots[player.inventory.currentItemIndex].ReturnCurrentProperty());
            player.inventory.DestroyItemInHand();
        }
        else
        {
            player.inventory.ActivateCurrentSlot();
        }

        player.Runner.Despawn(spawnedDrone);
        droneActive = false;
    }
}

[System.Serializable]
public class DroneUpgrade
{
    public string upgradeID;
    public string upgradeName;
    public string upgradeDesc;
    public int increaseMaxDistance;
    public bool unlockBeeper;
    public bool unlockScanner;
    public bool unlockAutoReturn;
    public bool unlockInvisibility;
    public bool unlockHacking;
}

/*
 * Networked world item that a player can take, sell or throw. Once the world is ready, the state
 * authority despawns copies whose save key is already recorded as taken. A pickup request sets the
 * networked blockPickup flag as a lock before asking the player's object to pick it up;
 * RPC_PickUpCancel releases it. RPC_PickedUp and RPC_Destroy both end in TakeOut, which raises
 * alarms, records the save key and stats, then despawns. Collisions, handled only on the state
 * authority, hurt NPCs when thrown and damage loot on hard impacts.
 */
using System.Collections;
using Fusion;
using InsaneSystems.Radar;
using UnityEngine;

public class Pickupable : NetworkBehaviour
{
    public Item assignedItem;
    public int addAmount = 1;

    /// <summary>
    /// Raised only by hard impacts in OnCollisionEnter and capped at 100; RPC_SetDamage writes it
    /// on every peer.
    /// </summary>
    public float currentDamage;
    public string customProperty = "";

    [Header("Saving")]
    public string pickupSavePref = "";
    public bool droppedByPlayer;
    public bool spawnedByExternalForce;

    /// <summary>
    /// While set, further pickup requests are ignored, so only the first request reaches a player.
    /// </summary>
    [Networked] public bool blockPickup { get; set; }
    public bool collisionsDisabled;

    [Header("Alarm")]
    public Keypad alarmOnPickup;
    public GameObject alertBySound;

    [Header("Marker")]
    public ItemMarker markerPrefab;
    public bool alwaysSpawnMarker;
    public Color markerColor = Color.white;

    public bool blockDamageOnImpact;

    private ItemMarker spawnedMarker;
    private bool thrown;

    void Awake()
    {
        gameObject.tag = "Pickupable";
    }

    IEnumerator Start()
    {
        if (alwaysSpawnMarker)
            SpawnMarker();

        WorldManager WM = WorldManager.Instance;
        // Items with no world manager, no save key, or spawned by an external force skip the check
        // and are never despawned here.
        if (WM == null || pickupSavePref == "" || spawnedByExternalForce)
            yield break;
        // Polls once a second until the world is ready and every player has spawned.
        while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
            yield return new WaitForSeconds(1f);

        // Already taken on an earlier visit: it stays gone
        if (HasStateAuthority && WM.pickedItemPrefsToReset.Contains(pickupSavePref))
            Runner.Despawn(Object);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_RequestPickup(NetworkId player)
    {
        // A second request arriving while one is pending is dropped.
        if (blockPickup)
            return;

        blockPickup = true;
        Runner.FindObject(player).GetComponent<FPP_Player>().RPC_PickUp(Object.Id);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_PickUpCancel()
    {
        blockPickup = false;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_PickedUp(NetworkId player)
    {
        NetworkObject taker = Runner.FindObject(player);
        // Falls back to the item's own position when the taker can't be found; this position is
        // passed to the alarm.
        TakeOut(true, true, taker != null ? taker.transform.position : transform.position);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_Destroy(bool sold = false, bool snapUp = false)
    {
        TakeOut(sold, snapUp, transform.position);
    }

    void TakeOut(bool sold, bool snapUp, Vector3 takerPos)
    {
        WorldManager WM = WorldManager.Instance;
        // True only on the first take of a saved item. For example, key "a" not yet in the list
        // gives true; after a sale adds it, a later TakeOut gives false.
        bool firstTaken = WM != null && pickupSavePref != "" && !WM.pickedItemPrefsToReset.Contains(pickupSavePref);

        if (snapUp)
        {
            // The alarm fires only while its keypad is still locked.
            if (alarmOnPickup != null && !alarmOnPickup.isUnlocked)
                alarmOnPickup.RPC_TriggerAlarm(takerPos);

            if (firstTaken && WM.stolenItemCollider != null && WM.difficultyManager.GetCurrentPreset().stolenItemsAlertNPCs)
                Runner.Spawn(WM.stolenItemCollider, transform.position, transform.rotation);
        }

        // Only a sale records the key and stats, so a snap-up alone raises alarms but leaves the
        // key unrecorded.
        if (sold && firstTaken)
        {
            WM.pickedItemPrefsToReset.Add(pickupSavePref);
            if (assignedItem.isVIPItem) WM.RPC_AdvanceStat("vip_loot");
            else if (assignedItem.isLoot) WM.RPC_AdvanceStat("loot");
            WM.RefreshLootForPosessions();
        }

        // Despawns in every case, whether or not anything was recorded.
        Runner.Despawn(Object);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_SetUnusable()
    {
        blockPickup = true;
    }

    [Rpc]
    public void RPC_SetToKinematic(bool kinematic)
    {
        Rigidbody rigid = GetComponent<Rigidbody>();
        if (rigid != null)
            rigid.isKinematic = kinematic;
    }

    [Rpc]
    public void RPC_SetCollisions(bool enable)
    {
        collisionsDisabled = !enable;
        // Inactive colliders are included, so children switched off now also follow the setting.
        foreach (Collider c in GetComponentsInChildren<Collider>(true))
            c.enabled = enable;
    }

    [Rpc]
    public void RPC_DestroyRigidbody()
    {
        Rigidbody rigid = GetComponent<Rigidbody>();
        if (rigid != null)
            Destroy(rigid);
    }

    [Rpc]
    public void RPC_SetDamage(float dmg)
    {
        currentDamage = dmg;
    }

    [Rpc]
    public void RPC_SetCustomProperty(string property)
    {
        customProperty = property;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_SetPosition(Vector3 pos)
    {
        transform.position = pos;
    }

    [Rpc]
    public void RPC_WasUnlockedElectronic()
    {
        if (assignedItem.isElectronicallyLocked && assignedItem.unlockedItem != null)
            assignedItem = assignedItem.unlockedItem;
    }

    [Rpc]
    public void RPC_ActivateThrown(bool activate)
    {
        thrown = activate;
        ThrownRotate rotate = GetComponentInChildren<ThrownRotate>(true);
        if (rotate != null)
            rotate.enabled = activate;
    }

    [Rpc]
    public void RPC_EnableRadarIcon()
    {
        if (GetComponent<RadarObject>())
            GetComponent<RadarObject>().enabled = true;
    }

    [Rpc]
    public void RPC_SpawnMarkerForAll()
    {
        SpawnMarker();
    }

    public void SpawnMarker()
    {
        if (markerPrefab == null)
            return;
        // Reuses an existing marker instead of spawning a duplicate, but reassigns its colour on
        // every call.
        if (spawnedMarker == null)
            spawnedMarker = Instantiate(markerPrefab, transform.position, Quaternion.identity);
        spawnedMarker.AssignPickup(this, markerColor);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!HasStateAuthority)
            return;

        float impact = collision.relativeVelocity.magnitude;

        // The thrown flag clears on the first contact, so only that hit can damage an NPC, at 2.5
        // times the impact speed: 4 m/s deals 10.
        if (thrown)
        {
            RPC_ActivateThrown(false);
            NPC_Hitbox hitbox = collision.gameObject.GetComponent<NPC_Hitbox>();
            if (hitbox != null)
                hitbox.DealDamage(impact * 2.5f);
        }

        // Slow impacts below 5 m/s cause no damage or sound; thrown hits are handled above, so
        // they still count.
        if (impact < 5f)
            return;

        // Adds the impact speed to the damage, capped at 100: damage 98 with an impact of 6 gives
        // 100, not 104.
        if (!blockDamageOnImpact && assignedItem != null && assignedItem.isLoot)
            RPC_SetDamage(Mathf.Min(100f, currentDamage + impact));

        if (alertBySound != null)
            Runner.Spawn(alertBySound, transform.position, Quaternion.identity);
    }
}

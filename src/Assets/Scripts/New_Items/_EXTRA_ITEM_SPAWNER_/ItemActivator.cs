/*
 * Once the world is ready, the instance with state authority chooses between a normal variant and
 * a VIP variant. An RPC then shows the chosen one and hides the other on every client, and also
 * enables its inactive network-object children. The VIP chance is the preset's base VIP chance
 * plus `extraChanceForVIP` plus the increases from every active bonus. In modes that have victory
 * conditions, the choice also depends on whether the items in each variant were already picked up.
 */
using UnityEngine;
using Fusion;

public class ItemActivator : NetworkBehaviour
{
    public int extraChanceForVIP = 0;

    public GameObject normalItemActivate;
    public GameObject betterItemActivate;

    public int objectToActivate = 0;

    bool checkIfLoaded = false;
    float checkTimer;

    WorldManager WM;

    private void Start()
    {
        WM = WorldManager.Instance;

        checkIfLoaded = true;
    }

    public void ActivateItem()
    {
            if (HasStateAuthority == false)
                return;

            int extraChanceFromBonus = 0;
            // Adds up the VIP-loot increases of all active bonuses.
            foreach (BonusPenalty b in WM.bonusManager.allBonuses)
            {
                if (b.isActive && b.increaseChanceForVIPLoot > 0)
                    extraChanceFromBonus += b.increaseChanceForVIPLoot;
            }

            int chanceToSpawnBetterItem = WM.difficultyManager.presets[WM.difficultyManager.currentPreset].baseChanceForVIPItems + extraChanceForVIP + extraChanceFromBonus;
            // The roll is 0–99 and the test is `>=`. For example, a total of 30 passes on rolls
            // 0–30, which is 31 of 100.
            int chance = Random.Range(0, 100);

            if (WM.gameModes.GetGameMode().noVictoryConditions)
            {
                if (chanceToSpawnBetterItem >= chance)
                {
                    objectToActivate = 1; // spawn VIP Loot
                }
                else
                {
                    objectToActivate = 0; // spawn normal Loot
                }
            }
            else
            {
                // The VIP variant is forced when the normal one's items are already picked up. If
                // the VIP variant's items are picked up too, it falls back to normal.
                if (chanceToSpawnBetterItem >= chance || itemHasBeenPickedUp(normalItemActivate) == true)
                {
                    if (itemHasBeenPickedUp(betterItemActivate) == false)
                    {
                        objectToActivate = 1; // spawn VIP Loot
                    }
                    else
                    {
                        objectToActivate = 0; // spawn normal Loot
                    }
                }
                else
                {
                    objectToActivate = 0; // spawn normal Loot
                }
            }            

            RPC_ActivateItem(objectToActivate);
    }

    /// <summary>
    /// Returns true only when the object has at least one `Pickupable`, inactive ones included, and
    /// none with a non-empty save key is missing from `pickedItemPrefsToReset`. Pickupables with
    /// empty keys never make it false, and an object with no pickupables returns false.
    /// </summary>
    public bool itemHasBeenPickedUp(GameObject item)
    {
        Pickupable[] p = item.GetComponentsInChildren<Pickupable>(true);

        bool hasBeenPickedUp = true;

        if (p.Length > 0)
        {
            foreach (Pickupable thePickup in p)
            {
                if (thePickup.pickupSavePref != "" && WM.pickedItemPrefsToReset.Contains(thePickup.pickupSavePref) == false)
                {
                    hasBeenPickedUp = false;
                }
            }
        }
        else
            hasBeenPickedUp = false;

        return hasBeenPickedUp;
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_ActivateItem(int nr)
    {
        // Only 0 and 1 are handled. Any other value changes nothing and leaves `o` null, so the
        // method returns below.
        if (nr == 0)
        {
            if (normalItemActivate != null)
                normalItemActivate.gameObject.SetActive(true);
            if (betterItemActivate != null)
                betterItemActivate.gameObject.SetActive(false);
        }
        else if (nr == 1)
        {
            if (normalItemActivate != null)
                normalItemActivate.gameObject.SetActive(false);
            if (betterItemActivate != null)
                betterItemActivate.gameObject.SetActive(true);
        }

        GameObject o = null;

        if (nr == 0 && normalItemActivate != null)
            o = normalItemActivate;

        if (nr == 1 && betterItemActivate != null)
            o = betterItemActivate;

        if (o == null)
            return;

        if (o.GetComponentInChildren<RandomItemActivate>() || o.GetComponentInChildren<ExtraItemSpawner>()) // in case the spawned object has a child that is a spawner, don't run this code
            return;

        // The `true` argument also finds network objects under inactive parents, so children left
        // disabled get switched on.
        foreach (NetworkObject thing in o.GetComponentsInChildren<NetworkObject>(true))
        {
            if (thing.gameObject.activeInHierarchy == false)
            {
                thing.gameObject.SetActive(true);
                Debug.Log($"Enabled child {thing.transform.name} on {transform.name}");
            }
        }
    }

    private void Update()
    {
        if (checkIfLoaded == true)
        {
            checkTimer += Time.deltaTime;

            // Checks readiness about once per second and stops after the first successful check.
            if (checkTimer >= 1)
            {
                checkTimer = 0;

                if (WM.isReadyToPlay() == true && WM.allPlayersSpawned() == true)
                {
                    checkIfLoaded = false;
                    ActivateItem();
                }

            }
        }
    }
}

/*
 * Once the world is ready and every player has spawned, the instance with state authority decides
 * once how many items to spawn and spawns them over the network at random points from
 * `randomSpawns`. The spawn chance comes from the current difficulty preset or the inspector
 * flags. Candidate prefabs are filtered by rewards, skills and bonuses before any roll. Each used
 * point is removed from `randomSpawns`. `spawnsCopycat` keeps the original order, so a point's
 * index there can be sent by RPC, and every client parents the spawned object under that point
 * once the object exists locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class ExtraItemSpawner : NetworkBehaviour
{
    /// <summary>
    /// Multiplied into the chance before every roll, so it compounds: with 1.25, a chance of 20 is
    /// rolled as 25, then 31.25, then about 39.
    /// </summary>
    public float chanceSpawnMulti = 1.25f;
    public bool isVIPLoot = false;
    public bool isGoldenCard = false;
    public bool isSkillMagazine = false;
    public bool isUpgradeModule = false;
    public bool kinematicSpawns = true;
    public bool alwaysSpawn = false;
    public bool spawnBasedOnChance = false;
    public int chanceToSpawn = 25;
    public int maxSpawn = 1;

    bool checkIfLoaded = false;
    /// <summary>
    /// Guards `SpawnItem` so it runs its spawning logic only once per instance.
    /// </summary>
    bool spawned = false;
    public float checkTimer = 0;

    WorldManager WM;

    public List<NetworkObject> randomItems;
    public List<Transform> randomSpawns;
    /// <summary>
    /// Filled from `randomSpawns` in `Start` and never shrunk, so the indices sent in
    /// `RPC_SetSpawnParent` stay valid after `randomSpawns` loses its used points.
    /// </summary>
    public List<Transform> spawnsCopycat;

    private void Start()
    {
        WM = WorldManager.Instance;

        foreach (Transform spawn in randomSpawns)
        {
            spawnsCopycat.Add(spawn);
        }

        checkIfLoaded = true;
    }

    public void SpawnItem()
    {
            if (HasStateAuthority == false)
                return;

            if (spawned)
                return;

            spawned = true;

            ES3Settings overrideSettings = new(ES3.Location.Cache);
            
                DifficultyPreset c = WM.difficultyManager.presets[WM.difficultyManager.currentPreset];

                // Each later flag overrides the ones before it. A preset flag applies only when
                // its preset value is above zero, `spawnBasedOnChance` overrides every preset
                // value, and `alwaysSpawn` overrides everything. For example, a golden card with a
                // base of 15 and the reward unlocked gets 25.
                float chanceToSpawnFinal = 0;
                if (isVIPLoot == true)
                {
                    if (c.baseChanceForVIPItems > 0)
                        chanceToSpawnFinal = c.baseChanceForVIPItems;
                }
                if (isGoldenCard == true)
                {
                    if (c.baseChanceForGoldenCards > 0)
                    {
                        chanceToSpawnFinal = c.baseChanceForGoldenCards;
                        if (WM.victoryManager.CheckIfRewardUnlocked("goldenCardChanceReward"))
                            chanceToSpawnFinal += 10;
                    }
                }
                if (isSkillMagazine == true)
                {
                    if (c.baseChanceForSkillMagazines > 0)
                        chanceToSpawnFinal = c.baseChanceForSkillMagazines;
                }
                if (isUpgradeModule == true)
                {
                    if (c.baseChanceForUpgrades > 0)
                        chanceToSpawnFinal = c.baseChanceForUpgrades;
                }

                if (spawnBasedOnChance == true)
                    chanceToSpawnFinal = chanceToSpawn;

                if (alwaysSpawn == true)
                    chanceToSpawnFinal = 100;

                // Clamps the field itself, because each success uses up one point, so there can be
                // no more attempts than points.
                if (maxSpawn > randomSpawns.Count)
                    maxSpawn = randomSpawns.Count;

                List<NetworkObject> allowedItems = new();

                foreach (NetworkObject item in randomItems)
                {
                    Pickupable pickupable = item.GetComponent<Pickupable>();

                    string requiredPlayerPref = pickupable.assignedItem.requiredPlayerPrefToSpawn;

                    bool allowedItem = true;

                    // A roll of 75–99, a 25% chance per prefab, drops skill magazines whose skill
                    // the local player has already learned, unless every skill is learned.
                    if (isSkillMagazine == true && Random.Range(0, 100) >= 75)
                    {
                        PlayerSkills s = WM.localPlayer.skillManager;
                        if (s.CheckIfSkillLearned(pickupable.assignedItem.skillLearnID) == true && s.CheckIfAllSkillsLearned() == false)
                            allowedItem = false;
                    }

                    // Same 25% filter for golden cards whose bonus is already active, unless every
                    // bonus is active.
                    if (isGoldenCard == true && Random.Range(0, 100) >= 75)
                    {
                        BonusesManager b = WM.bonusManager;
                        if (b.CheckIfBonusActive(pickupable.assignedItem.itemName) == true && b.allBonusesActive() == false)
                            allowedItem = false;
                    }

                    // Prefabs tied to a reward key stay out of the pool until that reward is
                    // unlocked.
                    if (string.IsNullOrEmpty(requiredPlayerPref) == false && WM.victoryManager.CheckIfRewardUnlocked(requiredPlayerPref) == false)
                        allowedItem = false;

                    if (allowedItem == true)
                        allowedItems.Add(item);
                }

                if (allowedItems.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < maxSpawn; i++)
                {
                    // The multiplier is applied before each roll, so even the first attempt uses
                    // the boosted value. `Random.Range(0, 100)` returns 0–99 and the test is `>=`,
                    // so a final chance of 0 still succeeds on a roll of 0.
                    chanceToSpawnFinal *= chanceSpawnMulti;
                    int chance = Random.Range(0, 100);

                    if (chanceToSpawnFinal >= chance)
                    {
                        int random = Random.Range(0, allowedItems.Count);

                        Transform useSpawn = randomSpawns[Random.Range(0, randomSpawns.Count)];
                        NetworkObject useItem = Runner.Spawn(allowedItems[random], useSpawn.position, useSpawn.rotation);

                        useItem.GetComponent<Pickupable>().spawnedByExternalForce = true;

                        // Kinematic spawns also lose their rigidbody, so they stay fixed at the
                        // point they are parented to.
                        if (kinematicSpawns == true)
                        {
                            useItem.GetComponent<Pickupable>().RPC_SetToKinematic(true);
                            useItem.GetComponent<Pickupable>().RPC_DestroyRigidbody();
                        }
                        else
                        {
                            useItem.GetComponent<Pickupable>().RPC_SetToKinematic(false);
                        }

                        // The index is looked up in the unchanging copy, because `randomSpawns` is
                        // shrunk right after.
                        int findIndex = spawnsCopycat.IndexOf(useSpawn);
                        RPC_SetSpawnParent(useItem.Id, findIndex);

                        randomSpawns.Remove(useSpawn);
                    }
                }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_SetSpawnParent(NetworkId objID, int pointIndex)
    {
        StartCoroutine(SetParent(objID, pointIndex));
    }

    public IEnumerator SetParent(NetworkId id, int point)
    {
        // Polls every 0.25 s until the world manager is set and ready and the spawned object has
        // replicated to this client.
        while (WM == null || (WM.isReadyToPlay() == false || Runner.FindObject(id) == null))
        {
            yield return new WaitForSeconds(0.25f);
        }

        // Rebuilds the copy from `randomSpawns` when it is empty, so that `point` can be resolved.
        if (spawnsCopycat.Count <= 0)
        {
            foreach (Transform spawn in randomSpawns)
            {
                spawnsCopycat.Add(spawn);
            }
        }

        Component obj = Runner.FindObject(id);

        // Parenting keeps the world position, then the local position and rotation are zeroed so
        // the object sits exactly on the point.
        obj.transform.SetParent(spawnsCopycat[point].transform, true);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localEulerAngles = Vector3.zero;
    }

    private void Update()
    {
        if (checkIfLoaded == true)
        {
            // Checks readiness about once per second. Clearing `checkIfLoaded` stops the polling
            // after the first successful check.
            checkTimer += Time.deltaTime;

            if (checkTimer >= 1)
            {
                checkTimer = 0;
                if (WM.isReadyToPlay() == true && WM.allPlayersSpawned() == true)
                {
                    checkIfLoaded = false;
                    SpawnItem();
                }
            }
        }
    }
}

/*
 * Drives a networked first-person player's held items: melee attacks, ammo switching, hand-held
 * and heavy loot models, and carrying and placing furniture. Each frame, the state-authority peer
 * reads input, ticks the attack and reload timers and positions the furniture shadow. Every peer
 * then runs CheckCurrentWeapon, which compares the replicated strings currentEquipped and
 * currentLootItem with local copies and rebuilds the third-person weapon and loot models when they
 * differ. Equipping runs through ActivateWeaponByName, RemoveLootFromHand, ActivateWeapon and
 * WeaponSwitched, which reset animator layers, attack state and hand sway offsets. First-person
 * loot models are created only on the authority peer, while third-person copies are created on
 * every peer and hidden on the authority.
 */
using System.Collections;
using System.Collections.Generic;
using com.cyborgAssets.inspectorButtonPro;
using Fusion;
using I2.Loc;
using Micosmo.SensorToolkit;
using UnityEngine;

public class WeaponManager : NetworkBehaviour
{
    /// <summary>
    /// DisableShadows turns off shadow casting for every renderer under this animator.
    /// SetLayerActive and the attack, reload and pickup code drive its layers and parameters.
    /// </summary>
    public Animator handAnimator;
    public Animator handMotionAnimator;
    public HandSway handSway;
    public FPP_Player player;

    [Header("Carried loot")]
    public GameObject fppHandPrefab;

    public GameObject tppHandPrefab;
    public Transform fppHandItemSpawn;
    public Transform tppHandItemSpawn;
    [Header("Heavy item carrying")]
    public Item carriedItem;
    public string carriedItemCustomProperty;
    public float carriedItemDamage;
    /// <summary>
    /// Replicated flag that ActivateHeavyLoot sets to true. While it is true, WeaponSwitched does
    /// not add the inventory item's hold offset to the hand sway.
    /// </summary>
    [Networked] public bool isCarrying { get; set; }

    public Transform fppCarrySpawn;
    public Transform tppCarrySpawn;
    public GameObject heavyItemFPP;
    public GameObject heavyItemTPP;
    public AudioClip beginCarryClip;

    [Header("Furniture mode")]
    public bool furnitureMode = false;
    /// <summary>
    /// Pose the furniture had before it was picked up. StopCarryFurniture respawns the furniture
    /// here when the shadow cannot be placed or the player died.
    /// </summary>
    private Vector3 oriFurniturePos;
    private Quaternion oriFurnitureRot;
    public Furniture assignedFurniture;
    public RaySensor furniturePlacementSensor;
    public FurnitureShadow furnitureShadow;

    [Header("Blood prefabs")]
    public GameObject explosionBloodPrefab;

    public GameObject bodyImpactSoundPrefab;

    [Header("Weapon aim")] public bool isAiming;

    [Header("Current item info")]
    public PlayerInventory inventory;
    public Weapon currentWeapon;
    public List<Weapon> weapons;
    /// <summary>
    /// Replicated name of the active weapon's transform. Peers compare it with
    /// currentEquippedInternal in CheckCurrentWeapon to update the third-person model.
    /// </summary>
    [Networked] public string currentEquipped { get; set; }
    /// <summary>
    /// Replicated name of a prefab under Resources/LootHandPrefabs; an empty string means nothing
    /// is held. currentLootHeavy decides whether CheckCurrentWeapon spawns it at the carry points
    /// or the hand points.
    /// </summary>
    [Networked] public string currentLootItem { get; set; }
    [Networked] public bool currentLootHeavy { get; set; }
    /// <summary>
    /// Last values CheckCurrentWeapon acted on. A mismatch with the networked property is what
    /// triggers a rebuild on this peer.
    /// </summary>
    private string currentEquippedInternal;
    private string currentLootItemInternal;
    public Color32 ammoAmountColor;
    public Transform throwSpawn;
    public List<AudioClip> equipClips;
    public List<AudioClip> rigidbodyImpactClips;
    public AudioClip changeAmmoClip;

    void Start()
    {
        DisableShadows();
    }

    [Rpc]
    public void RPC_PlayImpactSound()
    {
        // Resets pitch on the shared source so the clip plays at normal pitch whatever pitch was
        // set before.
        player.sfxSource.pitch = 1;
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can be picked. An empty list makes the indexer throw.
        player.sfxSource.PlayOneShot(rigidbodyImpactClips[Random.Range(0, rigidbodyImpactClips.Count)], 0.4f);
    }

    [Rpc]
    public void RPC_PlayThrowSound()
    {
        player.sfxSource.pitch = 1;
        player.sfxSource.PlayOneShot(throwClips[Random.Range(0, throwClips.Count)], 1f);
    }

    public void SpawnBloodAtRayHit(RayHit hit, GameObject hitPrefab)
    {
        // The spawned effect is oriented so its forward axis points along the surface normal.
        Runner.Spawn(hitPrefab, hit.Point, Quaternion.LookRotation(hit.Normal));
    }

    public void SpawnBodyImpactAtRayHit(RayHit hit)
    {
        Runner.Spawn(bodyImpactSoundPrefab, hit.Point, Quaternion.LookRotation(hit.Normal));
    }

    /// <summary>
    /// Spawns the current item's drop prefab at throwWeaponPos and pushes it forward with the
    /// skill-based throw force plus an upward impulse of 1. It then marks the object as thrown. The
    /// held item itself is not removed here.
    /// </summary>
    public void ThrowWeapon(float itemDmg)
    {
        var throwAbleObject = player.Runner.Spawn(currentWeapon.assignedItem.itemDropPrefab, throwWeaponPos.position,
            throwWeaponPos.rotation);
        throwAbleObject.GetComponent<Rigidbody>()
                       .AddForce(player.cameraTransform.forward * player.skillManager.throwWeaponForce,
                           ForceMode.Impulse);
        throwAbleObject.GetComponent<Rigidbody>().AddForce(player.cameraTransform.up * 1f, ForceMode.Impulse);
        // Damage is assigned before RPC_ActivateThrown, so the thrown state starts with the damage
        // value already set.
        throwAbleObject.GetComponent<Pickupable>().currentDamage = itemDmg;
        throwAbleObject.GetComponent<Pickupable>().RPC_ActivateThrown(true);
        throwAbleObject.GetComponent<Pickupable>().RPC_SpawnMarkerForAll();
        RPC_PlayThrowSound();
        player.cameraShake.Shake(0.1f);
    }

    public void SaveAmmo()
    {
        foreach (var weapon in weapons)
        {
            weapon.SaveAmmo();
        }
    }

    public void LoadAmmo()
    {
        foreach (var weapon in weapons)
        {
            weapon.LoadAmmo();
        }
    }

    /// <summary>
    /// Spawns the drop prefab at throwSpawn with fixed impulses of 25 forward and 2 up. ThrowOff
    /// then removes the item from the hand once the attack has ended.
    /// </summary>
    public void TriggerThrow()
    {
        var throwAbleObject =
            Runner.Spawn(currentWeapon.assignedItem.itemDropPrefab, throwSpawn.position, throwSpawn.rotation);
        throwAbleObject.GetComponent<Rigidbody>()
                       .AddForce(throwSpawn.transform.forward * 25f, ForceMode.Impulse);
        throwAbleObject.GetComponent<Rigidbody>().AddForce(throwSpawn.transform.up * 2f, ForceMode.Impulse);
        StartCoroutine(ThrowOff());
    }

    /// <summary>
    /// Polls at the end of each frame until attacking turns false, so the held item stays in hand
    /// for the whole attack. After that it destroys the item through the inventory.
    /// </summary>
    public IEnumerator ThrowOff()
    {
        while (attacking)
        {
            yield return new WaitForEndOfFrame();
        }

        inventory.DestroyItemInHand();
    }

    /// <summary>
    /// Update counts reloadTimer down and clears the Reloading bool and flag when it reaches zero.
    /// While reloading is true, CheckIfCanAttack refuses attacks.
    /// </summary>
    public void TriggerReload(float time = 0.5f)
    {
        handAnimator.SetBool("Reloading", true);
        reloading = true;
        reloadTimer = time;
    }

    [HideInInspector] public bool pickingUp;

    [Networked] public bool attacking { get; set; }

    [Networked] public bool reloading { get; set; }
    private float reloadTimer;
    public RaySensor attackSensor;
    private bool triggerAttackWhenPossible;
    private float triggerAttackWhenPossibleTimer;

    public GameObject genericDustImpact;

    public Transform throwWeaponPos;

    /// <summary>
    /// attackTimer holds the seconds left in the current attack. attackTimeCounter counts up from
    /// 0, which Attack sets at each swing. Update changes both, scaled by staminaAttackMulti.
    /// </summary>
    [Networked] public float attackTimer { get; set; }
    [Networked] public float attackTimeCounter { get; set; }

    /// <summary>
    /// Combo window. Once no attack has run for 0.5 seconds, Update sets currentAttack back to 0,
    /// so the next swing starts again from Attack1.
    /// </summary>
    public float timeSinceAttacked;
    int currentAttack;
    float pickUpTimer;

    public List<AudioClip> throwClips;

    /// <summary>
    /// Sets the ray length from the weapon, shortened by 15% when moving backward (a range of 2
    /// becomes 1.7), drains stamina and pulses the sensor. It then handles only the nearest
    /// detection.
    /// </summary>
    public void TriggerAttack()
    {
        attackSensor.Length = currentWeapon.attackSensorRange;

        if (player.movingBackward)
        {
            attackSensor.Length *= 0.85f;
        }

        player.DrainStamina(currentWeapon.drainStaminaOnAttack);
        attackSensor.Pulse();

        // The roll is an integer from 0 to 99, and the hit is critical when the chance is at least
        // the roll. For example, a chance of 25 succeeds on rolls 0 through 25. No hit is critical
        // during stamina cooldown.
        var randomRoll = Random.Range(0, 100);
        var isCritical = false;
        var reducedMulti = 1f;
        // Stamina cooldown scales damage to NPCs and players to 75%. Destroyable and Padlock
        // damage do not use this multiplier.
        if (player.staminaCooldown)
            reducedMulti = 0.75f;
        float bonusDmg = player.skillManager.increaseAttackDamage;
        if (player.skillManager.criticalHitChance >= randomRoll && !player.staminaCooldown)
        {
            isCritical = true;
        }

        // Components are checked in this order and only the first match is handled. An object with
        // both RigidbodyNetworkForce and NPC_Hitbox only gets pushed.
        if (attackSensor.Detections.Count > 0)
        {
            var firstDetection = attackSensor.GetNearestDetection();
            var rayHit = attackSensor.GetDetectionRayHit(firstDetection);
            if (firstDetection.GetComponent<RigidbodyNetworkForce>())
            {
                firstDetection.GetComponent<RigidbodyNetworkForce>().RPC_AddExplosionForce(rayHit.Point,
                    currentWeapon.rigidbodyPushBackForce);
                RPC_PlayImpactSound();
                inventory.AddDamageToCurrentItem(currentWeapon.damageToWeaponOnObjectImpact);
            }
            else if (firstDetection.GetComponent<NPC_Hitbox>())
            {
                // For example, NPC damage 20 plus a bonus of 5 during cooldown gives (20 + 5) *
                // 0.75 = 18.75.
                firstDetection.GetComponent<NPC_Hitbox>().DealDamage(
                    (currentWeapon.attackDamageToNPC + bonusDmg) * reducedMulti, isCritical
                );
                if (currentWeapon.spawnBlood)
                {
                    SpawnBloodAtRayHit(rayHit,
                        firstDetection.GetComponent<NPC_Hitbox>().assignedNPC.hitPrefab);
                }
                else
                {
                    SpawnBodyImpactAtRayHit(rayHit);
                }

                inventory.AddDamageToCurrentItem(currentWeapon.damageToWeaponOnNPCImpact);
            }
            else if (firstDetection.GetComponent<FPP_Player>())
            {
                // Other players take half the NPC damage. For example, 20 plus a bonus of 5
                // without cooldown gives 12.5.
                firstDetection.GetComponent<FPP_Player>()
                              .RPC_DealDamage((currentWeapon.attackDamageToNPC + bonusDmg) * reducedMulti * 0.5f);
                inventory.AddDamageToCurrentItem(currentWeapon.damageToWeaponOnNPCImpact);
            }
            else if (firstDetection.GetComponent<Destroyable>())
            {
                player.SpawnImpact(rayHit, firstDetection.GetComponent<Destroyable>().impactObj);
                inventory.AddDamageToCurrentItem(currentWeapon.damageToWeaponOnObjectImpact);
                // Damage includes the skill bonus. The attacking player's network Id is passed
                // along with it.
                firstDetection.GetComponent<Destroyable>()
                              .RPC_DealDamage((currentWeapon.attackDamageToObjects + bonusDmg),
                                  player.GetComponent<NetworkObject>().Id);
            }
            else if (firstDetection.GetComponent<Padlock>())
            {
                // Padlocks receive only the weapon's base object damage, without the skill bonus.
                firstDetection.GetComponent<Padlock>()
                              .RPC_DealDamage(currentWeapon.attackDamageToObjects,
                                  player.GetComponent<NetworkObject>().Id);
                player.SpawnImpact(rayHit, firstDetection.GetComponent<Padlock>().impactObj);
                inventory.AddDamageToCurrentItem(currentWeapon.damageToWeaponOnObjectImpact);
            }
            else
            {
                // Any other surface only shows dust and adds no wear to the weapon.
                player.SpawnImpact(rayHit, genericDustImpact);
            }
        }
    }

    public void DisableShadows()
    {
        // Passing true includes inactive children, so weapons that are hidden now also stop
        // casting shadows.
        var smr = handAnimator.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        var mr = handAnimator.GetComponentsInChildren<MeshRenderer>(true);
        foreach (var s in smr)
        {
            s.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        foreach (var s in mr)
        {
            s.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }

    /// <summary>
    /// Hides only the first-person objects; ActivateTPPWeapon handles the third-person ones. It
    /// also clears the sway offset and the replicated name, which WeaponSwitched assigns again at
    /// its end.
    /// </summary>
    public void DisableAllWeapons()
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].FPP_Object != null)
            {
                weapons[i].FPP_Object.SetActive(false);
            }
        }

        handSway.currentItemExtraPosition = Vector3.zero;
        currentEquipped = "";
    }

    /// <summary>
    /// Clears every third-person layer flag, then copies the flags from the weapon whose transform
    /// name matches. It shows that weapon's third-person object and hides the others. If no name
    /// matches, all flags stay false and every third-person object is hidden.
    /// </summary>
    public void ActivateTPPWeapon(string weaponName)
    {
        player.tppFullArmLayer = false;
        player.tppHoldHandLayer = false;
        player.tppHoldLootLayer = false;
        player.tppHeavyLootLayer = false;
        player.tppRifleLayer = false;
        player.tppGamePadLayer = false;
        player.tppBinocularsLayer = false;

        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].transform.name == weaponName)
            {
                if (weapons[i].TPP_Object != null)
                {
                    weapons[i].TPP_Object.SetActive(true);
                }

                player.tppHoldHandLayer = weapons[i].TPP_HandLayer;
                player.tppFullArmLayer = weapons[i].TPP_FullHandLayer;
                player.tppHoldLootLayer = weapons[i].TPP_LootLayer;
                player.tppHeavyLootLayer = weapons[i].TPP_HeavyLootLayer;
                player.tppRifleLayer = weapons[i].TPP_RifleLayer;
                player.tppGamePadLayer = weapons[i].TPP_GamePadLayer;
                player.tppBinocularsLayer = weapons[i].TPP_BinocularsLayer;
            }
            else
            {
                if (weapons[i].TPP_Object != null)
                {
                    weapons[i].TPP_Object.SetActive(false);
                }
            }
        }

        player.TriggerPullOutAnimation();
    }

    /// <summary>
    /// Equips the first entry of weapons, the same entry whose animator layer PickUpAnimation uses.
    /// </summary>
    public void ActivateHand()
    {
        RemoveLootFromHand();
        ActivateWeapon(weapons[0]);
    }

    public void ActivateDroneController()
    {
        ActivateWeaponByName("Drone controller");
    }

    /// <summary>
    /// The loot name and the first-person models are touched only on the authority peer, the only
    /// peer that creates them. Third-person models are destroyed on every peer. CheckCurrentWeapon
    /// passes false so it can clear the models without changing the replicated name.
    /// </summary>
    public void RemoveLootFromHand(bool setItemToNone = true)
    {
        if (HasStateAuthority)
        {
            if (setItemToNone)
            {
                currentLootItem = "";
            }

            if (fppHandPrefab != null)
            {
                Destroy(fppHandPrefab.gameObject);
            }

            if (heavyItemFPP != null)
            {
                Destroy(heavyItemFPP.gameObject);
            }
        }

        if (tppHandPrefab != null)
        {
            Destroy(tppHandPrefab.gameObject);
        }

        if (heavyItemTPP != null)
        {
            Destroy(heavyItemTPP.gameObject);
        }

        CheckCurrentWeapon();
    }

    /// <summary>
    /// isCarrying and carriedItem are set before ActivateWeaponByName, so WeaponSwitched already
    /// sees isCarrying. The hand renderers that WeaponSwitched enabled are then hidden again.
    /// </summary>
    public void ActivateHeavyLoot(Item item)
    {
        isCarrying = true;
        carriedItem = item;
        ActivateWeaponByName("Heavy Loot");
        foreach (var r in player.handRenderers)
        {
            r.enabled = false;
        }

        inventory.DeactivateSlots();
        inventory.RefreshItemInfo();
        RPC_BeginCarrySound();
        // The loot fields must be written after ActivateWeaponByName, because its
        // RemoveLootFromHand call clears currentLootItem. The CheckCurrentWeapon that follows
        // spawns the heavy model at once on this peer.
        currentLootHeavy = true;
        currentLootItem = item.itemHoldingPrefab.name;
        CheckCurrentWeapon();
    }

    /// <summary>
    /// Stores the original pose and creates a local, non-networked shadow. Floor furniture also
    /// adds the object's current yaw to the shadow so it starts in the same facing. The networked
    /// furniture is then despawned until StopCarryFurniture spawns it again.
    /// </summary>
    public void CarryFurniture(FurnitureObject obj)
    {
        furnitureMode = true;
        assignedFurniture = obj.assignedFurniture;
        oriFurniturePos = obj.transform.position;
        oriFurnitureRot = obj.transform.rotation;
        var newShadow = Instantiate(assignedFurniture.shadow, Vector3.zero, Quaternion.identity);
        furnitureShadow = newShadow.GetComponent<FurnitureShadow>();
        if (!assignedFurniture.wallPlacement)
        {
            furnitureShadow.extraEulerAngles += new Vector3(0, obj.transform.eulerAngles.y, 0);
        }

        Runner.Despawn(obj.GetComponent<NetworkObject>());

        ActivateWeaponByName("Heavy Loot");
        foreach (var r in player.handRenderers)
        {
            r.enabled = false;
        }

        inventory.DeactivateSlots();
        inventory.RefreshItemInfo();
        RPC_BeginCarrySound();
        CheckCurrentWeapon();
        EnableGravityNearbyLoot();
    }

    /// <summary>
    /// Turns off kinematic mode on every Pickupable-tagged object within 5 units of the player, so
    /// these objects are driven by physics again.
    /// </summary>
    public void EnableGravityNearbyLoot()
    {
        var pickupables = GameObject.FindGameObjectsWithTag("Pickupable");
        foreach (var p in pickupables)
        {
            if (p.GetComponent<Pickupable>() &&
                Vector3.Distance(p.transform.position, player.transform.position) < 5f)
            {
                p.GetComponent<Pickupable>().RPC_SetToKinematic(false);
            }
        }
    }

    /// <summary>
    /// Requires an earlier CarryFurniture call, because it reads furnitureShadow and
    /// assignedFurniture. When the shadow reports it can place and the player did not die, the
    /// furniture spawns at the shadow's pose. Otherwise it returns to its original pose.
    /// </summary>
    public void StopCarryFurniture(bool died = false)
    {
        furnitureMode = false;
        if (furnitureShadow.canPlace && !died)
        {
            Runner.Spawn(assignedFurniture.prefab, furnitureShadow.transform.position,
                furnitureShadow.transform.rotation);
        }
        else
        {
            Runner.Spawn(assignedFurniture.prefab, oriFurniturePos, oriFurnitureRot);
        }

        Destroy(furnitureShadow.gameObject);
        RPC_BeginCarrySound();
        player.inventory.ActivateCurrentSlot();
        player.InteractDelay(0.25f);
    }

    /// <summary>
    /// The loot name is written after ActivateWeaponByName, which clears it. The model appears at
    /// the next CheckCurrentWeapon, at the end of Update.
    /// </summary>
    public void ActivateHandLoot(Item item)
    {
        ActivateWeaponByName("Loot");
        currentLootHeavy = false;
        currentLootItem = item.itemHoldingPrefab.name;
    }

    public void ActivateAltHandLoot(Item item)
    {
        ActivateWeaponByName("Loot Alternative");
        currentLootHeavy = false;
        currentLootItem = item.itemHoldingPrefab.name;
    }

    /// <summary>
    /// Runs on every peer at the end of each Update, and also from several equip paths.
    /// </summary>
    public void CheckCurrentWeapon()
    {
        if (currentEquippedInternal != currentEquipped)
        {
            currentEquippedInternal = currentEquipped;
            ActivateTPPWeapon(currentEquippedInternal);
        }


        if (currentLootItemInternal != currentLootItem)
        {
            // The local copy is updated before the nested RemoveLootFromHand calls. Those calls
            // run CheckCurrentWeapon again, find no difference and return, so the recursion stays
            // finite.
            currentLootItemInternal = currentLootItem;
            RemoveLootFromHand(false);
            if (currentLootItemInternal != "")
            {
                if (currentLootHeavy)
                {
                    SpawnHeavyLoot(currentLootItemInternal);
                }
                else
                {
                    SpawnHandLoot(currentLootItemInternal);
                }
            }
            else
            {
                RemoveLootFromHand();
            }
        }
    }

    /// <summary>
    /// Loads the prefab by name from Resources; a name that is not found leaves the prefab null. On
    /// the authority peer it adds a first-person copy with shadows off and hides the renderers of
    /// its own third-person copy. Other peers get only the visible third-person copy.
    /// </summary>
    public void SpawnHeavyLoot(string prefabName)
    {
        var prefab = Resources.Load<GameObject>("LootHandPrefabs/" + prefabName);
        if (HasStateAuthority)
        {
            heavyItemFPP = Instantiate(prefab, fppCarrySpawn);
            heavyItemFPP.transform.localPosition = Vector3.zero;
            heavyItemFPP.transform.localEulerAngles = Vector3.zero;
            heavyItemFPP.GetComponent<CarriedLoot>().GetOriPos(false);
        }

        heavyItemTPP = Instantiate(prefab, tppCarrySpawn);
        heavyItemTPP.transform.localPosition = Vector3.zero;
        heavyItemTPP.transform.localEulerAngles = Vector3.zero;
        heavyItemTPP.GetComponent<CarriedLoot>().GetOriPos(true);

        if (HasStateAuthority)
        {
            handSway.TriggerEquip();
            var mrs = heavyItemTPP.GetComponentsInChildren<MeshRenderer>();
            var mrs2 = heavyItemFPP.GetComponentsInChildren<MeshRenderer>();
            foreach (var r in mrs)
            {
                r.enabled = false;
            }

            foreach (var r in mrs2)
            {
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    [Rpc]
    public void RPC_BeginCarrySound()
    {
        player.sfxSource.PlayOneShot(beginCarryClip);
    }

    public void SpawnHandLoot(string prefabName)
    {
        var prefab = Resources.Load<GameObject>("LootHandPrefabs/" + prefabName);
        if (HasStateAuthority)
        {
            fppHandPrefab = Instantiate(prefab,
                fppHandItemSpawn);
            fppHandPrefab.transform.localPosition = Vector3.zero;
            fppHandPrefab.transform.localEulerAngles = Vector3.zero;
            fppHandPrefab.GetComponent<CarriedLoot>().GetOriPos(false);

            // Reads the first custom property of the current inventory slot. Any value containing
            // "fake" switches the jewelry to its fake material.
            if (fppHandPrefab.GetComponent<Jewelry>() &&
                inventory.itemSlots[inventory.currentItemIndex].customPropertyPerItem[0].Contains("fake"))
            {
                fppHandPrefab.GetComponent<Jewelry>().SetFakeMaterial();
            }
        }

        tppHandPrefab = Instantiate(prefab,
            tppHandItemSpawn);
        tppHandPrefab.transform.localPosition = Vector3.zero;
        tppHandPrefab.transform.localEulerAngles = Vector3.zero;
        tppHandPrefab.GetComponent<CarriedLoot>().GetOriPos(true);
        // The owner sees only the first-person copy, so every mesh, skinned mesh and sprite
        // renderer of its third-person copy is turned off.
        if (HasStateAuthority)
        {
            var mrs = tppHandPrefab.GetComponentsInChildren<MeshRenderer>();
            var smrs = tppHandPrefab.GetComponentsInChildren<SkinnedMeshRenderer>();
            var mrs2 = fppHandPrefab.GetComponentsInChildren<MeshRenderer>();
            var srs = tppHandPrefab.GetComponentsInChildren<SpriteRenderer>();
            foreach (var r in mrs)
            {
                r.enabled = false;
            }

            foreach (var r in smrs)
            {
                r.enabled = false;
            }

            foreach (var r in srs)
            {
                r.enabled = false;
            }

            foreach (var r in mrs2)
            {
                r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
        }
    }

    /// <summary>
    /// Matches case-insensitively on the weapon's transform name or its item's itemName, and the
    /// first match wins. When nothing matches, no loot is removed and nothing is equipped.
    /// </summary>
    public void ActivateWeaponByName(string weaponName)
    {
        string weaponToLower = weaponName.ToLower();
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].transform.name.ToLower() == weaponToLower ||
                weapons[i].assignedItem != null && weapons[i].assignedItem.itemName.ToLower() == weaponToLower)
            {
                RemoveLootFromHand();
                ActivateWeapon(weapons[i]);
                return;
            }
        }
    }

    [Rpc]
    public void RPC_PlayEquipSound()
    {
        player.sfxSource.PlayOneShot(equipClips[Random.Range(0, equipClips.Count)], 0.2f);
    }

    /// <summary>
    /// The ProButton attribute from the imported inspector package lets this method be called from
    /// the Unity inspector.
    /// </summary>
    [ProButton]
    public void ActivateWeapon(Weapon weapon)
    {
        currentEquipped = weapon.name;
        currentWeapon = weapon;
        WeaponSwitched();
    }

    public void CrouchedWithNoItem()
    {
        if (inventory.itemSlots[inventory.currentItemIndex].assignedItem == null)
        {
            handSway.TriggerEquip();
        }
    }

    /// <summary>
    /// Activates the weapon's animator layer, hides every weapon and resets the combo and attack
    /// state. It then shows the hands unless the player is invisible. Finally it shows the weapon's
    /// current ammo object and first-person object and sets the sway offset.
    /// </summary>
    public void WeaponSwitched()
    {
        SetLayerActive(currentWeapon.animatorLayer);
        DisableAllWeapons();
        currentAttack = 0;
        ResetAttacks();
        handSway.TriggerEquip();
        if (!player.isInvisible)
        {
            foreach (var r in player.handRenderers)
            {
                r.enabled = true;
            }
        }

        // currentAmmoIndex has to be a valid index whenever the weapon has ammo types. Every ammo
        // object is hidden first, so only the current one stays visible.
        if (currentWeapon.ammoTypes.Count > 0)
        {
            foreach (AmmoType ammoType in currentWeapon.ammoTypes)
            {
                if (ammoType.ammoObject != null)
                {
                    ammoType.ammoObject.SetActive(false);
                }
            }

            if (currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].ammoObject != null)
            {
                currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].ammoObject.SetActive(true);
            }
        }

        if (currentWeapon.FPP_Object != null)
        {
            currentWeapon.FPP_Object.SetActive(true);
        }

        handSway.currentItemExtraPosition = currentWeapon.fppExtraPosition;

        if (player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem != null && !isCarrying)
        {
            handSway.currentItemExtraPosition +=
                player.inventory.itemSlots[player.inventory.currentItemIndex].assignedItem.fppHoldExtraPosition;
        }

        // Assigned again because DisableAllWeapons cleared it. A component's name equals its
        // GameObject's name, so this is the same value ActivateWeapon set.
        currentEquipped = currentWeapon.transform.name;
    }

    /// <summary>
    /// Runs when Update's attack timer reaches zero and on every weapon switch. It clears the
    /// attack flags, and ContinousUse's AlternateAttack bool is cleared here as well.
    /// </summary>
    public void ResetAttacks()
    {
        attacking = false;
        timeSinceAttacked = 0;
        handAnimator.SetBool("Attack1", false);
        handAnimator.SetBool("Attack2", false);
        handAnimator.ResetTrigger("Reloading");
        handAnimator.SetBool("AlternateAttack", false);
        if (currentWeapon.assignedItem == null)
        {
            if (player.crouching)
            {
                CrouchedWithNoItem();
            }
        }
    }

    /// <summary>
    /// Sets every layer weight to zero, the base layer included, then gives only layer nr full
    /// weight. nr must be below layerCount.
    /// </summary>
    public void SetLayerActive(int nr)
    {
        int layerCount = handAnimator.layerCount;
        for (int i = 0; i < layerCount; i++)
        {
            handAnimator.SetLayerWeight(i, 0);
        }

        handAnimator.SetLayerWeight(nr, 1);
        handAnimator.SetInteger("LayerActive", nr);
    }

    /// <summary>
    /// AnimatorControls ends the pickup after 0.55 seconds and reactivates the current slot, while
    /// interaction stays blocked for 0.75 seconds.
    /// </summary>
    public void PickUpAnimation()
    {
        DisableAllWeapons();
        SetLayerActive(weapons[0].animatorLayer);
        pickingUp = true;
        pickUpTimer = 0;
        handAnimator.SetBool("PickUp", true);
        player.RPC_TriggerPickupAnim();
        player.InteractDelay(0.75f);
    }

    public void AnimatorControls()
    {
        handMotionAnimator.SetBool("Walking", player.cameraAnimator.GetBool("Walking"));
        handMotionAnimator.SetBool("Running", player.cameraAnimator.GetBool("Running"));
        handAnimator.SetBool("Running", player.running);
        handAnimator.SetBool("Crouching", player.crouching);
        if (player.staminaCooldown)
        {
            handAnimator.SetFloat("StaminaMulti", 0.9f);
        }
        else
        {
            handAnimator.SetFloat("StaminaMulti", 1);
        }

        if (player.crouching)
        {
            handMotionAnimator.SetFloat("animSpeed", 0.75f);
        }
        else
        {
            handMotionAnimator.SetFloat("animSpeed", 1f);
        }

        // The same multiplier scales the attack timers in Update, so the timers and the attack
        // animation speed stay in step.
        handAnimator.SetFloat("attackSpeed", player.staminaAttackMulti);
        if (pickingUp)
        {
            pickUpTimer += Time.deltaTime;
            if (pickUpTimer > 0.55f)
            {
                pickUpTimer = 0;
                pickingUp = false;
                handAnimator.SetBool("PickUp", false);
                inventory.ActivateCurrentSlot();
            }
        }
    }

    /// <summary>
    /// Besides the check, it turns off a toggled run when the weapon blocks attacks while running.
    /// Because &amp;&amp; binds tighter than ||, each condition group stands alone. An attack with
    /// more than 0.125 seconds left blocks a new one; with attackTimes[0] = 0.6 at multiplier 1,
    /// the next swing is allowed after about 0.475 seconds.
    /// </summary>
    public bool CheckIfCanAttack()
    {
        var canAttack = true;

        if (currentWeapon.blockAttackWhileRunning && player.characterController.run &&
            player.characterController.runToggled)
        {
            player.characterController.runToggled = false;
            player.characterController.run = false;
        }

        if (!currentWeapon.canAttack ||
            player.radialMenuManager.anyMenuActive ||
            !player.canInteract ||
            player.characterController.pause ||
            attacking && attackTimer > 0.125f ||
            attacking && currentWeapon.blockAttackUntilFullyFinished || reloading ||
            currentWeapon.blockAttackWhileRunning && player.running ||
            currentWeapon.blockAttackWhenInAir && player.inAir ||
            pickingUp ||
            currentWeapon.ammoTypes.Count > 0 &&
            currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].amountInInventory <= 0
           )
        {
            canAttack = false;
        }

        return canAttack;
    }

    /// <summary>
    /// Only starts the animation and timers; hits are resolved in TriggerAttack. The combo index
    /// wraps at attacks. Index 1 uses Attack2 and attackTimes[1], and every other index uses
    /// Attack1. With attacks = 3, the swings go Attack1, Attack2, Attack1, then wrap.
    /// </summary>
    public void Attack()
    {
        if (CheckIfCanAttack())
        {
            triggerAttackWhenPossible = false;
            attackTimeCounter = 0;
            if (currentAttack >= currentWeapon.attacks)
            {
                currentAttack = 0;
            }

            if (currentWeapon.triggerEventOnUse != null)
            {
                currentWeapon.triggerEventOnUse.Invoke();
            }

            // The use event has already fired at this point. Weapons with external attack scripts
            // or zero attacks get only that event.
            if (currentWeapon.externalScriptAttack || currentWeapon.attacks <= 0)
            {
                return;
            }

            player.RPC_TriggerMeleeAnim(currentWeapon.TPPAnimName);
            handAnimator.ResetTrigger("Attack2");

            handAnimator.ResetTrigger("Attack1");
            if (currentAttack == 1)
            {
                attackTimer = currentWeapon.attackTimes[1];
                attacking = true;
                handAnimator.SetTrigger("Attack2");
            }
            else
            {
                attackTimer = currentWeapon.attackTimes[0];
                attacking = true;
                handAnimator.SetTrigger("Attack1");
            }

            currentAttack++;
        }
        else
        {
            // The empty sound plays only when the current ammo type has none left in the
            // inventory. Setting emptyClip therefore requires the weapon to have ammo types.
            if (currentWeapon.emptyClip != null &&
                currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].amountInInventory <= 0)
            {
                player.sfxSource.PlayOneShot(currentWeapon.emptyClip);
            }
        }
    }

    /// <summary>
    /// Classifies the hit surface by the dot product of its normal with up. Above 0.7 counts as
    /// ground (slope under about 45.6 degrees), -0.2 to 0.2 as wall (within about 11.5 degrees of
    /// vertical), and below -0.7 as ceiling. Values between these bands fit neither placement type.
    /// </summary>
    public void FurniturePlacement()
    {
        if (furnitureMode && furnitureShadow != null)
        {
            furniturePlacementSensor.Pulse();
            var canPlace = true;
            if (furniturePlacementSensor.Detections.Count > 0)
            {
                var sensorDetection = furniturePlacementSensor.GetNearestDetection();
                RayHit hit = furniturePlacementSensor.GetDetectionRayHit(sensorDetection);
                var dot = Vector3.Dot(hit.Normal, Vector3.up);

                bool groundAngle = dot > 0.7f;
                bool wallAngle = dot >= -0.2f && dot <= 0.2f;
                bool ceilingAngle = dot < -0.7f;
                canPlace = true;

                if (ceilingAngle)
                {
                    canPlace = false;
                }

                // Floor furniture is also rejected when the hit point is more than 2 units above
                // the player's position.
                if (!assignedFurniture.wallPlacement && hit.Point.y > player.transform.position.y + 2f)
                {
                    canPlace = false;
                }

                if (!assignedFurniture.wallPlacement && !groundAngle)
                {
                    canPlace = false;
                }

                if (assignedFurniture.wallPlacement && !wallAngle)
                {
                    canPlace = false;
                }

                if (canPlace)
                {
                    furnitureShadow.gameObject.SetActive(true);
                    if (assignedFurniture.wallPlacement)
                    {
                        // Wall pieces face into the wall and are pushed out along the normal by
                        // wallOffset, then raised by extraPositionY.
                        furnitureShadow.transform.rotation = Quaternion.LookRotation(-hit.Normal);
                        furnitureShadow.transform.eulerAngles += furnitureShadow.extraEulerAngles;
                        furnitureShadow.transform.position =
                            hit.Point + hit.Normal * furnitureShadow.wallOffset;
                        furnitureShadow.transform.position +=
                            new Vector3(0, furnitureShadow.extraPositionY, 0);
                    }
                    else
                    {
                        // Floor pieces are aligned to the hit normal, then the extra angles are
                        // added, including the yaw copied in CarryFurniture.
                        furnitureShadow.transform.rotation = Quaternion.LookRotation(hit.Normal);
                        furnitureShadow.transform.eulerAngles += furnitureShadow.extraEulerAngles;
                        furnitureShadow.transform.position =
                            hit.Point + new Vector3(0, furnitureShadow.extraPositionY, 0);
                    }
                }
                else
                {
                    furnitureShadow.gameObject.SetActive(false);
                }
            }
            else
            {
                furnitureShadow.gameObject.SetActive(false);
            }

            // Only floor furniture can be rotated. Rotate(false, false) is called on every frame
            // without a rotate button.
            if (!assignedFurniture.wallPlacement)
            {
                if (player.rewiredPlayer.GetButton("Rotate furniture left"))
                {
                    furnitureShadow.Rotate(true, false);
                }
                else if (player.rewiredPlayer.GetButton("Rotate furniture right"))
                {
                    furnitureShadow.Rotate(true, true);
                }
                else
                {
                    furnitureShadow.Rotate(false, false);
                }
            }

            if (player.rewiredPlayer.GetButtonDown("Interact"))
            {
                // Placement needs the shadow to be active, which happens only for a valid hit, and
                // to report canPlace itself. Otherwise the translated message is shown.
                if (furnitureShadow.gameObject.activeInHierarchy && furnitureShadow.canPlace)
                {
                    StopCarryFurniture();
                }
                else
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("cannot place here"), 3);
                }
            }
        }
    }

    /// <summary>
    /// While Use is held, each call sets attackTimer back to 0.1. The attack therefore ends about
    /// 0.1 seconds after release, when ResetAttacks clears AlternateAttack. The use event fires
    /// only when the bool turns on. This path does not go through CheckIfCanAttack.
    /// </summary>
    public void ContinousUse()
    {
        if (player.radialMenuManager.anyMenuActive || !player.canInteract ||
            (currentWeapon.blockAttackWhileRunning && player.running))
        {
            return;
        }

        attackTimer = 0.1f;
        attacking = true;
        if (!handAnimator.GetBool("AlternateAttack"))
        {
            handAnimator.SetBool("AlternateAttack", true);
            if (currentWeapon.triggerEventOnUse != null) currentWeapon.triggerEventOnUse.Invoke();
        }
    }

    /// <summary>
    /// Blocked while more than 0.225 seconds of an attack remain, or when the player cannot
    /// interact. The index wraps, so with 3 types index 2 moves to 0. The current slot is then
    /// reactivated.
    /// </summary>
    public void ChangeAmmoType()
    {
        if (attacking && attackTimer > 0.225f || !player.CheckIfCanInteract())
        {
            return;
        }

        if (currentWeapon.ammoTypes.Count > 1)
        {
            player.sfxSource.PlayOneShot(changeAmmoClip, 0.6f);
            currentWeapon.currentAmmoIndex++;
            if (currentWeapon.currentAmmoIndex >= currentWeapon.ammoTypes.Count)
            {
                currentWeapon.currentAmmoIndex = 0;
            }

            inventory.ActivateCurrentSlot();
        }
    }

    /// <summary>
    /// Pressing Use during an attack on a hold weapon buffers the press for 0.2 seconds, and Attack
    /// runs as soon as it is allowed. When the buffer expires, the method returns early and skips
    /// the rest of that frame's input.
    /// </summary>
    public void Inputs()
    {
        if (triggerAttackWhenPossible)
        {
            triggerAttackWhenPossibleTimer += Time.deltaTime;
            if (triggerAttackWhenPossibleTimer > 0.2f)
            {
                triggerAttackWhenPossibleTimer = 0;
                triggerAttackWhenPossible = false;
                return;
            }
            else
            {
                if (CheckIfCanAttack() && triggerAttackWhenPossible)
                {
                    Attack();
                }
            }
        }

        if (player.rewiredPlayer.GetButtonDown("Use") && attacking && !currentWeapon.oneClick)
        {
            triggerAttackWhenPossibleTimer = 0;
            triggerAttackWhenPossible = true;
        }

        // One-click weapons attack only on the press frame. Other weapons try every frame Use is
        // held, and CheckIfCanAttack and the timers pace them.
        if (player.rewiredPlayer.GetButtonDown("Use") && currentWeapon.oneClick)
        {
            Attack();
        }
        else if (player.rewiredPlayer.GetButton("Use") && !currentWeapon.oneClick
        )
        {
            if (currentWeapon.continousUse)
            {
                ContinousUse();
            }
            else
            {
                Attack();
            }
        }

        if (player.rewiredPlayer.GetButtonDown("Change ammo"))
        {
            ChangeAmmoType();
        }

        isAiming = player.rewiredPlayer.GetButton("ZoomIn") && currentWeapon.canZoomIn && !player.minigameActive &&
                   !player.running;

        if (player.rewiredPlayer.GetButtonDown("Dodge"))
        {
            // Returning here also skips the stop-use event check for this frame.
            if (player.running)
            {
                return;
            }

            if (currentWeapon.canDodge)
            {
                player.Dodge();
            }
        }

        if (player.rewiredPlayer.GetButtonUp("Use") && currentWeapon.continousUse)
        {
            if (currentWeapon.triggerEventOnStopUsing != null) currentWeapon.triggerEventOnStopUsing.Invoke();
        }
    }


    /// <summary>
    /// Builds a rich-text label such as the translated ammo name followed by
    /// "&lt;color=#RRGGBBAA&gt; [x12]&lt;/color&gt;". ToHtmlStringRGBA returns eight hex digits
    /// without the leading '#'. A weapon without ammo types gets an empty string.
    /// </summary>
    public string GetAmmoTypeInfo()
    {
        string s = "";
        if (currentWeapon.ammoTypes.Count > 0)
        {
            s = LocalizationManager.GetTranslation(currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].ammoItem
                                                               .itemName) +
                "<color=#" + ColorUtility.ToHtmlStringRGBA(ammoAmountColor) + "> [x" +
                currentWeapon.ammoTypes[currentWeapon.currentAmmoIndex].amountInInventory + "]</color>";
        }

        return s;
    }

    /// <summary>
    /// Input, placement and timers run only on the state-authority peer. CheckCurrentWeapon runs on
    /// every peer so that replicated name changes rebuild the models everywhere.
    /// </summary>
    void Update()
    {
        if (HasStateAuthority)
        {
            AnimatorControls();
            Inputs();
            FurniturePlacement();
            if (attacking)
            {
                timeSinceAttacked = 0;
                // Scaled by staminaAttackMulti. With a multiplier of 0.8, a 0.5-second attack
                // lasts 0.625 seconds.
                attackTimer -= Time.deltaTime * player.staminaAttackMulti;
                attackTimeCounter += Time.deltaTime * player.staminaAttackMulti;
                if (attackTimer <= 0f)
                {
                    ResetAttacks();
                }
            }
            else
            {
                // After an attack ends, this counts up to 0.5 seconds and then resets the combo
                // index.
                if (timeSinceAttacked < 0.5f)
                {
                    timeSinceAttacked += Time.deltaTime;
                }
                else
                {
                    currentAttack = 0;
                }
            }

            if (reloading)
            {
                reloadTimer -= Time.deltaTime;
                if (reloadTimer <= 0f)
                {
                    handAnimator.SetBool("Reloading", false);
                    reloading = false;
                }
            }
        }

        CheckCurrentWeapon();
    }
}

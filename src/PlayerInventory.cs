/*
 * Manages the player's hotbar of item slots and a separate heavy item carried through the weapon
 * manager. It picks up, stacks, uses, places, drops and throws items, and saves and restores slot
 * contents in the ES3 cache. Update runs CheckCarriedSlots and Inputs each frame once the world
 * manager reports ready. Handlers change currentItemIndex or slot contents, then call
 * ActivateCurrentSlot, which equips the matching hand or weapon and rebuilds the info text through
 * RefreshItemInfo. Placed or dropped objects are spawned through the Fusion runner and passed to
 * SetDroppedValues, which sets their damage and property tags.
 */
using I2.Loc;
using Micosmo.SensorToolkit;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ES3Internal;
using Fusion;

public class PlayerInventory : MonoBehaviour
{
    /// <summary>
    /// Slot count worked out by CheckSlots: 5 plus the skill and furniture bonuses, capped at 10.
    /// DropAllItems loops up to this value rather than to the list length.
    /// </summary>
    private int availableSlots;
    /// <summary>
    /// Index into itemSlots of the selected slot. ChangeItemSlot wraps it back into range, and
    /// ChangeItemSlotNr only accepts indexes below the list count.
    /// </summary>
    public int currentItemIndex;
    /// <summary>
    /// Template slot: SpawnItemSlots hides it and clones it under the same parent for each extra
    /// slot.
    /// </summary>
    public ItemSlot itemSlot;
    /// <summary>
    /// Live slots in hotbar order. The index of each entry is also the number at the end of its
    /// "ItemSlot" save key.
    /// </summary>
    public List<ItemSlot> itemSlots;
    public CanvasGroup itemSlotsGroup;
    public FPP_Player player;
    /// <summary>
    /// Spawn origin for DropItemToGround. Its yaw sets the rotation of the dropped object, and its
    /// full forward vector sets the direction of the impulse.
    /// </summary>
    public Transform dropPosition;
    /// <summary>
    /// Alternative spawn point that DropItemToGround uses for items flagged spawnInFront.
    /// </summary>
    public Transform inFrontPos;
    public WeaponManager weaponManager;
    public PlayerSkills skills;

    /// <summary>
    /// Pulsed on demand by DropItem and DropHeavyItem. Its nearest detection supplies the placement
    /// point and the surface normal.
    /// </summary>
    public RaySensor itemPlacementSensor;

    public AudioClip changeSlotClip;
    public AudioClip placeItemClip;
    public AudioClip throwItemClip;
    public AudioClip toolBreakClip;
    public AudioClip upgradeClip;
    /// <summary>
    /// Set by ChangeItemSlot. While it is set, Inputs ignores the scroll wheel and the next/prev
    /// item buttons until delayTimer passes 0.01 seconds.
    /// </summary>
    private bool slotChangeDelay;
    private float delayTimer;

    [Header("Current item UI Info")]
    public GameObject itemInfoObj;
    public TextMeshProUGUI currentItemInfoTxt;
    public RefreshLayoutUI refreshLayoutInfo;
    [Header("Slot colors")]

    public Color32 unselectedSlotOutline;
    public Color32 unselectedSlotBG;
    public Color32 selectedSlotOutline;
    public Color32 selectedSlotBG;

    //save/load
    public void SaveSlots(){ 
        // Everything is written to ES3's cache location, using the same settings that CheckSlots
        // reads from when loading.
        var slotSettings = new ES3Settings(ES3.Location.Cache);
        // The carried item is saved only when its drop prefab has an ES3Prefab, because CheckSlots
        // matches on that prefab id when loading.
        if (weaponManager.isCarrying && weaponManager.carriedItem != null &&  weaponManager.carriedItem.itemDropPrefab.GetComponent<ES3Prefab>())
        {
            ES3.Save("CarriedLoot", weaponManager.carriedItem.itemDropPrefab.GetComponent<ES3Prefab>().prefabId, slotSettings);
            ES3.Save("CarriedLootDamage", weaponManager.carriedItemDamage, slotSettings);
        }
        else
        {
            // Deleting the key stops a previously saved carried item from being respawned on the
            // next load. CarriedLootDamage is left in place, but it is only read when CarriedLoot
            // exists.
            ES3.DeleteKey("CarriedLoot", slotSettings);
        }
        // Each slot index gets its own key: "ItemSlot0", "ItemSlot1" and so on.
        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i].assignedItem != null)
            {
                SaveItemSlot savedItemSlot = new SaveItemSlot();
                if (itemSlots[i].assignedItem.itemDropPrefab.GetComponent<ES3Prefab>())
                {
                    savedItemSlot.prefabID = itemSlots[i].assignedItem.itemDropPrefab.GetComponent<ES3Prefab>().prefabId;
                    savedItemSlot.amount = itemSlots[i].amount;
                    // The per-unit damage and property lists are copied to arrays, with one entry
                    // per stacked unit.
                    savedItemSlot.damages = itemSlots[i].damagesPerItem.ToArray();
                    savedItemSlot.properties = itemSlots[i].customPropertyPerItem.ToArray();
                    ES3.Save("ItemSlot" + i.ToString(), savedItemSlot, slotSettings);
                }
                else
                {
                    Debug.Log("COULDNT FIND ITEM ES3PREFAB: "+itemSlots[i].assignedItem);
                    // Empty slots and unsaveable items have their key deleted, so stale contents
                    // from an earlier save are not loaded back into that index.
                    ES3.DeleteKey("ItemSlot" + i.ToString(), slotSettings);
                }
            }
            else
            {
                ES3.DeleteKey("ItemSlot" + i.ToString(), slotSettings);
            }
        }
    }

    /// <summary>
    /// Wipes both the cached save keys and the live slot contents. The slot amount fields are not
    /// touched here.
    /// </summary>
    public void ClearSlots() { 
        var slotSettings = new ES3Settings(ES3.Location.Cache);
        ES3.DeleteKey("CarriedLoot", slotSettings);
        for (int i = 0; i < itemSlots.Count; i++)
        {
            ES3.DeleteKey("ItemSlot" + i.ToString(), slotSettings);
            if(itemSlots[i].assignedItem != null)
            {
                itemSlots[i].assignedItem = null;
                itemSlots[i].damagesPerItem.Clear();
                itemSlots[i].customPropertyPerItem.Clear();
            }
        }
    }

    /// <summary>
    /// Unlike ClearSlots, this keeps non-loot items and leaves the saved keys alone. It only
    /// empties live slots that hold loot.
    /// </summary>
    public void ClearLootFromSlots()
    {
        
        var slotSettings = new ES3Settings(ES3.Location.Cache);
        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i].assignedItem != null && itemSlots[i].assignedItem.isLoot )
            {
                itemSlots[i].assignedItem = null;
                itemSlots[i].damagesPerItem.Clear();
                itemSlots[i].customPropertyPerItem.Clear();
            }
        }
    }

    public void CheckSlots(bool load = false) {
        // Example: 2 skill slots and 4 furniture slots give 5 + 2 + 4 = 11, which the cap below
        // lowers to 10.
        availableSlots = 5 + skills.extraItemSlots + (player.WM.furnitureManager.extraItemSlots);
        if (availableSlots > 10)
        {
            availableSlots = 10;
        }
        // Slots are created before loading, so every saved index up to the new count has a slot to
        // load into.
        SpawnItemSlots();
        NetworkObject heavyItem = null;
        if (load)
        {
            var slotSettings = new ES3Settings(ES3.Location.Cache);
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            // Saved ids are resolved against the prefab list of the active scene's ES3 reference
            // manager. The search is linear and skips null entries.
            var allPrefabs = ES3ReferenceMgrBase.GetManagerFromScene(scene, true).prefabs;
            if (ES3.KeyExists("CarriedLoot", slotSettings))
            {
                var lootID = ES3.Load<long>("CarriedLoot", slotSettings);
                foreach (var p in allPrefabs)
                {
                    if (p != null)
                    {
                        if (p.prefabId == lootID)
                        {
                            // The carried item is spawned as a networked object through the
                            // runner. It then gets its saved damage, which defaults to 0 when the
                            // damage key is missing.
                            heavyItem = player.Runner.Spawn(p.GetComponent<NetworkObject>());
                            var cDmg = ES3.Load<float>("CarriedLootDamage", 0f, slotSettings);
                            heavyItem.GetComponent<Pickupable>().RPC_SetDamage(cDmg);
                            break;
                        }
                    }               
                }
            }
            for (int i = 0; i < itemSlots.Count; i++)
            {
                if (ES3.KeyExists("ItemSlot" + i.ToString(), slotSettings))
                {
                    SaveItemSlot savedItemSlot = new SaveItemSlot();
                    ES3.LoadInto("ItemSlot" + i.ToString(), savedItemSlot, slotSettings);
                    ES3Prefab newObjPrefab = null;
                    foreach (var p in allPrefabs)
                    {
                        if (p != null) {
                            if (p.prefabId == savedItemSlot.prefabID)
                            {
                                newObjPrefab = p;
                                break;
                            }
                        }
                    }
                    if (newObjPrefab != null)
                    {
                        // The Item comes from the prefab's Pickupable. That is the same reference
                        // that CheckIfHasInAnySlot and the stacking logic compare against.
                        Item newItem = newObjPrefab.GetComponent<Pickupable>().assignedItem;
                        // AssignItem is given zero damage and an empty property. The lists are
                        // then cleared and refilled from the save, so each unit gets back its own
                        // saved damage and property.
                        itemSlots[i].AssignItem(newItem, 0, "");
                        itemSlots[i].damagesPerItem.Clear();
                        itemSlots[i].customPropertyPerItem.Clear();
                        itemSlots[i].amount = savedItemSlot.amount;
                        foreach (var d in savedItemSlot.damages)
                        {
                            itemSlots[i].damagesPerItem.Add(d);
                        }
                        foreach (var prop in savedItemSlot.properties)
                        {
                            itemSlots[i].customPropertyPerItem.Add(prop);
                        }
                        itemSlots[i].RefreshAmount();

                    }
                    else
                    {
                        // An id with no matching prefab leaves the slot unchanged and only logs
                        // the id.
                        Debug.Log("Obj prefab null: "+savedItemSlot.prefabID.ToString());
                    }

                }
            }
        }
        // Every slot is refreshed, including slots that were not loaded.
        foreach (ItemSlot slot in itemSlots)
        {
            slot.RefreshAmount();
        }
        // Exactly one delayed activation is started: carrying a restored heavy item, or otherwise
        // equipping the current slot.
        if (heavyItem != null)
        {
            StartCoroutine(ActivateCarryDelayed(heavyItem.GetComponent<Pickupable>()));
        }
        else
        {
            StartCoroutine(ActivateSlotDelayed());
        }
    }

    /// <summary>
    /// Waits 0.05 seconds and then runs ActivateCurrentSlot, so the activation happens after
    /// CheckSlots has returned.
    /// </summary>
    public IEnumerator ActivateSlotDelayed()
    {
        yield return new WaitForSeconds(0.05f);
        ActivateCurrentSlot();
    }

    /// <summary>
    /// The same 0.05 second wait, then the spawned heavy item is handed to the player to carry.
    /// </summary>
    public IEnumerator ActivateCarryDelayed(Pickupable heavyItem)
    {
        yield return new WaitForSeconds(0.05f);
        player.CarryHeavyItem(heavyItem);
    }

    /// <summary>
    /// Only loot slots are emptied; tools and other items stay where they are.
    /// </summary>
    public void SendLootToTruck() {
        var truckPos = GameObject.FindGameObjectWithTag("SpawnLootTruck");

        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i].assignedItem != null && itemSlots[i].assignedItem.isLoot )
            {
                // Spawns one networked copy per unit, each with that unit's damage and property,
                // until RemoveFromSlot empties the slot. Example: a stack of 3 spawns 3 objects at
                // the position of the object tagged SpawnLootTruck.
                while (itemSlots[i].assignedItem != null && itemSlots[i].amount > 0)
                {
                    var dropEffect = player.Runner.Spawn(itemSlots[i].assignedItem.itemDropPrefab, truckPos.transform.position, Quaternion.identity);
                    dropEffect.transform.eulerAngles += itemSlots[i].assignedItem.placementExtraRotation;
                    SetDroppedValues(dropEffect.GetComponent<Pickupable>(), itemSlots[i].ReturnCurrentDamage(), itemSlots[i].ReturnCurrentProperty());
                    itemSlots[i].RemoveFromSlot();
                }
            }
        }
        // Re-equips the current slot, which may now be empty and so falls back to the hand.
        ActivateCurrentSlot();
    }

    /// <summary>
    /// Locked items are replaced in place by their unlockedItem entry, and every unit's damage is
    /// set to 0. Amounts and properties are kept.
    /// </summary>
    public void RepairAndUnlockAllItems()
    {
        foreach (var slot in itemSlots)
        {
            if (slot.assignedItem != null)
            {
                if (slot.assignedItem.isElectronicallyLocked)
                {
                    slot.assignedItem = slot.assignedItem.unlockedItem;
                }
                for (int i = 0; i < slot.damagesPerItem.Count; i++)
                {
                    slot.damagesPerItem[i] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while the tutorial is active.
    /// </summary>
    public void AddDamageToCurrentItem(float dmg)
    {
        if (player.WM.tutorialJobs != null && player.WM.tutorialJobs.tutorialActive)
        {
            return;
        }
        if (itemSlots[currentItemIndex].assignedItem == null)
        {
            return;
        }
        // Tools take damage scaled by the skill multiplier, while loot takes the raw value.
        // Example: dmg 10 with toolDamageMulti 1.5 adds 15.
        float multi = 1;
        if (!itemSlots[currentItemIndex].assignedItem.isLoot)
        {
            multi = player.skillManager.toolDamageMulti;
        }
        itemSlots[currentItemIndex].AddDamage(dmg * multi);
        // When the current unit's damage reaches 100, one unit is removed, the slot is
        // re-equipped, and the break message and sound play.
        if (itemSlots[currentItemIndex].ReturnCurrentDamage() >= 100)
        {
            itemSlots[currentItemIndex].RemoveFromSlot();
            ActivateCurrentSlot();
            player.ShowMessage(LocalizationManager.GetTranslation("Your tool broke!"), 3, "bad", true);
            player.sfxSource.PlayOneShot(toolBreakClip, 0.75f);
        }
    }

    /// <summary>
    /// Only adds slots: it clones from the current list count up to availableSlots and never
    /// removes any. Example: 5 slots with availableSlots 7 creates 2 clones.
    /// </summary>
    public void SpawnItemSlots()
    {
        itemSlot.gameObject.SetActive(false);
        for (int i = itemSlots.Count; i < availableSlots; i++)
        {
            GameObject spawnSlot = Instantiate(itemSlot.gameObject, itemSlot.transform.parent);
            spawnSlot.transform.localScale = itemSlot.transform.localScale;
            spawnSlot.SetActive(true);
            itemSlots.Add(spawnSlot.GetComponent<ItemSlot>());
        }
    }

    /// <summary>
    /// Compares by reference and scans every slot. Returns true if any slot holds this exact Item.
    /// </summary>
    public bool CheckIfHasInAnySlot(Item item)
    {
        bool hasItem = false;
        for (int i = 0; i < itemSlots.Count; i++)
        {
            if (itemSlots[i].assignedItem == item)
            {
                hasItem = true;
            }
        }
        return hasItem;
    }

    /// <summary>
    /// Shows info for the first case that applies: furniture mode, then a carried heavy item, then
    /// the current slot's item; otherwise the panel is hidden. Each variant is the item text
    /// followed by control hints joined with " | ".
    /// </summary>
    public void RefreshItemInfo()
    {
        if (weaponManager.furnitureMode)
        {
            itemInfoObj.SetActive(true);
            List<string> controlsText = new List<string>();
            // Each hint is the key the interact UI returns for the named action, followed by a
            // translated label.
            controlsText.Add("[" + player.interactUI.GetAndReturnKey("Rotate furniture left") + " / " + player.interactUI.GetAndReturnKey("Rotate furniture right") + "] " + LocalizationManager.GetTranslation("rotate furniture"));
            controlsText.Add("[" + player.interactUI.GetAndReturnKey("Interact") + "] " + LocalizationManager.GetTranslation("place furniture"));
            currentItemInfoTxt.text = LocalizationManager.GetTranslation(weaponManager.assignedFurniture.furnitureName);
            foreach (var v in controlsText)
            {
                // Each hint passes through DisplayKeyManager.RemoveBrackets before it is appended.
                var ver = DisplayKeyManager.RemoveBrackets(v);
                currentItemInfoTxt.text += " | " + ver;
            }
            refreshLayoutInfo.Refresh();
        }
        else if (weaponManager.isCarrying && weaponManager.carriedItem != null)
        {
            itemInfoObj.SetActive(true);
            string itemInfo = weaponManager.carriedItem.GetItemName();
            if (weaponManager.carriedItem.isElectronicallyLocked)
            {
                itemInfo += " [" + LocalizationManager.GetTranslation("locked") + "]";
            }

            if (weaponManager.carriedItem.isVIPItem)
            {
                itemInfo += "<sprite=4>";
            }
            if (weaponManager.carriedItem.isRequested)
            {
                itemInfo += "<sprite=5>";
            }
            // The value is shown only when the viewLootValue skill is active and the base value is
            // above zero. The carried item's hasToBeCarried flag is passed into the damaged-value
            // calculation.
            if (weaponManager.carriedItem.isLoot && skills.viewLootValue)
            {
                if ((int)weaponManager.carriedItem.value > 0)
                {
                    itemInfo += " [$" + player.WM.ReturnItemValueDamaged((int)weaponManager.carriedItem.value, weaponManager.carriedItemDamage, weaponManager.carriedItem.hasToBeCarried).ToString() + "]";
                }
            }

            List<string> controlsText = new List<string>();
            controlsText.Add("[" + player.interactUI.GetAndReturnKey("Interact") + " / " + player.interactUI.GetAndReturnKey("Drop") + "] " + LocalizationManager.GetTranslation("drop or place"));

            currentItemInfoTxt.text = itemInfo;
            foreach (var v in controlsText)
            {
                currentItemInfoTxt.text += " | " + v;
            }
            refreshLayoutInfo.Refresh();
        }
        else if (itemSlots[currentItemIndex].assignedItem != null)
        {
            itemInfoObj.SetActive(true);
            string itemInfo = itemSlots[currentItemIndex].assignedItem.GetItemName();
            if (itemSlots[currentItemIndex].assignedItem.isElectronicallyLocked)
            {
                itemInfo += " [" + LocalizationManager.GetTranslation("locked") + "]";
            }
            if (itemSlots[currentItemIndex].assignedItem.isLoot)
            {
                // Loot at 75 damage or more gets a translated "damaged" tag.
                if (itemSlots[currentItemIndex].ReturnCurrentDamage() >= 75)
                {
                    itemInfo += " [" + LocalizationManager.GetTranslation("damaged") + "]";
                }
            }
            // Only the last entry of the per-unit property list is examined. "fake" together with
            // "verified" selects one sprite, and "verified" alone selects another.
            int lastIndex = itemSlots[currentItemIndex].customPropertyPerItem.Count - 1;
            if(itemSlots[currentItemIndex].customPropertyPerItem[lastIndex].Contains("fake") && itemSlots[currentItemIndex].customPropertyPerItem[lastIndex].Contains("verified"))
            {
                itemInfo += "<sprite=7>";
            }else if (itemSlots[currentItemIndex].customPropertyPerItem[lastIndex].Contains("verified"))
            {
                itemInfo += "<sprite=8>";
            }
            if (itemSlots[currentItemIndex].assignedItem.isVIPItem)
            {
                itemInfo += "<sprite=4>";
            }
            if (itemSlots[currentItemIndex].assignedItem.isRequested)
            {
                itemInfo += "<sprite=5>";

            }
            if (itemSlots[currentItemIndex].assignedItem.isLoot && skills.viewLootValue)
            {
                if ((int)itemSlots[currentItemIndex].assignedItem.value > 0)
                {
                    // For slot items, the third argument to ReturnItemValueDamaged is always
                    // false.
                    itemInfo += " [$" + player.WM.ReturnItemValueDamaged((int)itemSlots[currentItemIndex].assignedItem.value, itemSlots[currentItemIndex].ReturnCurrentDamage(), false).ToString() + "]";
                }
            }
            List<string> controlsText = new List<string>();

            if (itemSlots[currentItemIndex].assignedItem.showUsePrompt)
            {
                controlsText.Add("[" + player.interactUI.GetAndReturnKey("Use") + "] " + LocalizationManager.GetTranslation(itemSlots[currentItemIndex].assignedItem.usePrompt));
            }
            // The dodge hint requires the equipped weapon to match this slot's item. The throw
            // hint below only checks canThrowHard.
            if (weaponManager.currentWeapon.assignedItem == itemSlots[currentItemIndex].assignedItem && weaponManager.currentWeapon.canDodge)
            {
                controlsText.Add("[" + player.interactUI.GetAndReturnKey("Dodge") + "] " + LocalizationManager.GetTranslation("dodge"));
            }
            if (weaponManager.currentWeapon.canThrowHard)
            {
                controlsText.Add("[" + player.interactUI.GetAndReturnKey("Throw") + "] " + LocalizationManager.GetTranslation("throw weapon"));
            }
            // An empty string from GetAmmoTypeInfo means no ammo line is added. The change-ammo
            // hint appears only when the weapon has more than one ammo type.
            if (weaponManager.GetAmmoTypeInfo() != "")
            {
                controlsText.Add(weaponManager.GetAmmoTypeInfo());
                if (weaponManager.currentWeapon.ammoTypes.Count > 1)
                {
                    controlsText.Add("[" + player.interactUI.GetAndReturnKey("Change ammo") + "] " + LocalizationManager.GetTranslation("change ammo type"));
                }
            }
            controlsText.Add("[" + player.interactUI.GetAndReturnKey("Drop") + "] " + LocalizationManager.GetTranslation("drop or place"));

            currentItemInfoTxt.text = itemInfo;
            foreach (var v in controlsText)
            {
                var ver = DisplayKeyManager.RemoveBrackets(v);
                currentItemInfoTxt.text += " | " + ver;
            }
            refreshLayoutInfo.Refresh();
        }
        
        else
        {
            itemInfoObj.SetActive(false);
        }
    
    }

    /// <summary>
    /// Credits every weapon that lists this ammo item, so shared ammo is added to each one.
    /// Example: two weapons using the same item with amount 5 each gain 5.
    /// </summary>
    public void AddAmmo(Item ammoItem, int amount = 1)
    {
        foreach (Weapon w in weaponManager.weapons)
        {
            if (w.ammoTypes.Count > 0)
            {
                for (int i = 0; i < w.ammoTypes.Count; i++)
                {
                    if (w.ammoTypes[i].ammoItem == ammoItem)
                    {
                        w.ammoTypes[i].amountInInventory += amount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the pickup RPC with this player's network id, then routes the item. Money goes to the
    /// quota, ammo to the weapon ammo counts, keys only show a message, and everything else goes
    /// into the slots.
    /// </summary>
    public void PickedItem(Pickupable item)
    {
        if(item.assignedItem.pickUpSound != null)
        {
            StartCoroutine(PlayPickUpSound(item.assignedItem.pickUpSoundDelay, item.assignedItem));
        }
        item.RPC_PickedUp(player.GetComponent<NetworkObject>().Id);
        if (item.assignedItem.isMoney)
        {
            player.WM.quotaManager.RPC_AddValue(item.addAmount);
        }
        else if (item.assignedItem.isAmmo)
        {
            AddAmmo(item.assignedItem, item.addAmount);
        }else if (item.assignedItem.isKey)
        {
            player.ShowMessage(LocalizationManager.GetTranslation("door was unlocked"), 3.5f, "normal", false);
        } else
        {
            AddItem(item.assignedItem, item.currentDamage, item.customProperty);
        }
    }

    public IEnumerator PlayPickUpSound(float delay, Item item){
        yield return new WaitForSeconds(delay);
        // Pitch is reset to 1 before playing, so an earlier pitch change on the shared source does
        // not alter the pickup sound.
        player.sfxSource.pitch = 1;
        player.sfxSource.PlayOneShot(item.pickUpSound, item.pickUpSoundVol);
    }

    /// <summary>
    /// Placement order: top up an existing stack; else use the current slot if it is empty; else
    /// the first empty slot; else drop the current slot's whole stack and put the new item there.
    /// </summary>
    public void AddItem(Item item, float dmg = 0, string customProperty = "")
    {
        if (item.canStack)
        {
            if (CheckIfHasInAnySlot(item))
            {
                bool added = false;
                for (int i = 0; i < itemSlots.Count; i++)
                {
                    if (itemSlots[i].assignedItem == item)
                    {
                        // Only a stack below skills.maxStack takes the unit. Example: with
                        // maxStack 3 and stacks of 3 and 1, the unit goes to the second stack. If
                        // every stack is full, the item moves on to the slot search below.
                        if (itemSlots[i].amount < skills.maxStack)
                        {
                            itemSlots[i].AddExtra(dmg, customProperty);
                            itemSlots[i].RefreshAmount();
                            added = true;
                            break;
                        }
                    }
                }
                if (added)
                {
                    return;
                }
            }
        }

        if (itemSlots[currentItemIndex].assignedItem == null)
        {
            itemSlots[currentItemIndex].AssignItem(item, dmg, customProperty);
        }
        else
        {
            // The flag is cleared when a free slot takes the item, so if it is still set, every
            // slot was occupied.
            bool emptySlotFound = true;
            for (int i = 0; i < itemSlots.Count; i++)
            {
                if (itemSlots[i].assignedItem == null)
                {
                    emptySlotFound = false;
                    itemSlots[i].AssignItem(item, dmg, customProperty);
                    break;              
                }
            }
            if (emptySlotFound)
            {
                // Drops one unit per pass from the current slot, with that unit's damage and
                // property, until the slot is empty.
                while (itemSlots[currentItemIndex].amount > 0 && (itemSlots[currentItemIndex].assignedItem != null))
                {
                    DropItemToGround(2, false);
                    itemSlots[currentItemIndex].RemoveFromSlot();
                }
                itemSlots[currentItemIndex].AssignItem(item, dmg, customProperty);
            }
        }
    }

    public void DeactivateSlots()
    {
        foreach (ItemSlot slot in itemSlots)
        {
            slot.DeactivateSlot();
        }
    }
    /// <summary>
    /// Called after the selection or slot contents change. Highlights only the current slot and
    /// equips the hand, the named weapon or the loot hold. Then it resets the interact sensor and
    /// rebuilds the info text.
    /// </summary>
    public void ActivateCurrentSlot()
    {
        foreach (ItemSlot slot in itemSlots)
        {
            slot.DeactivateSlot();
        }
        itemSlots[currentItemIndex].ActivateSlot();
        if (itemSlots[currentItemIndex].assignedItem == null)
        {
            weaponManager.ActivateHand();
        }
        else
        {
            if (itemSlots[currentItemIndex].assignedItem.isWeapon)
            {
                // Weapons are looked up by the item's itemName.
                weaponManager.ActivateWeaponByName(itemSlots[currentItemIndex].assignedItem.itemName);
            }
            else if (itemSlots[currentItemIndex].assignedItem.isLoot || itemSlots[currentItemIndex].assignedItem.isSkillBook)
            {
                // Loot and skill books choose between the normal and the alternative hold based on
                // alternativeFPPCarry. Other item kinds get no weapon manager call here.
                if (!itemSlots[currentItemIndex].assignedItem.alternativeFPPCarry)
                {
                    weaponManager.ActivateHandLoot(itemSlots[currentItemIndex].assignedItem);
                }
                else
                {
                    weaponManager.ActivateAltHandLoot(itemSlots[currentItemIndex].assignedItem);
                }

            }
        }
        player.InteractSensorLost();
        RefreshItemInfo();
    }

    /// <summary>
    /// Does nothing if armor is already present at 100 or more. Otherwise it sets armor to 100 and
    /// consumes the held item through player.inventory.
    /// </summary>
    public void InstallArmor()
    {
        if(player.hasArmor && player.armorHealth >= 100)
        {
            return;
        }
        player.hasArmor = true;
        player.armorHealth = 100;
        player.inventory.DestroyItemInHand();
        player.sfxSource.PlayOneShot(upgradeClip, 0.6f);
    }

    public void InstallItemUpgradeFromInventory()
    {
        // Finds the first slot whose item is this upgrade's itemToUpgrade, then checks the
        // required skill. An empty skill id means no skill is needed.
        if (itemSlots[currentItemIndex].assignedItem.isItemUpgrade)
        {
            bool hasSlot = false;
            int slotIndex = 0;
            for (int i = 0; i < itemSlots.Count; i++)
            {
                if (itemSlots[i].assignedItem != null && itemSlots[i].assignedItem == itemSlots[currentItemIndex].assignedItem.itemToUpgrade)
                {
                    hasSlot = true;
                    slotIndex = i;
                    break;
                }
            }
            if (hasSlot)
            {
                //check skill
                bool hasSkill = false;
                if (itemSlots[currentItemIndex].assignedItem.requiredSkillForUpgrade == "" || player.skillManager.CheckIfSkillLearned(itemSlots[currentItemIndex].assignedItem.requiredSkillForUpgrade))
                {
                    hasSkill = true;
                }
                if (hasSkill)
                {
                    // A substring check on the target slot's current property. The id is appended
                    // with a trailing space, so installing the same id again is refused.
                    if (itemSlots[slotIndex].ReturnCurrentProperty().Contains(itemSlots[currentItemIndex].assignedItem.upgradeID))
                    {
                        player.ShowMessage(LocalizationManager.GetTranslation("upgrade already installed"), 4f, "normal", false);
                        return;
                    }
                    itemSlots[slotIndex].AddToCustomProperty(itemSlots[currentItemIndex].assignedItem.upgradeID + " ");
                    player.inventory.DestroyItemInHand();
                    player.sfxSource.PlayOneShot(upgradeClip, 0.6f);
                    player.ShowMessage(LocalizationManager.GetTranslation("upgrade installed"), 4f, "good", false);
                    // The UPGRADE_MODULE achievement is unlocked after each successful install.
                    SteamAchievementManager.UnlockAchievement("UPGRADE_MODULE");

                }
                else
                {
                    // The missing skill's translated name is wrapped in a color tag built from
                    // badUIColor as an RGBA hex string.
                    string skillName = player.skillManager.ReturnSkillName(itemSlots[currentItemIndex].assignedItem.requiredSkillForUpgrade);
                    player.ShowMessage(LocalizationManager.GetTranslation("required skill") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(player.badUIColor) + ">" + LocalizationManager.GetTranslation(skillName)+"</color>", 3f, "normal", false);
                }
            }
            else
            {
                player.ShowMessage(LocalizationManager.GetTranslation("you dont have required item"), 4f, "bad", false);
            }
        }
    }
    /// <summary>
    /// Selects a slot directly; choosing the current slot again does nothing. Key "0" in Inputs
    /// passes -1, which the list indexer rejects with an exception that the catch turns into a log
    /// line. Unlike ChangeItemSlot, this does not set slotChangeDelay.
    /// </summary>
    public void ChangeItemSlotNr(int nr)
    {
        try
        {
            if (nr < itemSlots.Count && itemSlots[nr] != null)
            {
                if (nr != currentItemIndex)
                {
                    currentItemIndex = nr;
                    if (itemSlots[currentItemIndex].assignedItem != null)
                    {
                        weaponManager.RPC_PlayEquipSound();
                    }
                    player.sfxSource.PlayOneShot(changeSlotClip, 0.3f);
                    ActivateCurrentSlot();
                }
            }
        }
        catch
        {
            Debug.Log("Can't change item slot by number key");
        }
    }

    /// <summary>
    /// Spawns the carried item 0.25 forward and 0.25 up from the character controller and clears
    /// its alertBySound. Pushes it with an impulse of 5 from the player's position, then clears the
    /// carry state without re-activating a slot.
    /// </summary>
    public void DropHeavyItemOnDeath() {
        if (weaponManager.carriedItem != null) { 
        var op = player.Runner.Spawn(weaponManager.carriedItem.itemDropPrefab, player.characterController.transform.position + player.characterController.transform.forward * 0.25f + new Vector3(0, 0.25f), Quaternion.identity, null);
        SetDroppedValues(op.GetComponent<Pickupable>(), weaponManager.carriedItemDamage, weaponManager.carriedItemCustomProperty);
            op.GetComponent<Pickupable>().alertBySound = null;
        op.GetComponent<Rigidbody>().AddExplosionForce(5f, player.characterController.transform.position, 5f, 1f, ForceMode.Impulse);

        weaponManager.isCarrying = false;
        weaponManager.carriedItem = null;
        weaponManager.currentEquipped = "";
        weaponManager.currentLootItem = "";
    }
    }

    /// <summary>
    /// Empties each slot up to availableSlots one unit at a time. Each unit spawns just in front of
    /// the character controller, with a marker and the same impulse as DropHeavyItemOnDeath.
    /// </summary>
    public void DropAllItems() {
        for (int i = 0; i < availableSlots; i++)
        {
            if (itemSlots[i].assignedItem != null)
            {
                while (itemSlots[i].assignedItem != null && itemSlots[i].amount > 0)
                {
                    var dropEffect = player.Runner.Spawn(itemSlots[i].assignedItem.itemDropPrefab, player.characterController.transform.position + player.characterController.transform.forward * 0.25f + new Vector3(0, 0.25f), Quaternion.identity, null);
                    dropEffect.transform.eulerAngles += itemSlots[i].assignedItem.placementExtraRotation;
                    SetDroppedValues(dropEffect.GetComponent<Pickupable>(), itemSlots[i].ReturnCurrentDamage(), itemSlots[i].ReturnCurrentProperty());
                    var pckb = dropEffect.GetComponent<Pickupable>();
                    pckb.SpawnMarker();
                    pckb.alertBySound = null;
                    dropEffect.GetComponent<Rigidbody>().AddExplosionForce(5f, player.characterController.transform.position, 5f, 1f, ForceMode.Impulse);
                    itemSlots[i].RemoveFromSlot();
                }
            }
        }
        ActivateCurrentSlot();
    }

    /// <summary>
    /// Makes the spawned object non-kinematic, applies the damage and marks it droppedByPlayer.
    /// Then it sends the final custom property, which may carry a " playerDrop" tag.
    /// </summary>
    public void SetDroppedValues(Pickupable item, float dmg, string customProperty)
    {
        item.RPC_SetToKinematic(false);
        string finalProperty = customProperty;

        item.RPC_SetDamage(dmg);
        item.droppedByPlayer = true;
        // During a PVP competition, loot scores its damaged value for this player only when its
        // property has neither "playerDrop" nor "blockScore" and checkIfLootDroppedFar returns
        // false. Scoring appends the tag, so an empty property becomes " playerDrop" and later
        // drops of that item score nothing.
        if (PVP_Scoreboard.Instance && PVP_Scoreboard.Instance.competitionActive)
        {
            if (item.assignedItem.isLoot)
            {
                if (!finalProperty.Contains("playerDrop") && !finalProperty.Contains("blockScore") && !PVP_Scoreboard.Instance.checkIfLootDroppedFar(player.transform.position))
                {
                    PVP_Scoreboard.Instance.RPC_AddScore(player.GetComponent<NetworkObject>().Id, WorldManager.Instance.ReturnItemValueDamaged((int)item.assignedItem.value, dmg, false));
                    finalProperty += " playerDrop";
                }
            }
        }
        else
        {
            // Outside a competition the tag is added at most once, so repeated drops do not keep
            // growing the string.
            if (!finalProperty.Contains("playerDrop"))
            {
                finalProperty += " playerDrop";
            }
        }
            item.RPC_SetCustomProperty(finalProperty);


    }
    /// <summary>
    /// Moves by amount and wraps at each end. Example: with 7 slots, index 6 + 1 becomes 0, and
    /// index 0 - 1 becomes 6. Inputs only passes steps of 1 and -1.
    /// </summary>
    public void ChangeItemSlot(int amount)
    {
        slotChangeDelay = true;
        delayTimer = 0f;
        currentItemIndex += amount;
        if (currentItemIndex >= itemSlots.Count)
        {
            currentItemIndex = 0;
        }
        if (currentItemIndex < 0)
        {
            currentItemIndex = itemSlots.Count - 1;
        }
        if (itemSlots[currentItemIndex].assignedItem != null)
        {
            weaponManager.RPC_PlayEquipSound();
        }
        player.sfxSource.PlayOneShot(changeSlotClip, 0.25f);
        ActivateCurrentSlot();
    }
    
    /// <summary>
    /// Order matters here. The heavy-item drop is checked before the interact and spawn gates, and
    /// several branches below return early, which skips scroll, throw and drop handling for that
    /// frame.
    /// </summary>
    public void Inputs() {   
        if (weaponManager.isCarrying && player.canInteract)
        {
            // A carried item is dropped when Interact is pressed or when Drop is released.
            if (player.rewiredPlayer.GetButtonDown("Interact") || player.rewiredPlayer.GetButtonUp("Drop"))
            {
                DropHeavyItem(2);
            }
        }
        if (!player.CheckIfCanInteract())
        {
            return;
        }
        if (!player.spawnedAndReady)
        {
            return;
        }

        if (Input.anyKeyDown)
        {
            // Number keys map to the slot one lower: "1" selects index 0 and "9" selects index 8.
            for (int i = 0; i <= 9; i++)
            {
                if (Input.GetKeyDown(i.ToString()))
                {
                    ChangeItemSlotNr(i - 1);
                }
            }
        }
        // Use dispatches on item kind: skill book, upgrade, armor vest, or first aid. First aid
        // only works when the player has more than 1 damage, and it heals by maxDamage.
        if (player.rewiredPlayer.GetButtonDown("Use") && itemSlots[currentItemIndex].assignedItem != null)
        {
            if (itemSlots[currentItemIndex].assignedItem.isSkillBook)
            {
                if (skills.CheckIfSkillLearned(itemSlots[currentItemIndex].assignedItem.skillLearnID))
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("skill already learned"), 3.5f, "normal", true);
                    return;
                }
                if (skills.skillPoints > 0)
                {
                    if (skills.CheckIfCanLearnSkill(itemSlots[currentItemIndex].assignedItem.skillLearnID))
                    {
                        skills.LearnSkill(itemSlots[currentItemIndex].assignedItem.skillLearnID);
                        // With dontDestroySkillBooks the book stays, and the slot is only
                        // re-activated.
                        if (!skills.dontDestroySkillBooks)
                        {
                            DestroyItemInHand();
                        }
                        else
                        {
                            ActivateCurrentSlot();
                        }
                    }
                }
                else
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("you have no skill points"), 3.5f, "bad", true);

                }
            }
            else if (itemSlots[currentItemIndex].assignedItem.isItemUpgrade)
            {
                InstallItemUpgradeFromInventory();
            }
            else if (itemSlots[currentItemIndex].assignedItem.isArmorVest)
            {
                InstallArmor();
            }
            else if (itemSlots[currentItemIndex].assignedItem.isFirstAid && player.damage > 1)
            {
                player.Heal(player.maxDamage);
                DestroyItemInHand();
            }
        }
        // At 60 frames per second a frame lasts about 0.0167 seconds, so the delay clears on the
        // first frame after a change. Scroll input is skipped for that one call.
        if (!slotChangeDelay)
        {
            if (Input.GetAxis("Mouse ScrollWheel") > 0f)
            {
                // invertItemScroll swaps which wheel direction moves forward through the slots.
                ChangeItemSlot(player.WM.gameSettings.gameSettingsData.invertItemScroll ? -1 : 1);
            }
            if (Input.GetAxis("Mouse ScrollWheel") < 0f)
            {
                ChangeItemSlot(player.WM.gameSettings.gameSettingsData.invertItemScroll ? 1 : -1);
            }
            if (player.rewiredPlayer.GetButtonDown("next item"))
            {
                ChangeItemSlot(1);
            }
            if (player.rewiredPlayer.GetButtonDown("prev item"))
            {
                ChangeItemSlot(-1);
            }
        }
        else
        {
            delayTimer += Time.deltaTime;
            if (delayTimer > 0.01f)
            {
                delayTimer = 0f;
                slotChangeDelay = false;
            }
        }
        // Throwing needs an unobstructed interact sensor, at least 50 stamina and no stamina
        // cooldown. It drains 75 stamina, throws with the current unit's damage and removes that
        // unit.
        if (weaponManager.currentWeapon.canThrowHard)
        {
            if (player.rewiredPlayer.GetButtonDown("Throw"))
            {
                if (player.interactSensor.IsObstructed)
                {
                    if (!player.messageShow)
                    {
                        player.ShowMessage(LocalizationManager.GetTranslation("cant throw here"), 3, "bad", false);
                    }
                    return;
                }
                if (player.staminaCooldown || player.currentStamina < 50)
                {
                    if (!player.messageShow)
                    {
                        player.ShowMessage(LocalizationManager.GetTranslation("not enough stamina"), 3, "bad", false);
                    }
                    return;
                }
                player.DrainStamina(75f, true);
                weaponManager.ThrowWeapon(itemSlots[currentItemIndex].ReturnCurrentDamage());
                itemSlots[currentItemIndex].RemoveFromSlot();
                ActivateCurrentSlot();
            }
        }
        if (!weaponManager.isCarrying)
        {
            // Slot drops are ignored while a heavy item is carried.
            if (player.rewiredPlayer.GetButtonDown("Drop") && itemSlots[currentItemIndex].assignedItem != null)
            {
                DropItem(2);
            }
        }
    }

    /// <summary>
    /// Removes one unit from the current slot, re-equips the slot and delays interaction by 0.25
    /// seconds.
    /// </summary>
    public void DestroyItemInHand()
    {
        player.InteractDelay(0.25f);
        itemSlots[currentItemIndex].RemoveFromSlot();
        ActivateCurrentSlot();
    }

    

    /// <summary>
    /// Places the carried item on the nearest sensor hit, or drops it to the ground. The force flag
    /// skips the too-close-to-wall checks. When placement is refused, the method returns with the
    /// item still carried.
    /// </summary>
    public void DropHeavyItem(float throwForce = 2, bool force = false) {
        player.InteractDelay(0.25f);
        itemPlacementSensor.Pulse();
        RayHit hit = new RayHit();
        bool hitSomething = false;
        Vector3 targetPos = Vector3.zero;
        bool slotCheckPassed = false;
        if (itemPlacementSensor.Detections.Count > 0)
        {
            hitSomething = true;
            hit = itemPlacementSensor.GetDetectionRayHit(itemPlacementSensor.GetNearestDetection());
            targetPos = itemPlacementSensor.GetDetectionRayHit(itemPlacementSensor.GetNearestDetection()).Point;
            // A surface that fails CheckIfCanPlace refuses a hit closer than minDistanceFromWall
            // unless forced. Otherwise the target point is pulled back toward the camera.
            if (!CheckIfCanPlace(hit) && !weaponManager.carriedItem.dontAllowPlacement)
            {
                if (Vector3.Distance(player.cameraTransform.position, hit.Point) < weaponManager.carriedItem.minDistanceFromWall && !force)
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("cannot place here"), 3, "bad", false);
                    return;
                }
                else
                {
                    slotCheckPassed = false;
                    // Put item in front of the wall, so the player doesn't get stuck
                    float distance = Vector3.Distance(targetPos, player.cameraTransform.position);
                    // Moves the point by 30% of its distance: a hit 10 units from the camera ends
                    // up 7 units away.
                    targetPos = Vector3.MoveTowards(targetPos, player.cameraTransform.position, distance * 0.3f);
                }
            }
            else
            {
                // Items with dontAllowPlacement also land here, but the check below sends them to
                // the ground drop instead.
                slotCheckPassed = true;
            }
        }
        if (itemPlacementSensor.Detections.Count > 0 && !weaponManager.carriedItem.dontAllowPlacement)
        {
            var sp = player.Runner.Spawn(weaponManager.carriedItem.itemDropPrefab, targetPos, Quaternion.identity, null);
            // Upright placement turns the object to face the player on the horizontal plane, then
            // adds the item's rotation and height offsets.
            if (slotCheckPassed)
            {
                Vector3 direction = player.transform.position - sp.transform.position;
                direction.y = 0f;
                Quaternion rotation = Quaternion.LookRotation(direction);
                sp.transform.rotation = rotation;
                sp.transform.eulerAngles += weaponManager.carriedItem.placementExtraRotation;
                sp.transform.position += new Vector3(0, weaponManager.carriedItem.placementExtraPositionY, 0);
                if (sp.GetComponent<Pickupable>())
                {
                    if (sp.GetComponent<Pickupable>().assignedItem.onPlaceSetKinematic)
                    {
                        sp.GetComponent<Pickupable>().RPC_SetToKinematic(true);
                    }
                }
            }
            else
            {
                sp.transform.eulerAngles += weaponManager.carriedItem.placementExtraRotation;
            }
            if (sp.GetComponent<Pickupable>())
            {
                SetDroppedValues(sp.GetComponent<Pickupable>(), weaponManager.carriedItemDamage, weaponManager.carriedItemCustomProperty);
                sp.GetComponent<Pickupable>().SpawnMarker();
            }
            player.RPC_DropItemSound(0, 1);
        }
        else
        {
            if (hitSomething)
            {
                if (Vector3.Distance(player.cameraTransform.position,hit.Point) < weaponManager.carriedItem.minDistanceFromWall && !force)
                {
                    player.ShowMessage(LocalizationManager.GetTranslation("cannot place here"), 3, "bad", false);
                    return;
                }
            }
            DropItemToGround(2, true);
        }
        // The carry state is cleared only after a successful place or drop.
        weaponManager.carriedItemDamage = 0;
        weaponManager.carriedItemCustomProperty = "";
        weaponManager.carriedItem = null;
        weaponManager.isCarrying = false;
        weaponManager.currentLootItem = "";
        ActivateCurrentSlot();

    }
    /// <summary>
    /// Keeps only the horizontal heading of a rotation. A rotation facing straight up or down
    /// projects to a squared length below 1e-6 and falls back to world forward.
    /// </summary>
    static Quaternion YawOnly(Quaternion q)
    {
        Vector3 f = Vector3.ProjectOnPlane(q * Vector3.forward, Vector3.up);
        if (f.sqrMagnitude < 1e-6f) f = Vector3.forward;
        return Quaternion.LookRotation(f, Vector3.up);
    }
    /// <summary>
    /// Drops one unit from the current slot, or the carried item when heavyItem is set. It does not
    /// remove the unit or clear the carry state itself.
    /// </summary>
    public void DropItemToGround(float force = 2, bool heavyItem = false) {
        Transform src = dropPosition;
        Quaternion yawRot = YawOnly(src.rotation);
        Vector3 forward = src.forward.normalized;

        var slot = itemSlots[currentItemIndex];
        var item = heavyItem ? weaponManager.carriedItem : slot.assignedItem;

        var op = player.Runner.Spawn(item.itemDropPrefab, src.position, yawRot);
        var pck = op.GetComponent<Pickupable>();
        if (heavyItem)
        {
            SetDroppedValues(pck, weaponManager.carriedItemDamage, weaponManager.carriedItemCustomProperty);
        }
        else
        {
            SetDroppedValues(pck, slot.ReturnCurrentDamage(), slot.ReturnCurrentProperty());
        }
        // spawnInFront items move to inFrontPos and are offset along its forward. Other items stay
        // at dropPosition and are offset along the yaw-only forward. Crouching lowers either one
        // by 0.25.
        if (item.spawnInFront)
        {
            op.transform.SetPositionAndRotation(inFrontPos.position, YawOnly(inFrontPos.rotation));

            op.transform.rotation = op.transform.rotation * Quaternion.Euler(item.dropExtraRotation);
            op.transform.position += inFrontPos.forward * item.dropExtraPositionForward;
            op.transform.position += Vector3.up * item.dropExtraPositionY;

            if (player.crouching)
            {
                op.transform.position += Vector3.down * 0.25f;
            }
        }
        else
        {
            op.transform.rotation = yawRot * Quaternion.Euler(item.dropExtraRotation);

            op.transform.position = src.position;
            op.transform.position += yawRot * Vector3.forward * item.dropExtraPositionForward;
            op.transform.position += Vector3.up * item.dropExtraPositionY;

            if (player.crouching)
            {
                op.transform.position += Vector3.down * 0.25f;
            }

        }
        // The impulse uses dropPosition's full forward including pitch, so looking down sends the
        // item downward. Example: force 2 gives an impulse of magnitude 2.
        if (op.TryGetComponent<Rigidbody>(out var rb))
        {
            rb.AddForce(forward * force, ForceMode.Impulse);
        }

        pck.SpawnMarker();
        player.RPC_DropItemSound(1, 0.65f);
    }
    /// <summary>
    /// Accepts only hits no more than 2 units above the player's position on surfaces facing nearly
    /// straight up, with a normal-to-up dot product of at least 0.95. Example: a floor gives 1 and
    /// passes, a 30 degree slope about 0.87 fails, and a wall gives 0 and fails.
    /// </summary>
    public bool CheckIfCanPlace(RayHit hit)
    {
        bool canPlace = true;
        float dot = Vector3.Dot(hit.Normal, Vector3.up);
        if(hit.Point.y > player.transform.position.y + 2)
        {
            canPlace = false;
        }
        if (dot > 1.05f || dot < 0.95f)
        {
            canPlace = false;
        }
        return canPlace;
    }
    /// <summary>
    /// Places one unit from the current slot on the nearest sensor hit, or drops it to the ground
    /// when nothing is hit, then removes that unit. A placement too close to a wall returns before
    /// anything is removed.
    /// </summary>
    public void DropItem(float force = 2, bool showFailMessage = true) {
        itemPlacementSensor.Pulse();
        player.InteractDelay(0.25f);

        if (itemPlacementSensor.Detections.Count > 0)
        {
            RayHit hitSomething = itemPlacementSensor.GetDetectionRayHit(itemPlacementSensor.GetNearestDetection());
            Vector3 targetPos = itemPlacementSensor.GetDetectionRayHit(itemPlacementSensor.GetNearestDetection()).Point;
            bool slotCheckPassed = true;          
            if (!CheckIfCanPlace(hitSomething))
            {
                // Put item in front of the wall, so the player doesn't get stuck
                float distance = Vector3.Distance(targetPos, player.cameraTransform.position);
                targetPos = Vector3.MoveTowards(targetPos, player.cameraTransform.position, distance * 0.3f);
                slotCheckPassed = false;
                // The distance check still measures to the original hit point, not to the
                // pulled-back target.
                if (Vector3.Distance(player.cameraTransform.position, hitSomething.Point) < itemSlots[currentItemIndex].assignedItem.minDistanceFromWall)
                {
                    if (showFailMessage)
                    {
                        player.ShowMessage(LocalizationManager.GetTranslation("cannot place here"), 3, "bad", false);
                    }
                    return;
                }
            }
  
                // Damage and property are read before RemoveFromSlot below, so the spawned object
                // gets the values of the unit being dropped.
                var sp = player.Runner.Spawn(itemSlots[currentItemIndex].assignedItem.itemDropPrefab, targetPos, Quaternion.identity, null);

                SetDroppedValues(sp.GetComponent<Pickupable>(), itemSlots[currentItemIndex].ReturnCurrentDamage(), itemSlots[currentItemIndex].ReturnCurrentProperty());
                sp.GetComponent<Pickupable>().SpawnMarker();
                // As in DropHeavyItem, a passing surface gets the face-the-player rotation and the
                // item's height offset.
                if (slotCheckPassed)
                {
                    Vector3 direction = player.transform.position - sp.transform.position;
                    direction.y = 0f;
                    Quaternion rotation = Quaternion.LookRotation(direction);
                    sp.transform.rotation = rotation;
                    sp.transform.eulerAngles += itemSlots[currentItemIndex].assignedItem.placementExtraRotation;
                    sp.transform.position += new Vector3(0, itemSlots[currentItemIndex].assignedItem.placementExtraPositionY, 0);
                if (sp.GetComponent<Pickupable>())
                {
                    if (sp.GetComponent<Pickupable>().assignedItem.onPlaceSetKinematic)
                    {
                        sp.GetComponent<Pickupable>().RPC_SetToKinematic(true);
                    }
                }
            }
            else
            {
                sp.transform.eulerAngles += itemSlots[currentItemIndex].assignedItem.placementExtraRotation;
            }
                player.RPC_DropItemSound(0, 1);
        }
        else
        {
                // With no hit, the unit is dropped to the ground with the caller's force, which
                // defaults to 2.
                DropItemToGround(force, false);
        }
        
            itemSlots[currentItemIndex].RemoveFromSlot();            
            ActivateCurrentSlot();
    }

    /// <summary>
    /// Dims the hotbar to 0.3 alpha while carrying or driving and restores 1 otherwise. It writes
    /// the alpha only when the value differs.
    /// </summary>
    public void CheckCarriedSlots() {
        if (weaponManager.isCarrying || player.drivingCar)
        {
            if (itemSlotsGroup.alpha != 0.3f)
            {
                itemSlotsGroup.alpha = 0.3f;
            }
        }
        else
        {
            if (itemSlotsGroup.alpha != 1)
            {
                itemSlotsGroup.alpha = 1;
            }
        }
    }

    /// <summary>
    /// Nothing runs until the world manager reports ready to play. The alpha check runs before
    /// input handling each frame.
    /// </summary>
    void Update()
    {
        if (!player.WM.isReadyToPlay())
        {
            return;
        }
        CheckCarriedSlots();
        Inputs();
    }
}

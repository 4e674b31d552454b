/*
 * Rebuilds the on-screen interaction prompts for whatever the player's interact sensor currently
 * reports as nearest. Each call first clears the previous prompts and fill and resets
 * currentObjectBlockInteract. It then walks an else-if chain over the components of the detected
 * object. The first component found decides which prompt lines are spawned through interactUI.
 * Those lines are chosen from the held item, the rest of the inventory, learned skills, player
 * level and the object's own state. Each branch also leaves currentObjectBlockInteract true when
 * the player lacks something the action needs. The prompt list is finalised by a single
 * ForceRefresh at the end, which the early returns skip.
 */
using UnityEngine;
using Fusion;
using I2.Loc;




public partial class FPP_Player : NetworkBehaviour
{ 
    /// <summary>
    /// Takes no arguments and returns nothing; everything it reads comes from fields
    /// (interactSensor, inventory, skillManager, WM and the sprite and colour fields), and its
    /// results are the spawned prompts plus the currentObjectBlockInteract flag and currentDetected
    /// reference it leaves behind.
    /// </summary>
    public void InteractSensorDetected()
    {
        // Prompts are rebuilt from scratch on every call, so the old ones are destroyed first;
        // without this, lines from a previously detected object would stay stacked with the new
        // ones.
        interactUI.DestroyPrompts();
        interactUI.StopInteractFill();
        // Reset before any checks so a branch that never touches the flag, such as a plain note or
        // radio, reports the object as usable; only the blocking branches below set it back to
        // true.
        currentObjectBlockInteract = false;

        // When interaction is disabled the prompts stay cleared and currentDetected keeps its
        // previous value, because the sensor lookup below is never reached.
        if (!canInteract)
            return;

        // When nothing is detected the whole chain is skipped and only ForceRefresh runs, which
        // leaves an empty prompt list.
        currentDetected = interactSensor.GetNearestDetection();

        if (currentDetected != null)
        {
            // Objects with no NetworkObject at all pass this check; only networked objects that
            // are no longer valid stop here, before any prompt is spawned.
            if (currentDetected.GetComponent<NetworkObject>() && !currentDetected.GetComponent<NetworkObject>().IsValid)
                return;

            //if item
            if (currentDetected.GetComponent<Pickupable>())
            {
                // Held-item test: the item in the currently selected inventory slot is compared
                // with hackingUSB by reference, so carrying the USB in any other slot does not
                // show this prompt.
                if (currentDetected.GetComponent<Pickupable>().assignedItem.isElectronicallyLocked && inventory.itemSlots[inventory.currentItemIndex].assignedItem == hackingUSB)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("unlock electronic", true), false, lockSprite);
                }

                // Credit card prompts are added on top of the normal pick-up prompt spawned
                // further down, because these checks are independent ifs rather than an else-if
                // chain.
                if (currentDetected.GetComponent<Pickupable>().assignedItem.isCreditCard)
                {
                    // Colour rule used throughout the method: the tool name is drawn in badUIColor
                    // by default and switches to neutralUIColor when the item sits in any slot.
                    // For example, a stealer in slot 3 while slot 0 is selected gives a
                    // neutral-coloured name that still shows as only recommended.
                    Color skillColor = badUIColor;

                    if (inventory.CheckIfHasInAnySlot(creditCardStealerItem))
                    {

                        skillColor = neutralUIColor;
                    }

                    // Only the selected slot counts for actually inserting the card. Owning the
                    // stealer elsewhere changes the text colour but still shows the recommendation
                    // rather than the use prompt.
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != creditCardStealerItem)
                    {
                        // ColorUtility.ToHtmlStringRGBA returns eight hex digits without a leading
                        // '#', which is why the '#' is written into the rich-text colour tag here.
                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("recommended", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(skillColor) + ">" + LocalizationManager.GetTranslation(creditCardStealerItem.itemName, true) + "</color>", false, toolSprite);
                    }
                    else
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Use"), LocalizationManager.GetTranslation("insert card", true), false, null);
                    }
                }

                // A pickupable can also carry a reward-box or ladder component. Both add their own
                // extra prompt lines here, so such an object shows them alongside its pick-up
                // text.
                if (currentDetected.GetComponent<RandomItemReward>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("open box", true), false, null);
                }
                
                if (currentDetected.GetComponent<Ladder>())
                {
                    // This ladder prompt is bound to the "Relock" key, unlike the standalone
                    // ladder branch further down, which uses the "Interact" key for climbing.
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("climb", true), false, null);
                }


                // Money shows its amount straight from addAmount with a trailing dollar sign, for
                // example addAmount 250 gives "pick up: 250$". It skips the blockPickup and
                // carry-skill checks that the else branch applies.
                if (currentDetected.GetComponent<Pickupable>().assignedItem.isMoney)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("pick up", true) + ": " + currentDetected.GetComponent<Pickupable>().addAmount.ToString() + "$", false, null);

                }
                else
                {
                    Pickupable pickupableScript = currentDetected.GetComponent<Pickupable>();
                    
                    // A blocked pickup returns immediately. That skips the alarm line and the
                    // final ForceRefresh, and any extra prompts spawned above for this object are
                    // left as they are.
                    if (currentDetected.GetComponent<Pickupable>().blockPickup)
                    {
                        return;
                    }

                    //skill check
                    bool isSkillMissing = false;
                    string detectedSkillID = "";

                    

                    // The carry skill is only checked when the item both has to be carried and
                    // requires the skill; if either flag is false, isSkillMissing stays false and
                    // the pick-up prompt is shown.
                    if (pickupableScript.assignedItem.hasToBeCarried && pickupableScript.assignedItem.requireSkillToCarry)
                    {
                        detectedSkillID = pickupableScript.assignedItem.skillIDToCarry;
                        isSkillMissing = !skillManager.CheckIfSkillLearned(detectedSkillID);
                    }

                    if (!isSkillMissing)
                    {

                        currentObjectBlockInteract = false;

                        Item detectedItem = pickupableScript.assignedItem;

                        // If assignedItem is null the method returns here, so no pick-up line,
                        // alarm line or ForceRefresh follows.
                        if (detectedItem == null)
                        {
                            return;
                        }

                        // Status tags are appended in a fixed order: locked, then damaged, then
                        // value. An electronically locked loot item at 80 damage would read "Name
                        // [locked] [damaged] [$...]".
                        string detectedItemName = detectedItem.GetItemName();

                        if (detectedItem.isElectronicallyLocked)
                        {
                            detectedItemName += " [" + LocalizationManager.GetTranslation("locked", true) + "]";
                        }

                        // Damaged tag threshold is inclusive: currentDamage 75 shows it, 74.9 does
                        // not, and only loot items are tagged.
                        if (pickupableScript.currentDamage >= 75f && pickupableScript.assignedItem.isLoot)
                        {
                            detectedItemName += " [" + LocalizationManager.GetTranslation("damaged", true) + "]";
                        }

                        if (skillManager.viewLootValue && detectedItem.isLoot && detectedItem.value > 0)
                        {
                            // The shown price comes from WM.ReturnItemValueDamaged, given the base
                            // value, current damage and carry flag. Items with a value of 0 or
                            // less never show a price, even when the skill for viewing loot value
                            // is learned.
                            detectedItemName += " [$" + WM.ReturnItemValueDamaged(detectedItem.value, pickupableScript.currentDamage, detectedItem.hasToBeCarried).ToString() + "]";
                        }

                        Sprite vipSprite = null;

                        // Icon priority: an item that is both VIP and requested gets the combined
                        // sprite, so the two single-flag cases below only apply when exactly one
                        // flag is set; with neither, no sprite is passed.
                        if (detectedItem.isVIPItem && detectedItem.isRequested)
                        {
                            vipSprite = vipPlusRequestedSprite;
                        }
                        else if (detectedItem.isVIPItem)
                        {
                            vipSprite = vipItemSprite;
                        }
                        else if (detectedItem.isRequested)
                        {
                            vipSprite = requestedSprite;
                        }

                        bool detectedItemHasToBeCarried = detectedItem.hasToBeCarried;
                        string ammoAddText = "";

                        // Ammo suffix only for stacks above one: addAmount 30 gives " (x30)",
                        // while addAmount 1 adds nothing.
                        if (detectedItem.isAmmo && pickupableScript.addAmount > 1)
                        {
                            ammoAddText = " (x" + pickupableScript.addAmount.ToString() + ")";
                        }

                        // The third argument receives the item's hasToBeCarried flag, so carried
                        // items spawn their pick-up line with that flag set and everything else
                        // with it cleared.
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("pick up", true) + ": " + detectedItemName + ammoAddText, detectedItemHasToBeCarried, vipSprite);

                    }
                    else
                    {
                        // Missing carry skill blocks interaction and replaces the pick-up line
                        // with a key-less line naming the skill in badUIColor.
                        currentObjectBlockInteract = true;
                        string skillName = skillManager.ReturnSkillName(pickupableScript.assignedItem.skillIDToCarry);

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }
                }

                // The alarm notice depends on the skill manager's viewAlarmsOnDoors flag rather
                // than on the item type, and it is appended after whichever pick-up or skill line
                // was spawned, including the money case.
                if (skillManager.viewAlarmsOnDoors && currentDetected.GetComponent<Pickupable>().alarmOnPickup != null)
                {
                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("alarm installed", true) + " <sprite=6>", false, null);
                }

                
            }
            else if (currentDetected.GetComponent<FurnitureObject>() && !WM.blockFurnitureInteraction)
            {
                // The furniture's name is always shown first as a key-less line; the reposition
                // and device prompts below are added beneath it.
                interactUI.SpawnPrompt("", LocalizationManager.GetTranslation(currentDetected.GetComponent<FurnitureObject>().assignedFurniture.furnitureName, true), false, null);

                // Reposition is offered only to the peer holding state authority over this
                // furniture object; other players still see the name and any device prompt.
                if (currentDetected.GetComponent<FurnitureObject>().HasStateAuthority)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("reposition furniture", true), true, null);

                }

                if (currentDetected.GetComponent<Terminal>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("activate terminal", true), false, null);
                }
                else if (currentDetected.GetComponent<RepairBench>())
                {
                    // The repair cost is read from the bench at the moment the prompts are
                    // rebuilt, so a changed cost shows on the next call.
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("repair items", true) + " (₡" + currentDetected.GetComponent<RepairBench>().getRepairCost().ToString() + ")", false, null);
                }
                else if (currentDetected.GetComponent<JewelryTable>())
                {
                    // Skill-gated furniture sets the flag explicitly in both outcomes, so the
                    // result does not rely on the reset at the top of the method.
                    currentObjectBlockInteract = false;

                    bool skillLearned = skillManager.CheckIfSkillLearned("jewelerSkill");


                    if (skillLearned)
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("inspect jewelry", true), false, null);
                    }
                    else
                    {
                        currentObjectBlockInteract = true;
                        string skillName = skillManager.ReturnSkillName("jewelerSkill");
                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }
                    
                }
                else if (currentDetected.GetComponent<Radio>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("use radio", true), false, null);
                }
                else if (currentDetected.GetComponent<CandyBowl>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);

                }
                else if (currentDetected.GetComponent<LuckySpinMachine>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);

                }
                else if (currentDetected.GetComponent<SlotMachine>())
                {
                    // This price and the first-aid price below are written into the text directly,
                    // unlike the repair bench and drop-off box, which read their cost from the
                    // component.
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true) + " (₡50)", false, null);

                }
                else if (currentDetected.GetComponent<HackermansTable>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("begin hacking", true), false, null);
                }
                else if (currentDetected.GetComponent<ClothCloset>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("change your appearance", true), false, null);

                }
                else if (currentDetected.GetComponent<ReusableFirstAid>())
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("heal your wounds", true) + " (₡10)", false, null);

                }
                else if (currentDetected.GetComponent<VoucherMachine>())
                {
                    // The voucher machine shows nothing extra unless the selected slot holds an
                    // item flagged as a voucher; the null check comes first because an empty slot
                    // has no assignedItem.
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem.isVoucher)
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("insert voucher", true), false, null);
                    }
                }
                else if (currentDetected.GetComponent<WeedRack>())
                {
                    currentObjectBlockInteract = false;

                    //skill check
                    bool skillLearned = skillManager.CheckIfSkillLearned("weedKeeperSkill");


                    if (skillLearned)
                    {
                        // Rack states are checked in order: ready to harvest, then empty (no seeds
                        // planted), then growing. A rack that is ready is never treated as empty,
                        // even if seedsPlanted is false.
                        if (currentDetected.GetComponent<WeedRack>().readyToBeHarvested)
                        {
                            interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("harvest weed", true), false, null);
                        }
                        else if (!currentDetected.GetComponent<WeedRack>().seedsPlanted)
                        {
                            Color skillColor = badUIColor;

                            Item detectedItem = currentDetected.GetComponent<WeedRack>().requiredWeedSeeds;


                            if (inventory.CheckIfHasInAnySlot(detectedItem))
                            {
                                skillColor = neutralUIColor;
                            }




                            // Planting requires the exact seed item in the selected slot; holding
                            // other seeds or owning these seeds in another slot blocks interaction
                            // and shows the requirement line.
                            if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != detectedItem)
                            {
                                currentObjectBlockInteract = true;
                                interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(skillColor) + ">" + LocalizationManager.GetTranslation(detectedItem.itemName, true) + "</color>", false, null);
                            }
                            else
                            {
                                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("plant weed seeds", true), false, null);
                            }
                        }
                        else
                        {
                            // Worked example: grownOnDay 12 and WM.currentDay 9 shows 3. The value
                            // is a plain subtraction, so it reaches 0 or below once the current
                            // day passes grownOnDay while the rack is still not ready.
                            int daysUntilHarvest = currentDetected.GetComponent<WeedRack>().grownOnDay - WM.currentDay;

                            interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("days until harvest", true) + ": " + daysUntilHarvest.ToString(), false, null);


                            
                        }
                    }
                    else
                    {
                        currentObjectBlockInteract = true;
                        string skillName = skillManager.ReturnSkillName("weedKeeperSkill");
                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }
                    
                    
                }
            }
            else if (currentDetected.GetComponent<RessurectTrigger>())
            {
                // The same pattern is used for the knocked-down players, NPCs, AC units and locked
                // cars below. showInteract collects whether the action prompt was spawned, and the
                // blocking flag is set to its inverse at the end of the branch.
                bool showInteract = false;
                Color firstAidColor = badUIColor;

                // The first-aid item only turns the name neutral when it is owned. The revive
                // prompt itself needs the first-aid item in the selected slot.
                if (inventory.CheckIfHasInAnySlot(firstAidItem))
                {

                    firstAidColor = neutralUIColor;
                }

                if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != firstAidItem)
                {
                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(firstAidColor) + ">" + LocalizationManager.GetTranslation(firstAidItem.itemName, true) + "</color>", false, null);
                }
                else
                {
                    showInteract = true;
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("ressurect", true), true, null);
                    
                }

                currentObjectBlockInteract = !showInteract;

            }
            else if (currentDetected.GetComponent<NPC_Hitbox>())
            {
                bool showInteract = false;
                NPC_Hitbox npcHitbox = currentDetected.GetComponent<NPC_Hitbox>();

                // Tie-up requires the NPC to be knocked down, able to get up and not already tied.
                // The interrogate case below instead needs it tied, no longer knocked down, able
                // to get up and not yet interrogated.
                if (npcHitbox.assignedNPC.knockedDown && npcHitbox.assignedNPC.canGetUp && !npcHitbox.assignedNPC.isTiedUp)
                {
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != zipTies)
                    {


                        // The zip-tie requirement line is shown only when the NPC is in the tie-up
                        // state and zip ties are not selected. Owning zip ties elsewhere only
                        // changes the colour of their name.
                        bool hasZipTiesInSlot = inventory.CheckIfHasInAnySlot(zipTies);

                        Color toolColor = badUIColor;

                        if (hasZipTiesInSlot)
                        {
                            toolColor = neutralUIColor;
                        }

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(toolColor) + ">" + LocalizationManager.GetTranslation(zipTies.itemName, true) + "</color>", false, toolSprite);
                    }
                    else
                    {
                        showInteract = true;
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("tie up", true), true, null);

                    }
                } 
                else if (npcHitbox.assignedNPC.isTiedUp && !npcHitbox.assignedNPC.knockedDown && npcHitbox.assignedNPC.canGetUp && !npcHitbox.assignedNPC.wasInterrogated)
                {
                    if (skillManager.CheckIfSkillLearned("interrogatorSkill"))
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interrogate", true), true, null);
                        showInteract = true;
                    }
                    else
                    {
                        showInteract = false;
                        string skillName = skillManager.ReturnSkillName("interrogatorSkill");
                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }
                }
                else
                {
                    // Any other NPC state spawns no prompt at all and blocks interaction, for
                    // example an NPC that cannot get up or one that was already interrogated.
                    showInteract = false;
                }

                currentObjectBlockInteract = !showInteract;


            }
            else if (currentDetected.GetComponent<Ladder>())
            {

                // A standalone ladder with requireSkill false never consults the skill manager,
                // and detectedSkillID stays empty.
                bool isSkillMissing = false;
                string detectedSkillID = "";



                if (currentDetected.GetComponent<Ladder>().requireSkill)
                {
                    detectedSkillID = currentDetected.GetComponent<Ladder>().skillID;
                    isSkillMissing = !skillManager.CheckIfSkillLearned(detectedSkillID);
                }

                if (!isSkillMissing)
                {
                    currentObjectBlockInteract = false;


                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("climb", true), false, null);
                }
                else
                {
                    currentObjectBlockInteract = true;
                    string skillName = skillManager.ReturnSkillName(detectedSkillID);

                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                }
            }
            else if (currentDetected.GetComponent<EmergencyPowerUnit>())
            {
                // The unit's label line is always shown. An empty requiredSkill string means no
                // skill check, so the break-in prompt appears directly.
                interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("emergency power unit", true), false, null);
                bool showInteract = true;

                if (currentDetected.GetComponent<EmergencyPowerUnit>().requiredSkill != "")
                {
                    bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<EmergencyPowerUnit>().requiredSkill);
                    string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<EmergencyPowerUnit>().requiredSkill);

                    if (!skillLearned)
                    {
                        showInteract = false;


                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }

                }

                currentObjectBlockInteract = !showInteract;

                if (showInteract)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);
                }





            }
            else if (currentDetected.GetComponent<CarAlarm>())
            {
                bool showInteract = true;

                // Same skill gate as the power unit but without a label line. With the skill
                // missing, only the skill requirement line appears and the disable prompt is
                // withheld.
                if (currentDetected.GetComponent<CarAlarm>().requiredSkill != "")
                {
                    bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<CarAlarm>().requiredSkill);
                    string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<CarAlarm>().requiredSkill);

                    if (!skillLearned)
                    {
                        showInteract = false;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }

                }

                currentObjectBlockInteract = !showInteract;

                if (showInteract)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("disable car alarm", true), false, alarmSprite);
                }




            }
            else if (currentDetected.GetComponent<Padlock>())
            {
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);




            }
            else if (currentDetected.GetComponent<CarSellPoint>())
            {
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("sell car", true), true, null);



            }
            else if (currentDetected.GetComponent<MagicLever>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);


            }
            else if (currentDetected.GetComponent<CarTrigger>())
            {
                CarTrigger carTrigger = currentDetected.GetComponent<CarTrigger>();

                // Fuel and damage text default to opaque white; the separator uses alpha 100 out
                // of 255 so the " | " between the two readings appears faded.
                Color32 fuelColor = new Color32(255, 255, 255, 255);
                Color32 borderColor = new Color32(255, 255, 255, 100);


                Color32 damageColor = new Color32(255, 255, 255, 255);

                // Thresholds are inclusive: fuelLeft 25 turns red while 25.1 stays white, and
                // carDamage 75 turns red while 74.9 does not.
                if (carTrigger.carScript.fuelLeft <= 25f)
                {
                    fuelColor = badUIColor;
                }

                if (carTrigger.carScript.carDamage >= 75f)
                {
                    damageColor = badUIColor;
                }


                // Both readings are rounded with Mathf.RoundToInt before display, for example
                // fuelLeft 62.4 shows as "62%".
                interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("fuel", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(fuelColor) + ">" +
                                             Mathf.RoundToInt(carTrigger.carScript.fuelLeft).ToString() + "%</color><color=#" + ColorUtility.ToHtmlStringRGBA(borderColor) + ">  |  </color>" +
                                             LocalizationManager.GetTranslation("damage", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(damageColor) + ">" +
                                             Mathf.RoundToInt(carTrigger.carScript.carDamage).ToString() + "%</color>", false, null);

                bool showInteract = true;

                // A car that is locked or needs an ignition hack always checks requiredSkill
                // first; a missing skill hides every action prompt, including the tool
                // requirement.
                if (carTrigger.carScript.isLocked || carTrigger.carScript.requiresIgnitionHack)
                {

                    bool skillLearned = skillManager.CheckIfSkillLearned(carTrigger.carScript.requiredSkill);
                    string skillName = skillManager.ReturnSkillName(carTrigger.carScript.requiredSkill);

                    if (!skillLearned)
                    {
                        showInteract = false;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }
                    else if (carTrigger.carScript.isLocked)
                    {
                        //item check

                        if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != carTrigger.carScript.requiredItem)
                        {
                            showInteract = false;

                            bool hasItemsInSlot = inventory.CheckIfHasInAnySlot(carTrigger.carScript.requiredItem);

                            Color toolColor = badUIColor;

                            if (hasItemsInSlot)
                            {
                                toolColor = neutralUIColor;
                            }

                            interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(toolColor) + ">" + LocalizationManager.GetTranslation(carTrigger.carScript.requiredItem.itemName, true) + "</color>", false, toolSprite);

                        }
                        else
                        {
                            interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, null);

                        }
                    }
                    else if (carTrigger.carScript.requiresIgnitionHack)
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("hotwire car", true), false, null);
                    }
                }
                else
                {

                    // Refuel takes precedence over repair, so at most one of the two "Relock"-key
                    // prompts appears. The drive prompt below is added in every case where the car
                    // is neither locked nor needs the hack.
                    if (canRefuelCar(currentDetected.GetComponent<CarTrigger>()))
                    {
                        interactUI.SpawnPrompt(this.interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("refuel car", true), false, null);


                    }
                    else if (canRepairCar(currentDetected.GetComponent<CarTrigger>()))
                    {
                        interactUI.SpawnPrompt(this.interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("repair car", true), false, null);


                    }

                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("drive car", true), true, null);



                }

                // The car branch sets the flag once at its end, so the tool check, skill check and
                // unlocked-car paths all feed through showInteract.
                currentObjectBlockInteract = !showInteract;
            }
            
            else if (currentDetected.GetComponent<DropOffBox>() && currentDetected.GetComponent<DropOffBox>().isLocked)
            {
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("unlock drop off box", true) + " (₡" + currentDetected.GetComponent<DropOffBox>().purchaseCost.ToString() + ")", true, lockSprite);

            }
            else if (currentDetected.GetComponent<LightSwitch>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);

            }
            else if (currentDetected.GetComponent<TimedJobsActivator>())
            {

                bool isLevelSufficient = true;

                // Level comparison is strict: currentLevel 4 with minLevelRequired 5 is
                // insufficient, while currentLevel 5 passes.
                if (skillManager.currentLevel < currentDetected.GetComponent<TimedJobsActivator>().minLevelRequired)
                {
                    isLevelSufficient = false;
                }

                if (isLevelSufficient)
                {

                    TimedJobsManager manager = TimedJobsManager.Instance;

                    // Accepting a job needs at least one job left and no timed job running;
                    // otherwise interaction is blocked, but the remaining-jobs line is still
                    // shown.
                    if (manager.jobsLeft > 0 && !manager.timedJobActive)
                    {
                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("accept timed job", true), true, null);
                        currentObjectBlockInteract = false;
                    }
                    else
                    {
                        currentObjectBlockInteract = true;
                    }

                    Color32 remainingTextCol = new Color32(255, 255, 255, 255);

                    // Zero or negative remaining jobs turns the count red; any positive count
                    // stays white.
                    if (manager.jobsLeft <= 0)
                    {
                        remainingTextCol = badUIColor;
                    }

                    interactUI.SpawnPrompt("", "<color=#" + ColorUtility.ToHtmlStringRGBA(remainingTextCol) + ">" + LocalizationManager.GetTranslation("Available jobs", true) + ": " + manager.jobsLeft.ToString() + "</color>", false, null);
                }
                else
                {
                    currentObjectBlockInteract = true;

                    interactUI.SpawnPrompt("", "<color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation("required level", true) + ": " + currentDetected.GetComponent<TimedJobsActivator>().minLevelRequired.ToString() + "</color>", false, null);
                }



            }
            else if (currentDetected.GetComponent<LootLever>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("send over loot", true), false, null);

            }
            else if (currentDetected.GetComponent<TrapWire>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("disarm trap", true), true, null);

            }
            else if (currentDetected.GetComponent<GarageSwitch>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);

            }
            else if (currentDetected.GetComponent<FinalizeButton>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("finalize delivery", true), true, null);

            }
            else if (currentDetected.GetComponent<ACUnit>())
            {
                bool showInteract = true;

                // The sleep gas must be in the selected slot; the flag and requirement line follow
                // the same held-item pattern as the zip ties.
                if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != currentDetected.GetComponent<ACUnit>().sleepGasItem)
                {
                    showInteract = false;

                    bool hasItemsInSlot = inventory.CheckIfHasInAnySlot(currentDetected.GetComponent<ACUnit>().sleepGasItem);

                    Color toolColor = badUIColor;

                    if (hasItemsInSlot)
                    {
                        toolColor = neutralUIColor;
                    }

                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(toolColor) + ">" + LocalizationManager.GetTranslation(currentDetected.GetComponent<ACUnit>().sleepGasItem.itemName, true) + "</color>", false, toolSprite);

                }
                else
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("add sleep gas", true), true, null);
                }

                currentObjectBlockInteract = !showInteract;
            }
            else if (currentDetected.GetComponent<Keypad>())
            {
                // The keypad's name line is always shown, translated from keypadName.
                interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("security keypad", true) +": " + LocalizationManager.GetTranslation(currentDetected.GetComponent<Keypad>().keypadName, true), false, null);

                bool showIcon = true;


                // Break-in is hidden when the fuse minigame is blocked or the keypad is already
                // unlocked. A missing skill hides it too and also adds the requirement line.
                if (currentDetected.GetComponent<Keypad>().blockFuseMinigame || currentDetected.GetComponent<Keypad>().isUnlocked)
                {
                    showIcon = false;
                }

                if (currentDetected.GetComponent<Keypad>().requiredSkill != "")
                {
                    bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<Keypad>().requiredSkill);
                    string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<Keypad>().requiredSkill);

                    if (!skillLearned)
                    {
                        showIcon = false;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }

                }

                currentObjectBlockInteract = !showIcon;

                if (showIcon)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);
                }

                // Code entry is offered only on keypads that are still locked, and it does not
                // depend on the skill check above, so a player without the skill still gets the
                // code prompt.
                if (!currentDetected.GetComponent<Keypad>().isUnlocked)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("enter code", true), false, null);
                }
                
               

            }
            else if (currentDetected.GetComponent<ElectronicSafe>())
            {
                bool showIcon = true;

                if (currentDetected.GetComponent<ElectronicSafe>().blockFuseMinigame)
                {
                    showIcon = false;
                }

                if (currentDetected.GetComponent<ElectronicSafe>().requiredSkill != "")
                {
                    bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<ElectronicSafe>().requiredSkill);
                    string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<ElectronicSafe>().requiredSkill);

                    if (!skillLearned)
                    {
                        showIcon = false;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }

                }

                currentObjectBlockInteract = !showIcon;

                if (showIcon)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);
                }

                // Unlike the keypad, the safe's code prompt is spawned unconditionally, regardless
                // of skill or minigame state.
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("enter code", true), false, null);

              
            }
            else if (currentDetected.GetComponent<Safe>())
            {
                // Break-in on a safe is always offered; the stethoscope line is only a
                // recommendation and does not touch the blocking flag.
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);

                // The recommendation is always drawn in neutral colour; unlike other tool lines,
                // it does not check whether the stethoscope is owned in another slot.
                Color32 recommendedColor = neutralUIColor;

                if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != currentDetected.GetComponent<Safe>().stethoscopeItem)
                {
                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("recommended", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(recommendedColor) + ">" + LocalizationManager.GetTranslation(currentDetected.GetComponent<Safe>().stethoscopeItem.itemName, true) + "</color>", false, toolSprite);

                }
            
            }
            else if (currentDetected.GetComponent<Doorbell>())
            {
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);
            }
            else if (currentDetected.GetComponent<WindowShutterTrigger>() && currentDetected.GetComponent<WindowShutterTrigger>().assignedShutter.isActive)
            {
                bool showIcon = true;

                if (currentDetected.GetComponent<WindowShutterTrigger>().requiredSkill != "")
                {
                    bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<WindowShutterTrigger>().requiredSkill);
                    string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<WindowShutterTrigger>().requiredSkill);

                    if (!skillLearned)
                    {
                        showIcon = false;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                    }

                }

                if (showIcon)
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("disable window shutter", true), false, null);
                }

                currentObjectBlockInteract = !showIcon;

            }
            else if (currentDetected.GetComponent<CustomWindow>())
            {

                // Ownership only decides the colour of the glass cutter's name; only the selected
                // slot decides whether break-in is offered.
                bool hasItemsInSlot = inventory.CheckIfHasInAnySlot(currentDetected.GetComponent<CustomWindow>().glassCutterItem);

                Color toolColor = badUIColor;

                if (hasItemsInSlot)
                {
                    toolColor = neutralUIColor;
                }

                if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != currentDetected.GetComponent<CustomWindow>().glassCutterItem)
                {
                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(toolColor) + ">" + LocalizationManager.GetTranslation(currentDetected.GetComponent<CustomWindow>().glassCutterItem.itemName, true) + "</color>", false, toolSprite);
                    currentObjectBlockInteract = true;
                }
                else
                {
                    interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);
                    currentObjectBlockInteract = false;
                }

                if (skillManager.viewAlarmsOnDoors && currentDetected.GetComponent<CustomWindow>().alarmActive)
                {
                    interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("alarm installed", true) + " <sprite=6>", false, null);
                }

            }
            else if (currentDetected.GetComponent<Openable>())
            {
                // Host-only doors block interaction for peers without state authority and return
                // before any prompt is spawned.
                if (currentDetected.GetComponent<Openable>().onlyHostCanOpen && !currentDetected.GetComponent<Openable>().HasStateAuthority)
                {
                    this.currentObjectBlockInteract = true;
                    return;
                }

                // The door is treated as usable if any one holds: it is unlocked, it is already
                // open, or it opens on ceiling detection and ceilingDetected is set.
                if (!currentDetected.GetComponent<Openable>().isLocked || currentDetected.GetComponent<Openable>().isOpen || (currentDetected.GetComponent<Openable>().unlockIfCeilingDetected && this.ceilingDetected))
                {
                    this.currentObjectBlockInteract = false;

                    interactUI.SpawnPrompt(this.interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), true, null);
                    // Relock is offered only on a closed door that a player unlocked and that
                    // allows relocking.
                    if (!currentDetected.GetComponent<Openable>().isOpen && currentDetected.GetComponent<Openable>().unlockedByPlayer && currentDetected.GetComponent<Openable>().canRelock)
                    {
                        interactUI.SpawnPrompt(this.interactUI.GetAndReturnKey("Relock"), LocalizationManager.GetTranslation("relock lock", true), false, null);

                    }
                }
                else
                {
                    bool showInteract = true;

                    //check if master key and is door
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem == masterKey && currentDetected.GetComponent<Openable>().windowEnterables == null)
                    {

                        interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("use master key", true), false, masterKeySprite);

                        return;

                    }

                    //lockpicking skill check

                    if (currentDetected.GetComponent<Openable>().requiredLockpickItem == null)
                    {

                        currentObjectBlockInteract = true;

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("locked", true), false, lockSprite);

                        return;

                    }


                    // Tutorial locks skip both the held-tool and the skill checks, so they always
                    // end with the practice prompt.
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != currentDetected.GetComponent<Openable>().requiredLockpickItem && !currentDetected.GetComponent<Openable>().isTutorialLock)
                    {
                        showInteract = false;

                        bool hasItemsInSlot = inventory.CheckIfHasInAnySlot(currentDetected.GetComponent<Openable>().requiredLockpickItem);

                        Color toolColor = badUIColor;

                        if (hasItemsInSlot)
                        {
                            toolColor = neutralUIColor;
                        }

                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required in hand", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(toolColor) + ">" + LocalizationManager.GetTranslation(currentDetected.GetComponent<Openable>().requiredLockpickItem.itemName, true) + "</color>", false, toolSprite);

                    }

                    // The tool and skill checks are independent. A player missing both sees two
                    // requirement lines, and either one alone is enough to hide the break-in
                    // prompt.
                    if (currentDetected.GetComponent<Openable>().lockpickSkillID != "" && !currentDetected.GetComponent<Openable>().isTutorialLock)
                    {
                        bool skillLearned = skillManager.CheckIfSkillLearned(currentDetected.GetComponent<Openable>().lockpickSkillID);
                        string skillName = skillManager.ReturnSkillName(currentDetected.GetComponent<Openable>().lockpickSkillID);

                        if (!skillLearned)
                        {
                            showInteract = false;

                            interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("required skill", true) + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(skillName, true) + "</color>", false, skillSprite);
                        }

                    }

                    currentObjectBlockInteract = !showInteract;

                    if (showInteract)
                    {
                        if (currentDetected.GetComponent<Openable>().isTutorialLock)
                        {
                            interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("practice lockpicking", true), false, lockSprite);
                        }
                        else
                        {
                            interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("break in", true), false, lockSprite);
                        }

                    }

                    // This alarm notice is only reached for locked doors that did not return
                    // early; unlocked or open doors never show it.
                    if (skillManager.viewAlarmsOnDoors && currentDetected.GetComponent<Openable>().alarmActive)
                    {
                        interactUI.SpawnPrompt("", LocalizationManager.GetTranslation("alarm installed", true) + " <sprite=6>", false, null);
                    }







                }
            }
            else if (currentDetected.GetComponent<Computer>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("use computer", true), false, null);


            }
            else if (currentDetected.GetComponent<InteractTrigger>())
            {
                InteractTrigger triggerScript = currentDetected.GetComponent<InteractTrigger>();

                // Generic triggers supply their own translation key and hold flag, so the prompt
                // text and the third argument come from the component's fields.
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation(triggerScript.promptDisplay, true), triggerScript.requireHold, null);


            }
            else if (currentDetected.GetComponent<PinboardActivator>())
            {
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("interact", true), false, null);

            }
            else if (currentDetected.GetComponent<Note>())
            {

                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation("read note", true), false, null);



            }
            else if (currentDetected.GetComponent<AnimatedEntry>())
            {



                // The prompt text is translated from the entry's promptName, and the third
                // argument is always true for this component.
                interactUI.SpawnPrompt(interactUI.GetAndReturnKey("Interact"), LocalizationManager.GetTranslation(currentDetected.GetComponent<AnimatedEntry>().promptName, true), true, null);


            }
        }

        // Reached only when no branch returned early; any return above leaves the prompts spawned
        // so far without this final refresh.
        interactUI.ForceRefresh();
    }
    

}

/*
 * Runs the local player's per-frame interaction with whatever the interact sensor has in focus,
 * and eases the camera field of view toward a state-dependent target. Interaction first ticks down
 * the short cooldown that InteractDelay starts, then runs the spot and exclamation sensors. It
 * bails out early, with the sensor reach set to zero, when interaction is not allowed or the
 * player is in the air. Otherwise it finds which component the focused object carries, in a fixed
 * else-if order where the first match wins, and maps taps, holds and releases of the Interact, Use
 * and Relock buttons to RPCs, minigames, item damage and shared-money changes. Hold actions share
 * one fill crosshair in interactUI; interactKeyUnpressed stops a single long press from firing a
 * hold action twice. CheckFoV picks a multiplier from the movement state and lerps both cameras
 * toward it.
 */
using I2.Loc;
using Fusion;
using UnityEngine;

public partial class FPP_Player : NetworkBehaviour
{
    public void Interaction()
    {
        // The cooldown counts down by Time.deltaTime. Within this method only the Openable
        // tap-release check reads canInteract, so the cooldown does not gate the other branches
        // here. The reset to 0.25 is overwritten by the next InteractDelay call anyway.
        if (interactDelay)
        {
            interactDelayTimer -= Time.deltaTime;

            if (interactDelayTimer <= 0)
            {
                interactDelayTimer = 0.25f;
                interactDelay = false;
                canInteract = true;
            }
        }

        // Both sensors run before the early-out below, so they keep updating even while
        // interaction is blocked or the player is airborne.
        SpotSensor();
        ExclamationSensor();

        // Setting the sensor length to 0 stops it from picking anything up, and any visible
        // prompts are removed. Returning here also skips the interactKeyUnpressed release check at
        // the end of the method.
        if (!CheckIfCanInteract() || inAir)
        {
            interactSensor.Length = 0;
            if (interactUI.spawnedPrompts.Count > 0) interactUI.DestroyPrompts();
            return;
        }

        // This restores the 2-unit reach whenever interaction is allowed again.
        interactSensor.Length = 2f;
        // When the nearest detection changes to a different non-null object, this frame only calls
        // InteractSensorDetected and handles no button input. If the nearest detection is null,
        // the branches below still act on the previous currentDetected.
        if (interactSensor.GetNearestDetection() != null && interactSensor.GetNearestDetection() != currentDetected)
        {
            InteractSensorDetected();
            return;
        }

        if (currentDetected != null)
        {
            // The highlight is requested every frame the object stays in focus, for every
            // component type handled below.
            if (currentDetected.GetComponent<Highlight>()) currentDetected.GetComponent<Highlight>().HighlightMe();

            // Pickupable is tested first, so an object that also carries a Ladder,
            // RandomItemReward or any later component is handled in this branch and never reaches
            // the matching branch further down.
            if (currentDetected.GetComponent<Pickupable>())
            {
                // When another player has the pickup blocked, the whole method returns: no pickup,
                // hack or ladder action runs. Pressing Use only explains why.
                if (currentDetected.GetComponent<Pickupable>().blockPickup)
                {
                    if (rewiredPlayer.GetButtonDown("Use"))
                    {
                        ShowMessage(LocalizationManager.GetTranslation("two players looking at object"), 3f, "bad", true);
                    }
                    return;
                }

                Pickupable pickup = currentDetected.GetComponent<Pickupable>();

                // A carriable ladder is climbed with Relock. If CheckIfCanClimb fails, the message
                // is already translated, which is why useTranslation is false. The electronic-hack
                // check below runs only when this ladder path is not taken.
                if (rewiredPlayer.GetButtonDown("Relock") && currentDetected.GetComponent<Ladder>())
                {
                    Ladder ladder = currentDetected.GetComponent<Ladder>();

                    if (ladder.CheckIfCanClimb())
                    {
                        StartClimbing(ladder);
                        return;
                    }
                    else ShowMessage(LocalizationManager.GetTranslation("place ladder correctly"), 3.5f, useTranslation: false);
                }
                else
                {
                    // The USB hack needs both an electronically locked item and the hacking USB
                    // selected in the current slot. Each successful Relock press damages the USB
                    // by the item's own damageToUSBTool value.
                    if (pickup.assignedItem.isElectronicallyLocked && inventory.itemSlots[inventory.currentItemIndex].assignedItem == hackingUSB)
                    {
                        if (rewiredPlayer.GetButtonDown("Relock"))
                        {
                            InteractDelay(0.25f);
                            inventory.AddDamageToCurrentItem(pickup.assignedItem.damageToUSBTool);
                            pickup.RPC_WasUnlockedElectronic();
                            ShowMessage(LocalizationManager.GetTranslation("electronic successfully hacked"), 3.5f, "good", false);
                        }
                    }
                }

                // The card skimmer only takes a card when it is the selected item and holds no
                // card yet, so a second card is ignored until the first is removed.
                if (rewiredPlayer.GetButtonDown("Use") && pickup.assignedItem.isCreditCard && inventory.itemSlots[inventory.currentItemIndex].assignedItem == creditCardStealerItem && !creditCardStealer.cardInserted)
                {
                    creditCardStealer.PickedUpCard(pickup);
                    InteractDelay(0.25f);
                }

                // A tap of Interact handles instant pickups. A RandomItemReward is opened instead
                // of being picked up. TryUnlockElectronic runs before the pickup on every tap,
                // even for items that must be carried.
                if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    if (currentDetected.GetComponent<RandomItemReward>())
                    {
                        currentDetected.GetComponent<RandomItemReward>().RPC_TriggerOpen();
                        InteractDelay(0.25f);
                        return;
                    }
                    else
                    {
                        if (pickup.blockPickup) return;
                        TryUnlockElectronic(pickup);
                        if (!pickup.assignedItem.hasToBeCarried)
                        {
                            // Near other players, the request goes through the pickup's own RPC
                            // with this player's NetworkObject Id, so the item side can arbitrate.
                            // Otherwise the player picks it up directly by the item's Id.
                            if (CheckIfItemNearbyOtherPlayers(pickup)) pickup.RPC_RequestPickup(GetComponent<NetworkObject>().Id);
                            else RPC_PickUp(pickup.GetComponent<NetworkObject>().Id);
                            return;
                        }
                    }
                }

                // Items flagged hasToBeCarried need a held press with a 1.5 fill.
                // interactKeyUnpressed requires the key to have been released since the last hold
                // action. Any frame without this full condition resets the fill through the else
                // below.
                if (rewiredPlayer.GetButton("Interact") && !currentObjectBlockInteract && pickup.assignedItem.hasToBeCarried && interactKeyUnpressed)
                {
                    interactUI.FillInteract(1.5f);

                    if (interactUI.interactCrosshairFilled)
                    {
                        if (CheckIfItemNearbyOtherPlayers(pickup)) pickup.RPC_RequestPickup(GetComponent<NetworkObject>().Id);
                        else RPC_PickUp(pickup.GetComponent<NetworkObject>().Id);
                        // Clearing interactKeyUnpressed means that keeping the button down after
                        // the pickup cannot start a new hold until the release check at the bottom
                        // of the method sets it back.
                        interactKeyUnpressed = false;
                        InteractDelay(0.25f);
                        return;
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<RessurectTrigger>())
            {
                // Resurrecting needs a held press with a 0.75 fill. It uses up the item in hand,
                // and there is no return, so the rest of the frame still runs.
                if (rewiredPlayer.GetButton("Interact") && !currentObjectBlockInteract)
                {
                    interactUI.FillInteract(0.75f);
                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.5f);
                        currentDetected.GetComponent<RessurectTrigger>().RPC_TriggerRessurect();
                        inventory.DestroyItemInHand();
                        RPC_HealSound();
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<Ladder>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    if (currentObjectBlockInteract) return;
                    StartClimbing(currentDetected.GetComponent<Ladder>());
                }
            }
            else if (currentDetected.GetComponent<NPC_Hitbox>())
            {
                // The same held fill, with a value of 1, serves two purposes. An NPC that is not
                // tied up gets tied and the current item takes 50 damage. An NPC that is already
                // tied opens the ClickMinigame instead.
                if (rewiredPlayer.GetButton("Interact") && !currentObjectBlockInteract)
                {
                    interactUI.FillInteract(1f);

                    if (interactUI.interactCrosshairFilled)
                    {
                        if (!currentDetected.GetComponent<NPC_Hitbox>().assignedNPC.isTiedUp)
                        {
                            currentDetected.GetComponent<NPC_Hitbox>().assignedNPC.RPC_TieUp();
                            InteractDelay(0.5f);
                            inventory.AddDamageToCurrentItem(50);
                        }
                        else
                        {
                            minigameManager.ActivateSpecificMinigame("ClickMinigame", currentDetected);
                        }
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<AnimatedEntry>())
            {
                if (rewiredPlayer.GetButton("Interact") && !currentObjectBlockInteract)
                {
                    interactUI.FillInteract(1.75f);

                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.25f);
                        this.AnimatedEntry(currentDetected.GetComponent<AnimatedEntry>());
                    }
                }
                else interactUI.StopInteractFill();
            }

            else if (currentDetected.GetComponent<Computer>())
            {
                // If the quota has failed, the computer silently refuses. A computer in use by
                // someone else shows a message instead of activating.
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    if (WM.quotaFailed) return;
                    if (currentDetected.GetComponent<Computer>().beingUsed)
                    {
                        ShowMessage(LocalizationManager.GetTranslation("object in use"), 3f, "bad", true);
                        return;
                    }

                    currentDetected.GetComponent<Computer>().ActivateComputer();
                }
            }
            else if (currentDetected.GetComponent<PinboardActivator>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    // Availability is checked before occupancy, so a blocked pinboard reports "not
                    // available" even when another player is also using it.
                    if (currentDetected.GetComponent<PinboardActivator>().pinboard.blockUsage || WM.quotaFailed)
                    {
                        ShowMessage(LocalizationManager.GetTranslation("pinboard not available"), 4f, "bad", true);
                        return;
                    }
                    if (currentDetected.GetComponent<PinboardActivator>().pinboard.usedByAnotherPlayer)
                    {
                        ShowMessage(LocalizationManager.GetTranslation("object in use"), 3f, "bad", true);
                        return;
                    }

                    currentDetected.GetComponent<PinboardActivator>().ActivatePinboard();
                }
            }
            else if (currentDetected.GetComponent<Note>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    minigameManager.ActivateMinigame(null, currentDetected);
                }
            }
            else if (currentDetected.GetComponent<Padlock>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    minigameManager.ActivateMinigame(null, currentDetected);
                }
            }
            else if (currentDetected.GetComponent<CarAlarm>())
            {
                if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    minigameManager.ActivateSpecificMinigame("ClickMinigame", currentDetected);
                }
            }
            else if (currentDetected.GetComponent<DropOffBox>() && currentDetected.GetComponent<DropOffBox>().isLocked)
            {
                // Only a locked drop-off box reaches this branch; an unlocked one falls through to
                // the later checks. The fill uses FillInteract's default value. Example: with 300
                // shared money and a cost of 250, the box unlocks and RPC_AddMoney(-250) leaves
                // 50. With 200 money, only the warning is shown. Both outcomes end the frame after
                // InteractDelay.
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract();
                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.25f);

                        if (WM.sharedMoney >= currentDetected.GetComponent<DropOffBox>().purchaseCost)
                        {
                            currentDetected.GetComponent<DropOffBox>().RPC_SetUnlocked();
                            WM.RPC_AddMoney(-currentDetected.GetComponent<DropOffBox>().purchaseCost);
                            sfxSource.PlayOneShot(currentDetected.GetComponent<DropOffBox>().cashClip, 0.75f);
                        }
                        else ShowMessage(LocalizationManager.GetTranslation("not enough credits"), 4f, "bad", false);
                        return;
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<LightSwitch>())
            {
                // The new state is the opposite of the first assigned lamp's current state, so
                // assignedLamps must contain at least one entry. If lamp 0 is lit, RPC_Use(false)
                // is sent.
                LightSwitch lightSwitch = currentDetected.GetComponent<LightSwitch>();

                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    lightSwitch.RPC_Use(!lightSwitch.assignedLamps[0].lightObj.activeInHierarchy);
                }
            }
            else if (currentDetected.GetComponent<TimedJobsActivator>())
            {
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract(1.5f);

                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.25f);
                        // The cooldown starts as soon as the fill completes, even when the object
                        // is blocked and no job starts, so a blocked activator just resets the
                        // fill.
                        if (!currentObjectBlockInteract)
                        {
                            currentDetected.GetComponent<TimedJobsActivator>().ActivateTimedJob();
                            return;
                        }
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<CarSellPoint>())
            {
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract();
                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.5f);
                        currentDetected.GetComponent<CarSellPoint>().carSellTrigger.RPC_SellCar();
                        return;
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<TrapWire>())
            {
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract();
                    if (interactUI.interactCrosshairFilled)
                    {
                        InteractDelay(0.25f);
                        currentDetected.GetComponent<TrapWire>().RPC_Disarm();
                        return;
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<LootLever>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    currentDetected.GetComponent<LootLever>().RPC_SendOver();
                    InteractDelay(0.25f);
                    RPC_OpenAnim();
                }
            }
            else if (currentDetected.GetComponent<GarageSwitch>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    currentDetected.GetComponent<GarageSwitch>().Use();
                    InteractDelay(0.25f);
                    RPC_OpenAnim();
                }
            }
            else if (currentDetected.GetComponent<FurnitureObject>() && !WM.blockFurnitureInteraction)
            {
                // Furniture can only be carried while WM.blockFurnitureInteraction is false;
                // otherwise the object falls through to later branches. A full 1.25 hold picks it
                // up only if this client has state authority over the furniture object.
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract(1.25f);
                    if (interactUI.interactCrosshairFilled)
                    {
                        if (currentDetected.GetComponent<FurnitureObject>().HasStateAuthority) CarryFurniture(currentDetected.GetComponent<FurnitureObject>());
                        InteractDelay(0.25f);
                        return;
                    }
                }
                else interactUI.StopInteractFill();

                // Releasing Interact drives the station components below. These are separate if
                // statements, not else-ifs, so an object carrying several of them triggers each
                // that matches, in this order, unless one returns early.
                if (rewiredPlayer.GetButtonUp("Interact"))
                {
                    if (currentDetected.GetComponent<Terminal>())
                    {
                        minigameManager.ActivateMinigame(null, currentDetected);
                    }
                    if (currentDetected.GetComponent<RepairBench>())
                    {
                        // The repair bench checks that there is something to repair before it
                        // compares getRepairCost() with shared money. Only when both pass does the
                        // ClickMinigame open.
                        if (!currentDetected.GetComponent<RepairBench>().canRepairItems()) ShowMessage(LocalizationManager.GetTranslation("no damaged items detected"), 3f, useTranslation: false);
                        else if (currentDetected.GetComponent<RepairBench>().getRepairCost() > WM.sharedMoney) ShowMessage(LocalizationManager.GetTranslation("not enough credits"), 3f, "bad", false);
                        else minigameManager.ActivateSpecificMinigame("ClickMinigame", currentDetected);
                    }
                    // A voucher is inserted only if the selected slot holds an item flagged
                    // isVoucher and the machine is not blocked. The slot is then emptied and
                    // ActivateCurrentSlot is called so the hand reflects the now-empty slot.
                    if (currentDetected.GetComponent<VoucherMachine>() && !currentDetected.GetComponent<VoucherMachine>().blocked && inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem.isVoucher)
                    {
                        currentDetected.GetComponent<VoucherMachine>().RPC_InsertVoucher(inventory.itemSlots[inventory.currentItemIndex].assignedItem.voucherID);
                        inventory.itemSlots[inventory.currentItemIndex].RemoveFromSlot();
                        inventory.ActivateCurrentSlot();
                        InteractDelay(0.25f);
                        return;
                    }
                    if (currentDetected.GetComponent<JewelryTable>())
                    {
                        if (currentObjectBlockInteract) return;

                        // The jewelry check reads the first custom property of the selected slot.
                        // A value containing "verified" blocks a second verification. The
                        // JewelryMinigame is started with no target object.
                        if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem.isJewelry)
                        {
                            if (inventory.itemSlots[inventory.currentItemIndex].customPropertyPerItem[0].Contains("verified"))
                                ShowMessage(LocalizationManager.GetTranslation("jewelry already verified"), 3.5f, useTranslation: false);
                            else minigameManager.ActivateSpecificMinigame("JewelryMinigame", null);
                        }
                        else ShowMessage(LocalizationManager.GetTranslation("jewelry in hand required"), 3.5f, "bad", false);
                    }
                    if (currentDetected.GetComponent<Radio>())
                    {
                        currentDetected.GetComponent<Radio>().RPC_UseRadio();
                    }
                    if (currentDetected.GetComponent<CandyBowl>())
                    {
                        currentDetected.GetComponent<CandyBowl>().UseBowl();
                    }
                    if (currentDetected.GetComponent<LuckySpinMachine>())
                    {
                        // A lucky spin costs nothing here; it only needs remainingUses above zero.
                        if (currentDetected.GetComponent<LuckySpinMachine>().remainingUses > 0)
                        {
                            currentDetected.GetComponent<LuckySpinMachine>().RPC_ActivateSpin();
                            RPC_OpenAnim();
                        }
                        else ShowMessage(LocalizationManager.GetTranslation("machine unavailable today"), 3.5f, "bad", false);
                    }
                    // While a slot machine is still checking a win, presses are ignored. This
                    // method requires at least 50 shared money to spin but does not deduct it
                    // itself.
                    if (currentDetected.GetComponent<SlotMachine>() && !currentDetected.GetComponent<SlotMachine>().checkWin)
                    {
                        if (currentDetected.GetComponent<SlotMachine>().remainingUses <= 0) ShowMessage(LocalizationManager.GetTranslation("machine unavailable today"), 3.5f, "bad", false);
                        else if (WM.sharedMoney < 50) ShowMessage(LocalizationManager.GetTranslation("not enough credits"), 3f, "bad", false);
                        else
                        {
                            currentDetected.GetComponent<SlotMachine>().RPC_Spin();
                            RPC_OpenAnim();
                        }
                    }

                    // The reusable first aid heals fully for a flat 10 credits. Example: damage 40
                    // and money 25 become damage 0 and money 15. If damage is below 1 or money is
                    // below 10, nothing happens and no message is shown.
                    if (currentDetected.GetComponent<ReusableFirstAid>() && damage >= 1 && WM.sharedMoney >= 10)
                    {
                        WM.RPC_AddMoney(-10);
                        RPC_HealSound();
                        damage = 0;
                    }
                    // The weed rack requires the weedKeeperSkill. Harvesting takes priority over
                    // planting. Seeds are planted only on an empty rack and only when the selected
                    // item is that rack's requiredWeedSeeds; the item in hand is then consumed.
                    if (currentDetected.GetComponent<WeedRack>() && !currentObjectBlockInteract && skillManager.CheckIfSkillLearned("weedKeeperSkill"))
                    {
                        if (currentDetected.GetComponent<WeedRack>().readyToBeHarvested)
                        {
                            minigameManager.ActivateSpecificMinigame("WeedMinigame", currentDetected);
                            return;
                        }
                        else if (!currentDetected.GetComponent<WeedRack>().seedsPlanted && inventory.itemSlots[inventory.currentItemIndex].assignedItem == currentDetected.GetComponent<WeedRack>().requiredWeedSeeds)
                        {
                            currentDetected.GetComponent<WeedRack>().RPC_PlantSeeds();
                            inventory.DestroyItemInHand();
                            InteractDelay(0.25f);
                            return;
                        }
                    }
                    if (currentDetected.GetComponent<ClothCloset>())
                    {
                        minigameManager.ActivateSpecificMinigame("CustomizeAppearance", null);
                    }
                    if (currentDetected.GetComponent<HackermansTable>())
                    {
                        // The table must first have detected a locked electronic. Without
                        // hackerSkill, the message names the missing skill in rich text.
                        if (currentDetected.GetComponent<HackermansTable>().detectedLockedElectronic)
                        {
                            if (skillManager.CheckIfSkillLearned("hackerSkill")) minigameManager.ActivateSpecificMinigame("SymbolMinigame", currentDetected);
                            else
                            {
                                string requiredSkill = skillManager.ReturnSkillName("hackerSkill");

                                // ToHtmlStringRGBA produces eight hex digits (RRGGBBAA) without a
                                // leading '#', which is why the '#' is added inside the color tag.
                                ShowMessage(LocalizationManager.GetTranslation("required skill") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(badUIColor) + ">" + LocalizationManager.GetTranslation(requiredSkill) + "</color>", 3f, useTranslation: false);
                            }
                        }
                        else ShowMessage(LocalizationManager.GetTranslation("no items detected"), 3f, useTranslation: false);
                    }
                }
            }
            else if (currentDetected.GetComponent<FinalizeButton>())
            {
                if (rewiredPlayer.GetButton("Interact"))
                {
                    interactUI.FillInteract();
                    if (interactUI.interactCrosshairFilled)
                    {
                        // Only the client with state authority over WM can finalize. Everyone else
                        // gets a message, but still gets the cooldown and open animation below.
                        if (WM.HasStateAuthority)
                        {
                            // The tutorial block is checked first. A finalize with days remaining
                            // and the quota unmet is refused once with a warning. Example:
                            // required 1000, current 600, 2 days left: the first completed hold
                            // warns and sets sentWarning, and the next completed hold activates.
                            if (WM.tutorialJobs != null && WM.tutorialJobs.tutorialActive && WM.tutorialJobs.tutorialJobs[WM.tutorialJobs.currentActiveJob].blockFinalize) ShowMessage(LocalizationManager.GetTranslation("cant finalize now"), 3.5f, useTranslation: false);
                            else if (WM.quotaManager.daysRemaining > 0 && WM.quotaManager.currentQuota < WM.quotaManager.requiredQuota && !currentDetected.GetComponent<FinalizeButton>().sentWarning)
                            {
                                currentDetected.GetComponent<FinalizeButton>().sentWarning = true;
                                ShowMessage(LocalizationManager.GetTranslation("quota finalize warning"), 6f);
                            }
                            else currentDetected.GetComponent<FinalizeButton>().Activate();
                        }
                        else ShowMessage(LocalizationManager.GetTranslation("only host can finalize"), 3.5f, useTranslation: false);
                        
                        // These run after every completed hold on the button, whatever the outcome
                        // above.
                        InteractDelay(0.5f);
                        RPC_OpenAnim();
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<Safe>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    // The safe minigame receives whatever item is in the selected slot, which may
                    // be null.
                    minigameManager.ActivateMinigame(inventory.itemSlots[inventory.currentItemIndex].assignedItem, currentDetected);
                }
            }
            else if (currentDetected.GetComponent<MagicLever>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    currentDetected.GetComponent<MagicLever>().RPC_TriggerLever();
                    InteractDelay(0.25f);
                }
            }
            else if (currentDetected.GetComponent<CarTrigger>())
            {
                // A car's state decides the action. A locked car opens its lock minigame with its
                // requiredItem, an unlocked car needing an ignition hack opens the hotwire
                // minigame, and only after both are cleared do refuel, repair and driving apply.
                if (currentDetected.GetComponent<CarTrigger>().carScript.isLocked)
                {
                    if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                    {
                        minigameManager.ActivateMinigame(currentDetected.GetComponent<CarTrigger>().carScript.requiredItem, currentDetected);
                    }
                }
                else if (currentDetected.GetComponent<CarTrigger>().carScript.requiresIgnitionHack)
                {
                    if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                    {
                        minigameManager.ActivateSpecificMinigame("HotwireMinigame", currentDetected);
                    }
                }
                else
                {
                    if (rewiredPlayer.GetButtonDown("Relock"))
                    {
                        // Refueling is tried before repairing, so when canRefuelCar passes, the
                        // same Relock press never repairs.
                        if (canRefuelCar(currentDetected.GetComponent<CarTrigger>()))
                        {
                            // Fuel left in the held item is 100 minus its damage, and the car
                            // needs 100 minus fuelLeft. Example: a can at damage 70 holds 30; a
                            // car at 40 fuel needs 60, so only 30 is refueled and the can's damage
                            // rises by 30.
                            float itemFuelLeft = 100 - inventory.itemSlots[inventory.currentItemIndex].damagesPerItem[0];
                            float amountToRefuel = 100 - currentDetected.GetComponent<CarTrigger>().carScript.fuelLeft;

                            if (amountToRefuel > itemFuelLeft) amountToRefuel = itemFuelLeft;
                            currentDetected.GetComponent<CarTrigger>().carScript.RPC_Refuel(amountToRefuel);
                            inventory.AddDamageToCurrentItem(amountToRefuel);
                            InteractDelay(0.25f);
                            return;
                        }
                        else if (canRepairCar(currentDetected.GetComponent<CarTrigger>()))
                        {
                            // Repair capacity follows the same rule as fuel. Example: a tool at
                            // damage 80 can repair 20; with carDamage 35, only 20 is repaired. The
                            // achievement unlock call runs on every successful repair.
                            float itemRepairLeft = 100 - inventory.itemSlots[inventory.currentItemIndex].damagesPerItem[0];

                            float amountToRepair = currentDetected.GetComponent<CarTrigger>().carScript.carDamage;
                            
                            if (amountToRepair > itemRepairLeft) amountToRepair = itemRepairLeft;
                            inventory.AddDamageToCurrentItem(amountToRepair);
                            currentDetected.GetComponent<CarTrigger>().carScript.RPC_Repair(amountToRepair);
                            InteractDelay(0.25f);
                            SteamAchievementManager.UnlockAchievement("CAR_REPAIR");
                            return;
                        }
                    }
                    // Driving needs a held press with a 1.25 fill and a fresh key press. Clearing
                    // interactKeyUnpressed and stopping the fill keeps one hold from sending
                    // repeated RequestToDrive calls.
                    if (rewiredPlayer.GetButton("Interact") && interactKeyUnpressed)
                    {
                        interactUI.FillInteract(1.25f);
                        if (interactUI.interactCrosshairFilled)
                        {
                            interactKeyUnpressed = false;
                            interactUI.StopInteractFill();
                            currentDetected.GetComponent<CarTrigger>().RequestToDrive();
                            return;
                        }
                    }
                    else interactUI.StopInteractFill();
                }
            }
            else if (currentDetected.GetComponent<Doorbell>())
            {
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    currentDetected.GetComponent<Doorbell>().RPC_Press();
                }
            }
            else if (currentDetected.GetComponent<WindowShutterTrigger>() && currentDetected.GetComponent<WindowShutterTrigger>().assignedShutter.isActive)
            {
                if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    minigameManager.ActivateSpecificMinigame("ClickMinigame", currentDetected);
                }
            }
            else if (currentDetected.GetComponent<EmergencyPowerUnit>())
            {
                if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    minigameManager.ActivateSpecificMinigame("FuseMinigame", currentDetected);
                }
            }
            else if (currentDetected.GetComponent<ACUnit>())
            {
                // Sleep gas needs a fresh key press and a full default fill. The current item
                // takes 33.5 damage per insertion, so three insertions add 100.5.
                if (rewiredPlayer.GetButton("Interact") && interactKeyUnpressed)
                {
                    interactUI.FillInteract();
                    if (interactUI.interactCrosshairFilled && !currentObjectBlockInteract)
                    {
                        InteractDelay(0.25f);
                        currentDetected.GetComponent<ACUnit>().SleepGasInserted();
                        interactKeyUnpressed = false;
                        inventory.AddDamageToCurrentItem(33.5f);
                    }
                }
                else interactUI.StopInteractFill();
            }
            else if (currentDetected.GetComponent<Keypad>())
            {
                // Relock opens the keypad's own minigame only while the keypad is still locked.
                // Interact opens the FuseMinigame. Relock is tested first, so pressing both in one
                // frame never opens the fuse minigame.
                if (rewiredPlayer.GetButtonDown("Relock") && !currentDetected.GetComponent<Keypad>().isUnlocked)
                {
                    minigameManager.ActivateMinigame(null, currentDetected);
                }
                else if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    minigameManager.ActivateSpecificMinigame("FuseMinigame", currentDetected);
                }
            }
            else if (currentDetected.GetComponent<ElectronicSafe>())
            {
                if (rewiredPlayer.GetButtonDown("Relock")) minigameManager.ActivateMinigame(null, currentDetected);
                else if (rewiredPlayer.GetButtonDown("Interact") && !currentObjectBlockInteract)
                {
                    minigameManager.ActivateSpecificMinigame("FuseMinigame", currentDetected);
                }
            }
            else if (currentDetected.GetComponent<CustomWindow>())
            {
                // A blocked window ends the whole method, which skips the key-release check below
                // for this frame.
                if (currentObjectBlockInteract) return;
                
                if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    minigameManager.ActivateMinigame(currentDetected.GetComponent<CustomWindow>().glassCutterItem, currentDetected);
                }
            }
            else if (currentDetected.GetComponent<InteractTrigger>())
            {
                InteractTrigger trigger = currentDetected.GetComponent<InteractTrigger>();

                // An InteractTrigger either needs a held press with the default fill and a fresh
                // key press, or fires on a tap. Either way its triggerEvent is invoked and the
                // cooldown starts.
                if (trigger.requireHold)
                {
                    if (rewiredPlayer.GetButton("Interact") && interactKeyUnpressed)
                    {
                        interactUI.FillInteract();
                        if (interactUI.interactCrosshairFilled)
                        {
                            trigger.triggerEvent.Invoke();
                            InteractDelay(0.25f);
                            return;
                        }
                    }
                    else interactUI.StopInteractFill();
                }
                else if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    trigger.triggerEvent.Invoke();
                    InteractDelay(0.25f);
                }
            }

            else if (currentDetected.GetComponent<Openable>())
            {
                // A blocked Openable returns before any input is read, which also skips the
                // key-release check at the end of the method.
                if (currentObjectBlockInteract) return;

                // An Openable counts as usable when it is unlocked or already open, or when its
                // unlockIfCeilingDetected flag is set while ceilingDetected is true. Everything
                // else goes to the master key or lockpick path below.
                if (!currentDetected.GetComponent<Openable>().isLocked || currentDetected.GetComponent<Openable>().isOpen || 
                    (currentDetected.GetComponent<Openable>().unlockIfCeilingDetected && ceilingDetected))
                {
                    // Relocking is allowed only on a closed Openable that a player unlocked and
                    // that permits relocking.
                    if (rewiredPlayer.GetButtonDown("Relock") && !currentDetected.GetComponent<Openable>().isOpen && currentDetected.GetComponent<Openable>().unlockedByPlayer && currentDetected.GetComponent<Openable>().canRelock)
                    {
                        currentDetected.GetComponent<Openable>().RPC_Relock();
                        sfxSource.PlayOneShot(relockDoorClip, 0.6f);
                        InteractDelay(0.25f);
                    }

                    // A quick tap opens or closes on release, provided the hold fill has not
                    // completed and canInteract shows the cooldown has ended. The normal path
                    // passes false as its first argument and forwards blockAllNoise.
                    if (rewiredPlayer.GetButtonUp("Interact") && interactKeyUnpressed && canInteract)
                    {
                        InteractDelay(0.25f);

                        if (!interactUI.interactCrosshairFilled)
                        {
                            currentDetected.GetComponent<Openable>().RPC_OpenClose(false, false, blockAllNoise);
                            RPC_OpenAnim();
                            return;
                        }
                    }

                    // Holding instead fills with the value from skillManager.slowOpeningSpeed.
                    // Once the fill completes, RPC_OpenClose is called with true, and the release
                    // that follows is ignored because interactKeyUnpressed is now false.
                    if (rewiredPlayer.GetButton("Interact") && interactKeyUnpressed)
                    {
                        interactUI.FillInteract(skillManager.slowOpeningSpeed);

                        if (interactUI.interactCrosshairFilled)
                        {
                            currentDetected.GetComponent<Openable>().RPC_OpenClose(true);
                            interactKeyUnpressed = false;
                            InteractDelay(0.5f);
                            RPC_OpenAnim();
                            return;
                        }
                    }
                    else interactUI.StopInteractFill();
                }
                else if (rewiredPlayer.GetButtonDown("Interact"))
                {
                    // The master key only works on Openables whose windowEnterables is null. Any
                    // other locked target opens the lockpick minigame with its
                    // requiredLockpickItem.
                    if (inventory.itemSlots[inventory.currentItemIndex].assignedItem == masterKey && currentDetected.GetComponent<Openable>().windowEnterables == null)
                    {
                        float damageToMasterKey = 2.5f;
                        var openable = currentDetected.GetComponent<Openable>();
                        // Master key wear depends on the lock. An active alarm or the master
                        // lockpick skill costs 10, the advanced skill costs 5, and anything else
                        // costs 2.5. Example: an alarmed basic door costs 10, and the alarm is
                        // also disabled.
                        if (openable.alarmActive || openable.lockpickSkillID == "masterLockpickSkill") damageToMasterKey = 10;
                        else if (openable.lockpickSkillID == "advancedLockpickSkill") damageToMasterKey = 5;

                        openable.RPC_DisableAlarm();
                        openable.RPC_Unlocked(true, true);
                        inventory.AddDamageToCurrentItem(damageToMasterKey);
                        sfxSource.PlayOneShot(relockDoorClip, 0.6f);
                        InteractDelay(0.25f);
                        return;
                    }
                    else minigameManager.ActivateMinigame(currentDetected.GetComponent<Openable>().requiredLockpickItem, currentDetected);
                }
            }
        }

        // After a hold action clears interactKeyUnpressed, it is set back only on a frame where
        // Interact is released or not held. This line is reached only when no branch above
        // returned during this frame.
        if (!interactKeyUnpressed)
        {
            if (rewiredPlayer.GetButtonUp("Interact") || !rewiredPlayer.GetButton("Interact")) interactKeyUnpressed = true;
        }
    }

    /// <summary>
    /// The cooldown stops any running fill, clears canInteract and arms the timer that Interaction
    /// counts down. A later call simply restarts the timer with its own duration.
    /// </summary>
    public void InteractDelay(float time = 0.25f)
    {
        interactUI.StopInteractFill();
        canInteract = false;
        interactDelay = true;
        interactDelayTimer = time;
    }
    #region game/effects
    public void CheckFoV()
    {
        // The lerp speed is reset to 5 every call; only the hit effect raises it, to 15.
        foV_lerpSpeed = 5f;

        // The branches are a priority order: the settings toggle, then a hit within its first 0.2
        // seconds, then dodging, climbing, aiming, crouching, running or in the air, and finally
        // the animated entry. The first match sets the multiplier.
        if (!WM.gameSettings.gameSettingsData.fovEffects) foV_Multiplier = 1;
        else if (hitEffect && hitEffectTimer < 0.2f)
        {
            foV_Multiplier = 0.95f;
            foV_lerpSpeed = 15f;
        }
        else if (isDodging) foV_Multiplier = 0.85f;
        else
        {
            // Climbing forces the normal field of view even while aiming or crouching.
            if (isClimbing) foV_Multiplier = 1;
            else if (weaponManager.isAiming) foV_Multiplier = 0.85f;
            else if (characterController.isCrouching) foV_Multiplier = 0.95f;
            else
            {
                if (running || inAir) foV_Multiplier = 1.075f;
                else if (isAnimatedEntry) foV_Multiplier = 0.9f;
                else foV_Multiplier = 1;
            }
        }

        // The camera moves a fraction Time.deltaTime × speed of the remaining gap each frame, and
        // Mathf.Lerp clamps that fraction to at most 1. Example: a base of 90 while running gives
        // a target of 96.75; at 0.016 s per frame and speed 5, each frame covers 8% of the gap.
        myCamera.fieldOfView = Mathf.Lerp(myCamera.fieldOfView, WM.gameSettings.gameSettingsData.fieldOfView * foV_Multiplier, Time.deltaTime * foV_lerpSpeed);
        // The exclamation camera copies the main camera's field of view so the two views stay
        // aligned.
        exclamationCamera.fieldOfView = myCamera.fieldOfView;
    }
    #endregion
}

/*
 * Drives the local player's on-screen HUD and gates its interactions and pickups. UI refreshes the
 * crosshair, stamina, coordinates, countdown banners, cooldown bars, marker and message queue, and
 * calls PlayerInfoUI for money, clock, day, quota, XP, fuel and the eye and ear detection icons.
 * Its timers advance by Time.deltaTime on each call, so calling it more or less than once per
 * frame changes their pace. Most HUD writes are guarded by a compare-first check, so a value is
 * assigned only when it differs. RPC_PickUp runs on the state authority and re-applies
 * CheckIfCanInteract and IsPickupAllowed before handing the item to carrying or to the inventory.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
  
public partial class FPP_Player : NetworkBehaviour
{
    /// <summary>
    /// Rounds each axis with Mathf.RoundToInt, which sends halves to the even integer, and formats
    /// the result as "(x, y, z)"; for example (1.6, -0.4, 2.5) gives "(2, 0, 2)".
    /// </summary>
    public string RoundVector(Vector3 vector3)
    {
        float x = vector3.x;
        float y = vector3.y;
        float z = vector3.z;

        x = Mathf.RoundToInt(x);
        y = Mathf.RoundToInt(y);
        z = Mathf.RoundToInt(z);

        return $"({x}, {y}, {z})";
    }

    /// <summary>
    /// Only the state authority may send this, and it runs on every peer. It sets the pick-up
    /// animator bool and resets pickUpTPPTimer to zero, so a repeated trigger restarts that timer.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_TriggerPickupAnim()
    {
        pickingUpTPP = true;
        characterAnimator.SetBool("pickUp", true);
        pickUpTPPTimer = 0;
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_TriggerMeleeAnim(string animName = "TPP Melee Attack")
    {
        // An empty name returns before any flag or timer changes, so no melee state begins.
        if(animName == "") return;
        meleeAttackTPP = true;
        // Restarts the named state from normalized time 0 on meleeAttackLayer, even if it is
        // already playing.
        characterAnimator.Play(animName, meleeAttackLayer, 0f);
        meleeAttackTimer = 0;
    }

    public void UI()
    {
        //Crosshair
        bool hasToHideCrosshair = false;
        // Only a non-null item in the current slot can hide the crosshair; an empty slot leaves it
        // eligible to show.
        if (inventory.itemSlots[inventory.currentItemIndex].assignedItem != null && inventory.itemSlots[inventory.currentItemIndex].assignedItem.hideCrosshair)
        {
            hasToHideCrosshair = true;
        }
        // Every condition must hold: cursor hidden, not paused, no interact fill in progress, not
        // hidden by the item, interaction allowed, and not aiming.
        bool crosshairState = !Cursor.visible && !characterController.pause && !interactUI.fillingInteract
            && !hasToHideCrosshair && canInteract && !weaponManager.isAiming;
        if (crosshair.enabled != crosshairState) crosshair.enabled = crosshairState;

        //Microphone
        if (microphoneImg.enabled != recorder.RecordingEnabled) microphoneImg.enabled = recorder.RecordingEnabled;

        //Stamina
        if (staminaFill.fillAmount != currentStamina / maxStamina)
        {
            // The fill is the plain ratio, and the colour is picked only when that ratio changes;
            // with maxStamina 100 and currentStamina 20, the fill is 0.2, which is below 0.25, so
            // the bar turns red.
            staminaFill.fillAmount = currentStamina / maxStamina;
            if (currentStamina < maxStamina * 0.25f)
            {
                staminaFill.color = Color.red;
            }
            else
            {
                staminaFill.color = Color.white;
            }
        }

        //Player Info
        PlayerInfoUI();

        //Coordinates
        if (WM.gameSettings.gameSettingsData.coordinates)
        {
            // In coordinates mode the rounded position text replaces the minimap direction
            // markers; the two are shown one at a time.
            string roundedVectorString = RoundVector(transform.position);

            if (!vectorPositionTxt.enabled)
            {
                vectorPositionTxt.enabled = true;
            }
            if (vectorPositionTxt.text != roundedVectorString)
            {
                vectorPositionTxt.text = roundedVectorString;
            }
            minimapDirections.SetActive(false);
        }
        else
        {
            if (vectorPositionTxt.enabled)
            {
                vectorPositionTxt.enabled = false;
            }
            minimapDirections.SetActive(true);
        }

        // Once set, heardMessageDelay stays true for five seconds of accumulated frame time, then
        // it and its timer are cleared together.
        if (heardMessageDelay)
        {
            heardMessageDelayTimer += Time.deltaTime;

            if (heardMessageDelayTimer >= 5f)
            {
                heardMessageDelayTimer = 0f;
                heardMessageDelay = false;
            }
        }

        //Tutorial END
        if (WM.tutorialJobs != null && WM.tutorialJobs.returnToMenuTimer)
        {
            // The tutorial banner fades in only while no message and no return-home countdown is
            // showing; otherwise it is cut to zero at once, so these overlays never share the
            // screen.
            if (!messageShow && !WM.returnHomeInTime)
            {
                tutorialEndGroup.alpha = Mathf.Lerp(tutorialEndGroup.alpha, 1f, Time.deltaTime * 15f);
            }
            else
            {
                tutorialEndGroup.alpha = 0;
            }
            tutorialEndTimerTxt.text = Mathf.RoundToInt(WM.tutorialJobs.returnTime).ToString() + "s";
        }
        else if (tutorialEndGroup.alpha > 0)
        {
            // MoveTowards lowers alpha linearly at 15 per second, so a fully shown banner vanishes
            // in about a fifteenth of a second.
            tutorialEndGroup.alpha = Mathf.MoveTowards(tutorialEndGroup.alpha, 0, Time.deltaTime * 15f);
        }

        //MAP WARNING
        if (showMapExitWarning)
        {
            if (!messageShow && !WM.returnHomeInTime)
            {
                mapWarningGroup.alpha = Mathf.Lerp(mapWarningGroup.alpha, 1f, Time.deltaTime * 15f);
            }
            else
            {
                mapWarningGroup.alpha = 0;
            }
            // The warning counts down only while it is shown. When it reaches zero the warning and
            // the exit-trigger count are cleared, and the sniper is spawned at most once because
            // spawnedBoundsSniper stays true.
            exitMapWarningTimer -= Time.deltaTime;

            if (exitMapWarningTimer <= 0)
            {
                showMapExitWarning = false;
                amountOfExitTriggers = 0;

                if (!spawnedBoundsSniper)
                {
                    spawnedBoundsSniper = true;
                    subtitles.ActivateSequence(WM.gameModes.sequenceOnMapBoundsDeath, 0.5f);
                    // The sniper appears 20 units along x and z and 1 unit up from the player and
                    // is given this player as its target.
                    GameObject sniper = Runner.Spawn(boundsSniper, transform.position + new Vector3(20, 1, 20), Quaternion.identity).gameObject;
                    sniper.GetComponent<BoundsSniper>().playerToKill = this;
                }
            }
            // The label is written after the decrement, so on the frame the timer expires a small
            // negative value rounds to 0 and reads "0s".
            mapWarningTimerTxt.text = Mathf.RoundToInt(exitMapWarningTimer).ToString() + "s";
        }
        else if (mapWarningGroup.alpha > 0)
        {
            mapWarningGroup.alpha = Mathf.MoveTowards(mapWarningGroup.alpha, 0, Time.deltaTime * 15f);
        }

        //Return Home
        if (WM.returnHomeInTime)
        {
            // Unlike the two banners above, this one gives way only to a message, since it is the
            // countdown that hides them.
            if (!messageShow)
            {
                returnHomeGroup.alpha = Mathf.Lerp(returnHomeGroup.alpha, 1f, Time.deltaTime * 15f);
            }
            else
            {
                returnHomeGroup.alpha = 0;
            }
            returnHomeTimerTxt.text = Mathf.RoundToInt(WM.returnHomeTimer).ToString() + "s";
        }
        else if (returnHomeGroup.alpha > 0)
        {
            returnHomeGroup.alpha = Mathf.MoveTowards(returnHomeGroup.alpha, 0, Time.deltaTime * 15f);
        }

        //Stamina cooldown
        if (staminaCooldown && !running)
        {
            staminaCooldownUI.gameObject.SetActive(true);
            staminaCooldownUI.alpha = Mathf.Lerp(staminaCooldownUI.alpha, 1f, Time.deltaTime * 15f);
            float max = maxStamina * 0.5f;
            float min = (max - currentStamina) / max * 32;
            if (min > 32) min = 32;
            staminaCooldownRect.sizeDelta = new Vector2(32f, min);
        }
        else if (staminaCooldownUI.alpha > 0.05f)
        {
            // Lerp toward zero never reaches exactly zero, so the 0.05 threshold hands over to the
            // branch that deactivates the object.
            staminaCooldownUI.alpha = Mathf.Lerp(staminaCooldownUI.alpha, 0f, Time.deltaTime * 15f);
        }
        else
        {
            staminaCooldownUI.gameObject.SetActive(false);
        }

        //Dodge cooldown
        if (dodgeCooldown)
        {
            dodgeUI.gameObject.SetActive(true);
            dodgeUI.alpha = Mathf.Lerp(dodgeUI.alpha, 1f, Time.deltaTime * 15f);
            // The height is set from the timer before this frame's decrement; for example, with
            // dodgeCooldownTime 2 and 1 second left, it is 16.
            dodgeCooldownRect.sizeDelta = new Vector2(32f, dodgeCooldownTimer / dodgeCooldownTime * 32);
            // Scaling by staminaRunMulti makes the dodge cooldown recover faster or slower along
            // with that multiplier.
            dodgeCooldownTimer -= Time.deltaTime * staminaRunMulti;
            if (dodgeCooldownTimer <= 0) dodgeCooldown = false;
        }
        else if (dodgeUI.alpha > 0.05f)
        {
            dodgeUI.alpha = Mathf.Lerp(dodgeUI.alpha, 0f, Time.deltaTime * 15f);
        }
        else
        {
            dodgeUI.gameObject.SetActive(false);
        }

        //Mark icon
        if (markerTextShown)
        {
            // Each time markerTextShown is set, the marker is held for 0.1 seconds and then fades
            // out at 5 per second; setting the flag again keeps it up.
            markerGroup.alpha = Mathf.Lerp(markerGroup.alpha, 1, Time.deltaTime * 15f);
            hideMarkerTimer += Time.deltaTime;

            if (hideMarkerTimer > 0.1f)
            {
                hideMarkerTimer = 0;
                markerTextShown = false;
            }
        }
        else if (markerGroup.alpha != 0)
        {
            markerGroup.alpha = Mathf.MoveTowards(markerGroup.alpha, 0, Time.deltaTime * 5f);
        }

        //Message Queue
        if (!messageShow && queuedMessageList.Count > 0 && !messageAnimation.isPlaying && WM.isReadyToPlay() && !fadeUI.isPlaying)
        {
            messageTxt.text = queuedMessageList[0].message;

            messageTimer = queuedMessageList[0].showTime;
            messageShow = true;
            messageAnimation.Play("messageFadeIn");
            messageAnimation.gameObject.GetComponent<RefreshLayoutUI>().Refresh();
            if (queuedMessageList[0].type == "normal")
            {
                // An unrecognised type matches none of these branches, so the background keeps the
                // previous message's colour.
                messageBG.color = new Color32(0, 0, 0, 180);
            }
            else if (queuedMessageList[0].type == "bad")
            {
                messageBG.color = badMessageColor;
            }
            else if (queuedMessageList[0].type == "good")
            {
                messageBG.color = goodMessageColor;
            }
            else if (queuedMessageList[0].type == "special")
            {
                messageBG.color = specialMessageColor;
            }

            queuedMessageList.RemoveAt(0);
        }

        if (messageShow)
        {
            // A backlog shortens the current message: with two or more waiting it counts down
            // twice as fast, so a 4-second message lasts 2 seconds, and with one waiting it counts
            // at 1.5 times.
            float speed = 1f;
            if (queuedMessageList.Count > 1)
            {
                speed = 2f;
            }
            else if (queuedMessageList.Count == 1)
            {
                speed = 1.5f;
            }
            messageTimer -= Time.deltaTime * speed;
            if (messageTimer <= 0)
            {
                messageTimer = 0;
                messageShow = false;
            }
        }
        else if (messageGroup.alpha != 0f)
        {
            // Only the fade-out is driven here, at 2.5 per second once the timer has ended.
            messageGroup.alpha = Mathf.MoveTowards(messageGroup.alpha, 0, Time.deltaTime * 2.5f);
        }
    }

    public void PlayerInfoUI()
    {
        // dirty gathers changes to money, quota, days left, cut, XP and level, so the panel layout
        // is rebuilt once at the end instead of after each change.
        bool dirty = false;
        // The displayed string is rebuilt for the comparison each call, and the colour is chosen
        // only when the text changes: negative money uses lastDayBadColor, and zero or more uses
        // lastDayGoodColor.
        if (moneyTxt.text != "₡" + WM.sharedMoney.ToString())
        {
            moneyTxt.text = "₡" + WM.sharedMoney.ToString();
            if (WM.sharedMoney < 0)
            {
                moneyTxt.color = lastDayBadColor;
            }
            else
            {
                moneyTxt.color = lastDayGoodColor;
            }

            dirty = true;
        }

        int hours = enviro.Time.hours;
        int minutes = enviro.Time.minutes;
        var enviroTime = WM.enviro.Time.GetTimeString();
        // With fakeHour set, the clock shows a whole hour such as "7:00" in place of the real time
        // string.
        if (WM.fakeHour)
        {
            enviroTime = WM.hourToDisplay.ToString() + ":00";
        }
        // Colour, pulse and sprite are updated only on frames where the clock text changes. Hours
        // 5 and 6 turn red unless the hour is faked, and from 5.5 the pulse animation starts if it
        // is not already running.
        if (timeTxt.text != enviroTime)
        {
            timeTxt.text = enviroTime;

            if (enviro.Time.hours == 5 || enviro.Time.hours == 6)
            {
                if (!WM.fakeHour)
                {
                    timeTxt.color = Color.red;

                    if (enviro.Time.GetTimeOfDay() >= 5.5f && !timeTxt.gameObject.GetComponent<Animation>().isPlaying)
                    {
                        timeTxt.gameObject.GetComponent<Animation>().Play();
                    }
                }
                else
                {
                    timeTxt.color = Color.white;
                }
            }
            else
            {
                timeTxt.color = Color.white;
            }

            // The day sprite covers 4.5 inclusive up to 20 exclusive; any other time of day shows
            // the night sprite.
            if (enviro.Time.GetTimeOfDay() >= 4.5f
                && enviro.Time.GetTimeOfDay() < 20)
            {
                timeOfDayImg.sprite = daytimeSprite;
            }
            else
            {
                timeOfDayImg.sprite = nighttimeSprite;
            }

            timeGroupRefresh.Refresh();
        }
        if(drivingCar)
        {
            if(!fuelUI.activeInHierarchy)
            {
                fuelUI.SetActive(true);
            }
            // Fuel is rounded and divided by 100, so a fuelLeft of 73.6 gives 74 and a fill of
            // 0.74.
            float fuelAmount = Mathf.RoundToInt(WM.carManager.currentCar.fuelLeft);
            if (fuelFill.fillAmount != fuelAmount / 100)
            {
                fuelFill.fillAmount = fuelAmount / 100;
            }
        }
        else if(fuelUI.activeInHierarchy)
        {
            fuelUI.SetActive(false);
        }

        // The day label is checked at most once per second rather than every frame.
        refreshCurrentDayTimer -= Time.deltaTime;
        if (refreshCurrentDayTimer <= 0)
        {
            refreshCurrentDayTimer = 1f;

            if(!WM.displayNextDayAfterMidnight)
            {
                if (!currentDayTxt.text.Contains(WM.currentDay.ToString()))
                {
                    currentDayTxt.text = $"{I2.Loc.LocalizationManager.GetTranslation("day")} {WM.currentDay}";
                    timeGroupRefresh.Refresh();
                }
            }
            else
            {
                int wmDay = WM.currentDay;
                // In this mode hours 0 to 19 show the following day, and hours 20 to 23 show
                // currentDay; with currentDay 3, it shows 3 at 21:00 and 4 at 02:00.
                if (enviro.Time.hours >= 0 && enviro.Time.hours < 20) wmDay = WM.currentDay + 1;

                if (!currentDayTxt.text.Contains(wmDay.ToString()))
                {
                    currentDayTxt.text = $"{I2.Loc.LocalizationManager.GetTranslation("day")} {wmDay}";
                    timeGroupRefresh.Refresh();
                }
            }
        }

        // The quota reads "$current/required". The text and its outline share the colour, which is
        // below-colour while current is under required and above-colour when it is equal or
        // higher.
        if (quotaTxt.text != "$" + WM.quotaManager.currentQuota.ToString() + "/" + WM.quotaManager.requiredQuota.ToString())
        {
            quotaTxt.text = "$" + WM.quotaManager.currentQuota.ToString() + "/" + WM.quotaManager.requiredQuota.ToString();
            if (WM.quotaManager.currentQuota < WM.quotaManager.requiredQuota)
            {
                quotaTxt.color = quotaBelowCol;
                quotaTxtOutline.color = quotaBelowCol;
            }
            else
            {
                quotaTxt.color = quotaAboveCol;
                quotaTxtOutline.color = quotaAboveCol;
            }
            dirty = true;
        }
        if (daysLeftTxt.text != WM.quotaManager.daysRemaining.ToString())
        {
            daysLeftTxt.text = WM.quotaManager.daysRemaining.ToString();
            dirty = true;
        }
        if (yourCutTxt.text != WM.quotaManager.yourCut.ToString() + "%")
        {
            yourCutTxt.text = WM.quotaManager.yourCut.ToString() + "%";
            dirty = true;
        }

        //XP Bar
        if (xpTxt.text != skillManager.currentExperience.ToString() + "/" + skillManager.nextLevelExperience.ToString() + "XP")
        {
            xpTxt.text = skillManager.currentExperience.ToString() + "/" + skillManager.nextLevelExperience.ToString() + "XP";
            dirty = true;
        }

        if (levelTxt.text != "LVL " + skillManager.currentLevel.ToString())
        {
            levelTxt.text = "LVL " + skillManager.currentLevel.ToString();
            dirty = true;
        }

        //Eye Light
        if ((isHitByLight && enviro.isNight) || (!enviro.isNight && detectionDistance >= 10 || isSeenBySomething))
        {
            if (eyeGroup.alpha != 1)
            {
                eyeGroup.alpha = Mathf.MoveTowards(eyeGroup.alpha, 1, Time.deltaTime * 5);
            }
        }
        else
        {
            if (eyeGroup.alpha != 0)
            {
                eyeGroup.alpha = Mathf.MoveTowards(eyeGroup.alpha, 0, Time.deltaTime * 5);
            }
        }

        //Ear Light
        if (noiseRange > 2.5f || isHeardBySomething)
        {
            if (noiseIconGroup.alpha != 1)
            {
                noiseIconGroup.alpha = Mathf.MoveTowards(noiseIconGroup.alpha, 1, Time.deltaTime * 5);
            }
        }
        else
        {
            if (noiseIconGroup.alpha != 0)
            {
                noiseIconGroup.alpha = Mathf.MoveTowards(noiseIconGroup.alpha, 0, Time.deltaTime * 5);
            }
        }

        // While heard, the ear tints red and its fill eases toward hearFill. The hearing hint
        // fades in only when no message is up, the visibility hint is fully hidden and the fill is
        // above 0.05, so the visibility hint takes precedence.
        if (isHeardBySomething)
        {
            hearImage.color = Color.Lerp(hearImage.color, Color.red, Time.deltaTime * 10f);
            hearingUI.SetActive(showEar);
            if (!messageShow && visibilityGroup.alpha <= 0)
            {
                if (hearFillImg.fillAmount > 0.05f)
                {
                    hearingHintGroup.alpha = Mathf.Lerp(hearingHintGroup.alpha, 1f, Time.deltaTime * 5f);
                }
            }
            else
            {
                hearingHintGroup.alpha = 0;
            }
            hearFillImg.fillAmount = Mathf.Lerp(hearFillImg.fillAmount, hearFill, Time.deltaTime * 5f);
        }
        else
        {
            if (hearImage.color != Color.white)
            {
                hearImage.color = Color.Lerp(hearImage.color, Color.white, Time.deltaTime * 5f);
            }
            if (hearingHintGroup.alpha > 0)
            {
                hearingHintGroup.alpha = Mathf.MoveTowards(hearingHintGroup.alpha, 0, Time.deltaTime * 2f);
            }
            else
            {
                // The hearing panel is turned off only after its hint alpha has reached zero, so
                // it fades before it disappears.
                hearingUI.SetActive(false);
            }

        }


        // Mirrors the hearing block, except that when the visibility panel is hidden its fill is
        // reset to zero, so the next detection starts from empty.
        if (isSeenBySomething)
        {
            eyeImage.color = Color.Lerp(eyeImage.color, Color.red, Time.deltaTime * 10f);
            visibilityUI.SetActive(showEye);

            if (!messageShow)
            {
                if (eyeFill.fillAmount > 0.05f)
                {
                    visibilityGroup.alpha = Mathf.Lerp(visibilityGroup.alpha, 1f, Time.deltaTime * 5f);
                }
            }
            else
            {
                visibilityGroup.alpha = 0;
            }
            eyeFill.fillAmount = Mathf.Lerp(eyeFill.fillAmount, eyeFillAmount, Time.deltaTime * 5f);
        }
        else
        {
            if (eyeImage.color != Color.white)
            {
                eyeImage.color = Color.Lerp(eyeImage.color, Color.white, Time.deltaTime * 5f);
            }
            if (visibilityGroup.alpha > 0)
            {
                visibilityGroup.alpha = Mathf.MoveTowards(visibilityGroup.alpha, 0, Time.deltaTime * 2f);
            }
            else if (visibilityGroup.gameObject.activeInHierarchy)
            {
                visibilityUI.SetActive(false);
                eyeFill.fillAmount = 0;
            }
        }

        if (dirty)
        {
            // One immediate layout rebuild covers all the panel changes flagged above.
            refreshPlayerInfo.RefreshImmediately();
        }
    }

    /// <summary>
    /// Zeroing fallingVelocity along with starting the timer discards any fall speed built up so
    /// far; the delay lasts 0.25 seconds unless another time is given.
    /// </summary>
    public void SetDamageDelay(float time = 0.25f)
    {
        damageDelay = true;
        fallingVelocity = 0;
        damageDelayTimer = time;
    }

    /// <summary>
    /// A linear scan that returns null for an empty array; because the comparison is strict, the
    /// first of two equally near transforms wins.
    /// </summary>
    Transform GetClosestTransform(Transform[] enemies)
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;
        Vector3 currentPos = transform.position;
        foreach (Transform t in enemies)
        {
            float dist = Vector3.Distance(t.position, currentPos);
            if (dist < minDist)
            {
                tMin = t;
                minDist = dist;
            }
        }
        return tMin;
    }
    public void StopClimbing(Vector3 setPosition)
    {
        climbSpeed = 0;
        InteractDelay(0.2f);
        isClimbing = false;
        climbLadderLayer = false;
        characterMovement.enabled = true;

        // Yaw is kept and pitch and roll are zeroed, so the player stands upright wherever the
        // ladder left them.
        SetPlayerRotAndPosSmooth(setPosition, new Vector3(0f, transform.eulerAngles.y, 0f));

        // The ladder is unblocked through its RPC before the reference is cleared, so other
        // players can use it again.
        if (climbedLadder != null)
        {
            climbedLadder.RPC_BlockUse(false);
        }

        climbedLadder = null;
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_HealSound()
    {
        // Any peer may send this, and every peer plays the heal clip at 0.7 volume.
        sfxSource.PlayOneShot(healClip, 0.7f);
    }

    public bool CheckIfCanInteract()
    {
        // Any single blocking state denies interaction, and any exception thrown while reading
        // these members also yields false.
        bool canPickUp = true;
        try
        {
            if (!canInteract
                || weaponManager.attacking
                || weaponManager.reloading
                || weaponManager.pickingUp
                || weaponManager.furnitureMode
                || characterController.pause
                || weaponManager.isCarrying
                || minigameActive
                || radialMenuManager.anyMenuActive
                || isDead
                )
            {
                canPickUp = false;
            }
        }
        catch
        {
            canPickUp = false;
        }

        return canPickUp;
    }

    /// <summary>
    /// Pickups are denied during the last 1.5 seconds of the return-home countdown and of either
    /// Pinboard cooldown, when a Pinboard exists.
    /// </summary>
    public bool IsPickupAllowed()
    {
        bool allowed = true;
        if (WM.returnHomeInTime && WM.returnHomeTimer <= 1.5f)
        {
            allowed = false;
        }
        if (Pinboard.Instance)
        {
            if (Pinboard.Instance.cooldownToReturn && Pinboard.Instance.cooldownTimer <= 1.5f)
            {
                allowed = false;
            }
            if (Pinboard.Instance.cooldownToStart && Pinboard.Instance.cooldownTimer <= 1.5f)
            {
                allowed = false;
            }
        }
        return allowed;
    }

    /// <summary>
    /// Applies the same three time-window checks as IsPickupAllowed.
    /// </summary>
    public bool CheckIfInteractionAllowed()
    {
        bool allowed = true;
        if (WM.returnHomeInTime && WM.returnHomeTimer <= 1.5f)
        {
            allowed = false;
        }
        if (Pinboard.Instance != null)
        {
            if (Pinboard.Instance.cooldownToReturn && Pinboard.Instance.cooldownTimer <= 1.5f)
            {
                allowed = false;
            }
            if (Pinboard.Instance.cooldownToStart && Pinboard.Instance.cooldownTimer <= 1.5f)
            {
                allowed = false;
            }
        }
        return allowed;
    }

    public bool CheckIfItemNearbyOtherPlayers(Pickupable item)
    {
        bool isNear = false;
        foreach (GameObject player in WM.allPlayers)
        {
            // Only players other than this one count, and they must be strictly closer than 4
            // units to the item.
            if (player != gameObject && Vector3.Distance(item.transform.position, player.transform.position) < 4)
            {
                isNear = true;
            }
        }
        return isNear;
    }

    /// <summary>
    /// Any peer may request this, and it runs on the state authority, which re-checks interaction
    /// and pickup permission there before acting.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_PickUp(NetworkId itemToPickup)
    {
        try
        {
            // If the object or its Pickupable cannot be resolved, the exception is swallowed by
            // the empty catch and nothing happens.
            Pickupable item = Runner.FindObject(itemToPickup).GetComponent<Pickupable>();

            if (CheckIfCanInteract() 
                && IsPickupAllowed())
            {
                //Start Carrying
                if (item.assignedItem.hasToBeCarried)
                {
                    // Items that must be carried skip the inventory entirely.
                    CarryHeavyItem(item);
                }
                //Movable
                else
                {
                    // The pick-up animation is started before the item is added to the inventory.
                    weaponManager.PickUpAnimation();
                    inventory.PickedItem(item);
                }
            }
            else
            {
                // A refused pickup is reported back to the item so its pending pickup can be
                // cancelled.
                item.RPC_PickUpCancel();
            }
        }
        catch { }
    }
}

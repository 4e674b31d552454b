/*
 * Restores a networked first-person player's saved state from an Easy Save 3 cache and handles the
 * player's moment-to-moment behaviour: ledge vaulting, stamina drain, dodging, chat lines,
 * invisibility, character visibility and entering or leaving possession areas. LoadPlayer reads
 * player-specific keys and loads the player's subsystems on every peer, but reads the shared
 * economy, quota, difficulty and scene savers only when the runner is the shared-mode master
 * client or single player. Movement helpers such as LedgeClimbing advance flags and timers by
 * Time.deltaTime, so they expect to be called once per frame. Many message methods return early
 * without state authority, so on-screen text appears only on the peer that owns this player.
 */
using UnityEngine; using TMPro; using Fusion; using System.Collections; using System.Collections.Generic; using ECM.Common; using I2.Loc;

public partial class FPP_Player : NetworkBehaviour
{
    public void LoadPlayer()
    {
        // Loads the save file into ES3's memory cache; every Load and Save below uses
        // Location.Cache settings, so they read and write that cached copy rather than the file on
        // disk.
        ES3.CacheFile();

        ES3Settings playerSaveSettings = new ES3Settings(ES3.Location.Cache);

        // Runs before any key is read, so the reads below see whatever this check leaves in the
        // cache.
        CheckIfWorldRewardsSaveCorrupt();

        // Keys that are absent fall back to the default argument, so a fresh save starts with 0
        // damage, no armor and a VIP icon of -1.
        damage = ES3.Load<float>("Health", 0, playerSaveSettings);
        armorHealth = ES3.Load<float>("ArmorHealth", 0, playerSaveSettings);
        hasArmor = ES3.Load<bool>("HasArmor", false, playerSaveSettings);
        // A value of -1 means no icon; SendChat adds a sprite tag only when this is 0 or more.
        vipIcon = ES3.Load<int>("VIP_Icon", -1, playerSaveSettings);

        walkAnimType = ES3.Load<int>("WalkAnimType", 0, playerSaveSettings);
        runAnimType = ES3.Load<int>("RunAnimType", 0, playerSaveSettings);

        // Caps loaded damage at 50, so a saved 80 loads as 50 and a saved 30 stays 30.
        if (damage > 50)
        {
            damage = 50;
        }

        // These subsystem loads run on every peer, before the host-only block, so each client
        // restores its own skills, looks and ammo.
        skillManager.LoadSkills();
        abilitiesManager.LoadAbilities();
        CheckCrosshair();
        characterCustomization.LoadCustomization();
        glovesCustomization.LoadGloves();
        weaponManager.LoadAmmo();
        LoadStats();

        // Only the shared-mode master client or a single-player runner restores world state, so
        // the team-wide values come from one save.
        if (Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
        {
            WM.gameModes.LoadGameMode();

            LoadWorldXP();
            WM.victoryManager.LoadRewards();
            CheckRewardBonuses();

            // Only one of the three branches runs per load, checked in order: the game mode's
            // start sequence, then a pending failure sequence, then a pending victory sequence.
            // The start sequence is skipped once PlayedCustomSequenceGameMode is saved or while a
            // TutorialActive key exists, and each flag is written back as it is used so the
            // sequence plays once.
            if (WM.gameModes.GetGameMode().customSequenceOnStart.Count > 0 && !ES3.Load<bool>("PlayedCustomSequenceGameMode", false, playerSaveSettings) && !ES3.KeyExists("TutorialActive", playerSaveSettings))
            {
                subtitles.ActivateSequence(WM.gameModes.GetGameMode().customSequenceOnStart, WM.gameModes.GetGameMode().customSequenceStartDelay);
                ES3.Save<bool>("PlayedCustomSequenceGameMode", true, playerSaveSettings);
            }
            else if (ES3.Load<bool>("FailureSequence", false, playerSaveSettings))
            {
                ES3.Save<bool>("FailureSequence", false, playerSaveSettings);
                subtitles.ActivateSequence(WM.gameModes.restartSequence, 2.5f);
            }
            else if (ES3.Load<bool>("VictorySequence", false, playerSaveSettings))
            {
                ES3.Save<bool>("VictorySequence", false, playerSaveSettings);
                subtitles.ActivateSequence(WM.gameModes.victorySequence, 2.5f);
            }

            // The defaults in these loads are computed before ES3 checks the key, so
            // GetStartingCash, Random.Range and CalculateRemainingDebt all run even when a saved
            // value exists.
            int startingCash = GetStartingCash();

            WM.sharedMoneySecured = ES3.Load<int>("TeamMoney", startingCash, playerSaveSettings);
            // The integer Random.Range excludes its upper bound, so with 4 hot items the default
            // index falls between 0 and 3.
            WM.quotaManager.currentHotItem = ES3.Load<int>("HotItem", Random.Range(0, WM.quotaManager.randomHotItems.Count), playerSaveSettings);
            WM.quotaManager.currentQuotaSecured = ES3.Load<int>("Quota", 0, playerSaveSettings);
            WM.quotaManager.remainingDebtSecured = ES3.Load<int>("RemainingDebt", WM.quotaManager.CalculateRemainingDebt(), playerSaveSettings);

            // Clamps a negative saved balance up to 0, so -150 loads as 0.
            if ((int)WM.sharedMoneySecured < 0)
            {
                WM.sharedMoneySecured = 0;
            }

            if (ES3.Load<bool>("ShowLostCredits", false, playerSaveSettings))
            {
                ShowMessage(LocalizationManager.GetTranslation("lost credits after fail"), 5, "normal", false);
                ES3.Save<bool>("ShowLostCredits", false, playerSaveSettings);
            }

            // The saved difficulty defaults to 1 and is replaced by the game mode's locked value
            // when lockDifficulty is set.
            int diff = ES3.Load<int>("Difficulty", 1, playerSaveSettings);

            if ((bool)WM.gameModes.GetGameMode().lockDifficulty)
            {
                diff = (int)WM.gameModes.GetGameMode().difficultyToLockOn;
            }

            WM.quotaManager.currentTier = ES3.Load<int>("Tier", 1, playerSaveSettings);
            // Must follow the Tier load, because the required quota is derived from the current
            // tier.
            WM.quotaManager.requiredQuotaSecured = WM.quotaManager.ReturnCurrentQuota();
            WM.quotaManager.daysRemainingSecured = ES3.Load<int>("DaysLeft", 3, playerSaveSettings);
            // With no saved playtime, the value already held in memory is kept.
            WM.totalPlaytimeSecured = ES3.Load<float>("TotalPlaytime", WM.totalPlaytime, playerSaveSettings);
            WM.totalCreditsMadeSecured = ES3.Load<int>("TotalCreditsMade", 0, playerSaveSettings);

            WM.difficultyManager.currentPreset = diff;
            WM.difficultyManager.difficultyLocked = ES3.Load<bool>("DifficultyLocked", false, playerSaveSettings);

            WM.currentDay = ES3.Load<int>("CurrentDay", 1, playerSaveSettings);

            WM.exchangeCreditsAmount = ES3.Load<int>("ExchangeAmount", 0, playerSaveSettings);
            WM.exchangeCreditsLimit = ES3.Load<int>("ExchangeLimit", 2, playerSaveSettings);

            WM.pickedItemPrefsToReset = ES3.Load<List<string>>("PickedItemsList", new List<string>(), playerSaveSettings);
            WM.lostTools = ES3.Load<List<string>>("LostTools", new List<string>(), playerSaveSettings);

            WM.LoadPoliceAlert();
            WM.LoadLocationCooldowns();

            // Setting tryLoad only marks these savers to load; both savers are optional, so each
            // is null-checked.
            if (WM.sceneSaver != null)
            {
                WM.sceneSaver.tryLoad = true;
            }

            if (WM.truckItemsSaver != null)
            {
                WM.truckItemsSaver.tryLoad = true;
            }

            WM.challengesManager.LoadChallenges();
            if (WM.tutorialJobs != null)
            {
                WM.tutorialJobs.LoadTutorial();
            }

            WM.bonusManager.LoadBonuses();
            
            // Each object tagged PosessionScript restores its own prefs before
            // RefreshLootForPosessions runs, so the loot refresh sees the loaded state.
            GameObject[] posessions = GameObject.FindGameObjectsWithTag("PosessionScript");

            foreach (GameObject go in posessions)
            {
                go.GetComponent<Posession>().LoadPrefs();
            }

            WM.RefreshLootForPosessions();

            // The day cycle comes from the difficulty preset and is lengthened 5% when timeReward
            // is unlocked; for example a 20-minute cycle becomes 21 minutes.
            float cycleTime = WM.difficultyManager.GetCurrentPreset().dayCycleLength;
            if (WM.victoryManager.CheckIfRewardUnlocked("timeReward"))
            {
                cycleTime *= 1.05f;
            }
            WM.enviro.Time.Settings.cycleLengthInMinutes = cycleTime;

            WM.furnitureManager.LoadFurniture();
            WM.quotaManager.RefreshCut();

            WM.difficultyManager.ApplyDifficultyToNPCs();
            WM.CheckAchievements();
        }

        // Runs on every peer once the host block, if any, has finished.
        skillManager.CheckSkills();
        inventory.CheckSlots(true);
    }

    /// <summary>
    /// Plays on each instance that receives the RPC, using the crouch-down clip when crouching and
    /// the crouch-up clip otherwise, both at 0.6 volume.
    /// </summary>
    [Rpc]
    public void RPC_CrouchSound(bool crouch)
    {
        if (crouch)
        {
            sfxSource.PlayOneShot(crouchDownClip, 0.6f);
        }
        else
        {
            sfxSource.PlayOneShot(crouchUpClip, 0.6f);
        }
    }

    /// <summary>
    /// Runs on the state authority only; while heardMessageDelay stays true further calls show
    /// nothing, and the timer is reset to 0 to start a fresh delay.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_WasHeardMessage()
    {
        if (!heardMessageDelay)
        {
            heardMessageDelay = true;
            heardMessageDelayTimer = 0;
            ShowMessage(LocalizationManager.GetTranslation("you were heard"), 3, "bad", false);
        }
    }

    /// <summary>
    /// Each call restarts the turn-off timer, so using the item again keeps usingLoudItem set.
    /// </summary>
    public void UsingLoudItem()
    {
        usingLoudItem = true;
        loudItemTurnOffTimer = 0;
    }
    
    public void QuotaComplete(int receivedCredits, int receivedXP, int nextQuota)
    {
        // Only the owning peer plays the clip and shows the messages.
        if (!HasStateAuthority)
		{
			return;
		}

        musicSfxSource.PlayOneShot(quotaReachedClip, 0.5f);

        // The reward message stays for 12.5 seconds and prints credits with a ₡ sign; the
        // next-quota line that follows uses a $ sign.
        ShowMessage(LocalizationManager.GetTranslation("quota reached message") + ": ₡" + receivedCredits.ToString() + "; " + receivedXP.ToString() + "XP", 12.5f, "good", true);

        ShowMessage(LocalizationManager.GetTranslation("next quota info") + ": $" + nextQuota.ToString(), 5, "normal", false);
    }

    public void LastDayWarning()
    {
        if (!HasStateAuthority)
        {
            return;
        }

        // While a minigame is active or the game is paused, the warning is dropped rather than
        // deferred.
        if (minigameActive || characterController.pause)
        {
            return;
        }

        musicSfxSource.PlayOneShot(lastDayWarningClip, 0.5f);
        ShowMessage(LocalizationManager.GetTranslation("last day warning") + " ($" + WM.quotaManager.currentQuota.ToString() + "/" + WM.quotaManager.requiredQuota.ToString() + ")", 5, "bad", true);
    }

    public void SetPosessionInfo(PosessionTrigger trigger)
    {
        // A null trigger clears both the stored possession and the possession UI.
        infoTrigger = trigger;

        if (infoTrigger !=  null)
        {
            currentPosessionInfo = infoTrigger.possesion;
            posessionUI.RegisterNewPosession();
        }
        else
        {
            currentPosessionInfo = null;
            posessionUI.ClearPosession();
        }
    }

    public void EnteredPosessionTrigger(PosessionTrigger trigger)
    {
        // For an unavailable location the player is shown a message and moved to its respawn
        // point, and the trigger is never added to currentTriggers.
        if (trigger.possesion.unavailable)
        {
            ShowMessage(LocalizationManager.GetTranslation("location unavailable in demo"), 3.5f);

            SetPlayerPosition(trigger.possesion.playerRespawnPosition.position, trigger.possesion.playerRespawnPosition.eulerAngles);
        }
        else
        {
            // Triggers are stored without duplicates, so entering the same trigger twice needs
            // only one exit.
            if (!currentTriggers.Contains(trigger))
            {
                currentTriggers.Add(trigger);
            }

            // Music restarts only when the possession changes, so overlapping triggers of the same
            // possession do not restart it.
            if (currentPosession != trigger.possesion)
            {
                currentPosession = trigger.possesion;
                currentPosessionNumber = trigger.possesion.posessionNumber;

                WM.musicManager.PlaySuspense(trigger.customMusicSource);
            }
        }
    }

    public void ExitedPosessionTrigger(PosessionTrigger trigger)
    {
        if (currentTriggers.Contains(trigger))
        {
            currentTriggers.Remove(trigger);
        }

        // With overlapping triggers, leaving one keeps the possession and music; both are cleared
        // only when the last trigger is left.
        if (currentTriggers.Count <= 0)
        {
            currentPosession = null;
            currentPosessionNumber = "";

            WM.musicManager.StopMusic();
        }
    }

    public void LedgeClimbing()
    {
        // Requires jump held while airborne and outside the 1.5-second retry delay; releasing jump
        // or landing resets jumpingTimer.
        if (characterController.jump == true && characterController.isGrounded == false && ledgeJumpDelay == false)
        {
            jumpingTimer += Time.deltaTime;

            // Sensors are pulsed only after 0.15 seconds of airborne jump, and the vault needs a
            // Fence-tagged nearest detection, a clear high sensor and no attack in progress.
            if (jumpingTimer > 0.15f)
            {
                lowLedgeSensor.Pulse();
                highLedgeSensor.Pulse();

                if (lowLedgeSensor.Detections.Count > 0 && lowLedgeSensor.GetNearestDetection().tag == "Fence" && highLedgeSensor.IsObstructed == false && weaponManager.attacking == false)
                {
                    // Set before the angle test, so a failed angle check still blocks new attempts
                    // for 1.5 seconds.
                    ledgeJumpDelay = true;

                    // An angle over 155 degrees between the player's forward and the hit normal
                    // means the player faces the fence almost head-on, since the normal points
                    // back toward the player.
                    if (Vector3.Angle(transform.forward, lowLedgeSensor.GetDetectionRayHit(lowLedgeSensor.GetNearestDetection()).Normal) > 155 && ledgeJumpActive == false)
                    {
                        DrainStamina(25, true);

                        myRigidbody.velocity = Vector3.zero;

                        characterController.movement.velocity = new Vector3(0, 1, 0);
                        characterController.movement.ApplyForce(transform.up * 2, ForceMode.Impulse);

                        ledgeJumpActive = true;

                        weaponManager.ActivateHand();

                        PlayCustomCamAnim("LedgeClimbCam");
                        RPC_PlayCustomAnimation("ClimbFence", 0.85f);
                    }
                }
            }
        }
        else
        {
            jumpingTimer = 0;
        }

        // During the climb the player is pushed upward while the low sensor still detects
        // something, for at most one second; after that, upward velocity is zeroed and
        // ledgeJumpOff accumulates.
        if (ledgeJumpActive == true)
        {
            characterController.PauseMovement(0);

            lowLedgeSensor.Pulse();

            ledgeObstructedTimer += Time.deltaTime;

            if (lowLedgeSensor.GetNearestDetection() != null && ledgeObstructedTimer < 1)
            {
                characterController.movement.ApplyForce(transform.up * 30 * Time.deltaTime, ForceMode.VelocityChange);
            }
            else
            {
                ledgeJumpOff += Time.deltaTime;

                characterController.movement.velocity = Vector3.zero;
            }

            // Once ledgeJumpOff passes 0.1 seconds, the player is thrown up and forward over the
            // ledge, the climb timers reset and the current inventory slot is reactivated.
            if (ledgeJumpOff > 0.1f)
            {
                RPC_LedgeJumpSound();

                characterController.PauseMovement(-0.25f);

                characterMovement.ApplyForce(transform.up * 1.55f, ForceMode.Impulse);
                characterMovement.ApplyForce(transform.forward * 5.75f, ForceMode.Impulse);

                ledgeObstructedTimer = 0;
                ledgeJumpOff = 0;

                inventory.ActivateCurrentSlot();

                ledgeJumpActive = false;
            }
        }

        // Clears the retry delay after 1.5 seconds, whatever the climb outcome.
        if (ledgeJumpDelay == true)
        {
            ledgeJumpDelayTimer += Time.deltaTime;

            if (ledgeJumpDelayTimer > 1.5f)
            {
                ledgeJumpDelayTimer = 0;
                ledgeJumpDelay = false;
            }
        }
    }

    public void DrainStamina(float force, bool impulse = false)
    {
        // Any drain pauses regeneration and sets a 0.5-second regeneration delay.
        staminaRegenDelay = true;
        staminaRegenTimer = 0.5f;

        // Without impulse, force is a rate per second: force 10 over a 0.02-second frame removes
        // 0.2 stamina. With impulse the full amount is removed at once. Stamina is not clamped
        // here.
        if (impulse == false)
        {
            currentStamina -= Time.deltaTime * force;
        }
        else
        {
            currentStamina -= force;
        }
    }

    public void Dodge()
    {
        // Dodging needs the player grounded, not crouching, not on cooldown or stamina cooldown,
        // and at least 2 seconds into playtime.
        if (isDodging == false && dodgeCooldown == false && !crouching && inAir == false && playtime >= 2 && staminaCooldown == false)
        {
            // Triggers only for backward input (negative z move direction) while moving at 0.25 or
            // more.
            if (myRigidbody.velocity.magnitude >= 0.25f && characterController.moveDirection.z < 0)
            {
                DrainStamina(25, true);

                dodgeCooldown = true;
                dodgeCooldownTimer = dodgeCooldownTime;

                sfxSource.PlayOneShot(dodgeClips[Random.Range(0, dodgeClips.Count)]);

                isDodging = true;
                dodgeTimer = 0;

                // The backward input is turned into a direction relative to the camera, so the
                // dodge follows the view.
                dodgeDirection = ECM.Common.Extensions.relativeTo(characterController.moveDirection, cameraTransform, true);
            }
        }
    }

    public void CreateChatMessage(string txt, Color32 color)
    {
        // Clones the template into the same parent and activates the clone; SetAsFirstSibling puts
        // the newest line first in the hierarchy.
        GameObject obj = Instantiate(chatMessageObj, chatMessageObj.transform.parent);
        obj.GetComponentInChildren<TextMeshProUGUI>(true).text = txt;
        obj.GetComponentInChildren<TextMeshProUGUI>(true).color = color;
        obj.transform.SetAsFirstSibling();
        obj.SetActive(true);
    }

    public void SpawnDiedMessage(string nickname)
    {
        CreateChatMessage(nickname + " " + LocalizationManager.GetTranslation("has died"), leftColor);
    }

    public void SpawnJoinedMessage(string nickname)
    {
        CreateChatMessage(nickname + " " + LocalizationManager.GetTranslation("has joined game"), joinedColor);
    }

    public void SpawnLeftMessage(string nickname)
    {
        CreateChatMessage(nickname + " " + LocalizationManager.GetTranslation("has left game"), leftColor);
    }
    
    #region Chat Commands

    //Spawn message
    public void SpawnChatMessage(string _nickname, string content, string vipIcon = "")
    {
        // Empty content is ignored, and only the owning peer builds a chat line.
        if (content == "" || !HasStateAuthority)
        {
            return;
        }

        // The prefix starts with the VIP sprite tag, or with nothing when the icon is null.
        string prefix = vipIcon ?? "";

        // A line whose nickname matches this player gets the player's own colour and a translated
        // "[you]" tag.
        if (_nickname == nickname)
        {
            prefix += "<color=#" + ColorUtility.ToHtmlStringRGBA(myNickColor) + ">[" + LocalizationManager.GetTranslation("you") + "] ";
        }
        else
        {
            prefix += "<color=#" + ColorUtility.ToHtmlStringRGBA(othersColor) + ">";
        }

        prefix += _nickname + "</color>";

        string txt = "";
        // An empty nickname marks a system line, so the coloured prefix is dropped and only the
        // content is shown.
        if (_nickname != "")
        {
            txt = prefix + ": " + content;
        }
        else
        {
            txt = content;
        }

        CreateChatMessage(txt, Color.white);
    }

    public void SendChat()
    {
        if (HasStateAuthority)
        {
            // An exact "/scores" is handled locally and never broadcast; it lists each assigned
            // player's score and the goal, and shows nothing when no competition is active.
            if (chatField.text == "/scores")
            {
                chatField.text = "";

                if (PVP_Scoreboard.Instance && PVP_Scoreboard.Instance.competitionActive)
                {
                    foreach (PVP_PlayerScore score in PVP_Scoreboard.Instance.competitionPlayerScores)
                    {
                        if (score.assignedPlayer != null)
                        {
                            SpawnChatMessage("", score.assignedPlayer.nickname + "; " + LocalizationManager.GetTranslation("score") + ": " + score.playerScore.ToString(), "");
                        }
                    }

                    SpawnChatMessage("", LocalizationManager.GetTranslation("required score") + ": " + PVP_Scoreboard.Instance.competitionModeButton.scoreGoal.ToString(), "");
                }
            }
            else
            {
                string vipIcon = "";
                if (this.vipIcon >= 0)
                {
                    // Turns the VIP icon index into a sprite tag, which is sent with the text to
                    // every peer through the world manager's RPC.
                    vipIcon = "<sprite=" + this.vipIcon.ToString() + ">";
                }

                WM.RPC_SpawnChatMessage(nickname, chatField.text, vipIcon);
            }

            // Chat input is released after either branch.
            BlockPlayerChat(false);
        }
    }

    #endregion

    #region Auxiliary

    [Rpc]
    public void RPC_ActivateInvisibility(bool tru, float time = 60)
    {
        // The timer is set even when turning invisibility off.
        invisibilityTimer = time;
        isInvisible = tru;

        if (isInvisible)
        {
            sfxSource.PlayOneShot(enableInvisibleClip, 0.4f);

            if (HasStateAuthority)
            {
                ShowMessage(LocalizationManager.GetTranslation("invisibility activated"), 3.5f, "good");
            }

            // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts skip the invisible
            // player.
            gameObject.layer = 2;   //Ignore raycast

            foreach (SkinnedMeshRenderer rend in handRenderers)
            {
                rend.enabled = false;
            }

            // Uses the characterMeshes array cached by the last ShowOrHideCharacter call.
            foreach (SkinnedMeshRenderer rend in characterMeshes)
            {
                rend.enabled = false;
            }
        }
        else
        {
            sfxSource.PlayOneShot(disableInvisibleClip, 0.4f);

            gameObject.layer = 7;   //FPP player

            foreach (SkinnedMeshRenderer rend in handRenderers)
            {
                rend.enabled = true;
            }

            foreach (SkinnedMeshRenderer rend in characterMeshes)
            {
                rend.enabled = true;
            }

            if (HasStateAuthority)
            {
                // When invisibility ends, the owning peer hides its own body again while keeping
                // the renderers in characterRenderersToKeep.
                ShowOrHideCharacter(false);
                ShowMessage(LocalizationManager.GetTranslation("invisibility deactivated"), 3.5f);
            }
        }
    }

    public void ShowOrHideCharacter(bool show)
    {
        // Renderers are queried again on each call, including inactive children, so parts added by
        // customization are covered.
        allRenderers = characterAnimator.GetComponentsInChildren<MeshRenderer>(true);
        characterMeshes = characterAnimator.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        foreach (SkinnedMeshRenderer rend in characterMeshes)
        {
            rend.updateWhenOffscreen = true;
        }

        if (show)
        {
            foreach (MeshRenderer rend in allRenderers)
            {
                rend.enabled = true;
            }

            foreach (SkinnedMeshRenderer rend in characterMeshes)
            {
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                rend.enabled = true;
            }

            if (HasStateAuthority)
            {
                characterOriRotation = Vector3.zero;
                characterHolder.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
            foreach (MeshRenderer rend in allRenderers)
            {
                rend.enabled = false;
            }

            foreach (SkinnedMeshRenderer rend in characterMeshes)
            {
                rend.enabled = false;
            }

            // When hiding, the renderers in characterRenderersToKeep stay visible but cast no
            // shadow.
            foreach (SkinnedMeshRenderer rend in characterRenderersToKeep)
            {
                rend.enabled = true;
                rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }

            if (HasStateAuthority)
            {
                // For the owner, hiding tilts the character 5 degrees and moves its holder 0.4
                // back and 0.1 up; showing restores zero.
                characterOriRotation = new Vector3(-5, 0, 0);
                characterHolder.transform.localPosition = new Vector3(0, 0.1f, -0.4f);
            }
        }
    }

    public void GetAllLights()
    {
        enviro = WM.enviro;

        allLights.Clear();
        // Rebuilds the list from every Light in the scene, inactive ones included, skipping any in
        // lightsIgnore.
        Light[] lits = FindObjectsOfType<Light>(true);
        foreach (Light lit in lits)
        {
            if (lightsIgnore.Contains(lit))
            {
                continue;
            }

            allLights.Add(lit);
        }
    }

    #endregion

    #region Messages

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_SetChased()
    {
        // Each call restarts the chased timer, so repeated calls keep the player flagged.
        isChased = true;
        chasedTimer = 0;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_SetHeardBySomething(bool show_ear = false, float fill = 0)
    {
        // When the difficulty preset disables visibility hints, nothing is set.
        if (WM.difficultyManager.GetCurrentPreset().disableVisibilityHint)
        {
            return;
        }

        isHeardBySomething = true;
        heardBySmthTimer = 0;

        showEar = show_ear;
        if (showEar)
        {
            // Only the upper bound is clamped, so 1.4 becomes 1; when show_ear is false, hearFill
            // keeps its previous value.
            if (fill > 1)
            {
                fill = 1;
            }

            hearFill = fill;
        }
    }

    #endregion
}

/*
 * Runs the local player's startup and the saving, loading and resetting of progress. Start splits
 * on state authority: the owning client turns on camera, input, physics and UI, while remote
 * copies are shown, highlighted and made kinematic, and both then register with the radar and ask
 * WorldManager to recheck players. GameLoaded runs next for the owner, called from Start only when
 * no LoadManager-tagged object exists. Player data goes through an Easy Save cache
 * (ES3.Location.Cache) that is written to disk by ES3.StoreCachedFile at the end of SavePlayer and
 * ResetPlayer, while world XP goes to its own rewards file. Shared world state is saved or reset
 * only on the shared-mode master client or in single player.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InsaneSystems.Radar;
using System.Linq;
using Rewired;
using ECM.Components;
using Photon.Voice.Unity;
using Steamworks;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System;
using Random = UnityEngine.Random;
using ES3Internal;

public partial class FPP_Player : NetworkBehaviour
{
    /// <summary>
    /// Runs once per spawned player object, on the owner's copy and on every remote copy, and picks
    /// the setup branch from state authority.
    /// </summary>
    private void Start()
    {
        // Most methods in this file read WM, so they depend on Start having run first.
        WM = WorldManager.Instance;
        // The fade overlay starts fully opaque, and GameLoaded later plays fadeUI.
        fadeUI.GetComponent<CanvasGroup>().alpha = 1;

        hasStateAuthority = HasStateAuthority;
        // Reads an int from PlayerPrefs under this key and acts only when it equals 1 and
        // WorldManager's fakeHour is off. The int overload of Random.Range excludes its maximum,
        // so randomDeathTimer falls between 60 and 179.
        if (PlayerPrefs.GetInt("r7x2m8v1qe") == 1 && !WM.fakeHour)
        {
            sailingSeas = true;
            randomDeathTimer = Random.Range(60, 180);
        }

        if (hasStateAuthority)
        {
            CursorLockManager.Instance.LockCursor(true);

            networkManager = NetworkManager.Instance;

            // Rewired player 0 is the single local input profile used by the owner.
            rewiredPlayer = ReInput.players.GetPlayer(0);

            // Without Steam the nickname is "Player" plus a number from 1000 to 9998, because the
            // upper bound is exclusive.
            if (!SteamManager.Initialized)
            {
                nickname = "Player" + Random.Range(1000, 9999).ToString();
            }
            else
            {
                nickname = SteamFriends.GetPersonaName();
            }

            cameraObject.SetActive(true);
            mainCanvas.gameObject.SetActive(false);
            ownerThings.SetActive(true);
            chatCanvas.SetActive(true);
            pauseMainObj.SetActive(true);

            characterController.restoreVelocityOnResume = false;
            characterMovement.enabled = true;
            characterController.enabled = true;

            // Multiplies the current sensor length once per Start. For example, a length of 3 with
            // a multiplier of 1.5 becomes 4.5.
            inventory.itemPlacementSensor.Length *= WM.placementSensorMultiplier;
            recorder = networkManager.GetComponentInChildren<Recorder>();
            // The owner's own highlight is off, and remote copies turn theirs on below.
            playerHighlight.enabled = false;

            playerNickObj.SetActive(false);
            transform.tag = "Player";

            // Only the owner's copy is simulated by local physics. Remote copies are set kinematic
            // further down, so forces on this client don't move them.
            myRigidbody.isKinematic = false;

            gameObject.GetComponent<MinimapRadar.MRPlayer>().enabled = true;

            // Hides the owner's own body, while the remote branch shows it.
            ShowOrHideCharacter(false);

            if (!GameObject.FindGameObjectWithTag("LoadManager")) { GameLoaded(); }

            // isHost is set only on the owner's copy and only for the shared-mode master client or
            // in single player.
            if (Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
            {
                isHost = true;
            }
        }
        else
        {
            ShowOrHideCharacter(true);

            transform.tag = "OtherPlayer";
            playerHighlight.enabled = true;

            myRigidbody.isKinematic = true;

            otherPlayerIcon.gameObject.SetActive(true);
            // A wide spread on remote players' sound source changes how their sounds pan spatially
            // for the listener.
            sfxSource.spread = 100;

            // Removes MouseLook from remote copies so this client's mouse input can't rotate them.
            Destroy(gameObject.GetComponent<MouseLook>());
        }

        playerCollider = GetComponent<CapsuleCollider>();

        radarObj = gameObject.GetComponent<RadarObject>();
        radarObj.enabled = true;

        // Runs for every copy once its tag and radar object are set.
        WM.CheckAllPlayers();
    }

    /// <summary>
    /// Sets the fee, fades in the UI and, on the master client, makes sure a master-client checker
    /// exists.
    /// </summary>
    public void GameLoaded()
    {
        if (Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
        {
            // The fee scales with active players. For example, 3 players give 25 * 3 = 75.
            WM.hospitalBill = 25 * Runner.ActivePlayers.Count();         
        }

        InitManagers();

        GetAllLights();

        fadeUI.Play();

        mainCanvas.gameObject.SetActive(true);

        // Spawns a checker only when none tagged MasterClientChecker exists and this client is the
        // shared-mode master, so repeated calls don't add duplicates.
        if (!GameObject.FindGameObjectWithTag("MasterClientChecker"))
        {
            if (Runner.IsSharedModeMasterClient) { Runner.Spawn(masterClientChecker); }
        }
        StartCoroutine(ActivateWaitForOthers());
    }

    /// <summary>
    /// Only waits 5 seconds and then ends.
    /// </summary>
    public IEnumerator ActivateWaitForOthers()
    {
        yield return new WaitForSeconds(5);
    }

    public void PlayMarkSound()
    {
        // Pitch is reset first because sfxSource is shared, so the mark clip plays at normal
        // speed.
        sfxSource.pitch = 1;
        sfxSource.PlayOneShot(markClip);
    }

    public void ActivateUnstucking()
    {
        // A dead player gets a message and the unstuck request is cleared instead of started.
        if(isDead)
        {
            ShowMessage(I2.Loc.LocalizationManager.GetTranslation("you are dead"), 3.5f, "normal", true);
            unstuckingActive = false;
            return;
        } 

        // Stores the position at the moment of the request and raises unstuckingActive. The
        // 5-second wait appears here only in the message text.
        stuckPosition = transform.position;
        ShowMessage(I2.Loc.LocalizationManager.GetTranslation("you will be unstuck in 5 seconds"), 3.5f, "normal", true);
        unstuckingActive = true;
    }

    /// <summary>
    /// Fusion RPC: the bush sound plays on each client's copy, but the bushNoise flag and its
    /// bushNoiseOff counter are set only on the copy with state authority.
    /// </summary>
    [Rpc]
    public void RPC_PlayBushSound()
    {
        // Picks one clip at random from the whole list, since the int Random.Range excludes Count,
        // and plays it at half volume.
        sfxSource.PlayOneShot(bushMoveClips[Random.Range(0, bushMoveClips.Count)], 0.5f);

        if (HasStateAuthority)
        {
            bushNoise = true;
            bushNoiseOff = 0;
        }
    }

    public void BushSound()
    {
        // A sound is sent only when speed is above 2 and the player isn't crouching, so slow or
        // crouched movement through bushes stays silent.
        if (rigidVelocity > 2 && !crouching) { RPC_PlayBushSound(); } 
    }
    #region Player Data
    /// <summary>
    /// Writes the counters into the Easy Save cache only; nothing reaches disk until
    /// ES3.StoreCachedFile runs, as it does at the end of SavePlayer.
    /// </summary>
    public void SaveStats()
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);
        ES3.Save("ItemsStolen", WM.stolenItems, secureSettings);
        ES3.Save("VIPItemsStolen", WM.stolenVIPItems, secureSettings);
        ES3.Save("SkillsLearned", WM.skillsLearned, secureSettings);
        ES3.Save("ItemListsCompleted", WM.itemListsCompleted, secureSettings);
        ES3.Save("JobsCompleted", WM.jobsCompleted, secureSettings);
        ES3.Save("ChallengesCompleted", WM.challengesCompleted, secureSettings);
        ES3.Save("BlowtorchLocksOpened", WM.blowtorchLocksOpened, secureSettings);
        ES3.Save("JewelryInspected", WM.inspectedJewelry, secureSettings);
        ES3.Save("SmeltedGoldBars", WM.smeltedGoldBars, secureSettings);
        ES3.Save("PoliceCalledTimes", WM.policeCalledTimes, secureSettings);
        ES3.Save("CompetitionVictories", WM.competitionVictories, secureSettings);
    }

    /// <summary>
    /// Each current WorldManager value is passed as the default, so a missing key leaves that
    /// counter unchanged instead of zeroing it.
    /// </summary>
    public void LoadStats()
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);
        WM.stolenItems = ES3.Load("ItemsStolen", WM.stolenItems, secureSettings);
        WM.stolenVIPItems = ES3.Load("VIPItemsStolen", WM.stolenVIPItems, secureSettings);
        WM.skillsLearned = ES3.Load("SkillsLearned", WM.skillsLearned, secureSettings);
        WM.itemListsCompleted = ES3.Load("ItemListsCompleted", WM.itemListsCompleted, secureSettings);
        WM.jobsCompleted = ES3.Load("JobsCompleted", WM.jobsCompleted, secureSettings);
        WM.challengesCompleted = ES3.Load("ChallengesCompleted", WM.challengesCompleted, secureSettings);
        WM.blowtorchLocksOpened = ES3.Load("BlowtorchLocksOpened", WM.blowtorchLocksOpened, secureSettings);
        WM.inspectedJewelry = ES3.Load("JewelryInspected", WM.inspectedJewelry, secureSettings);
        WM.smeltedGoldBars = ES3.Load("SmeltedGoldBars", WM.smeltedGoldBars, secureSettings);
        WM.policeCalledTimes = ES3.Load("PoliceCalledTimes", WM.policeCalledTimes, secureSettings);
        WM.competitionVictories = ES3.Load("CompetitionVictories", WM.competitionVictories, secureSettings);
    }

    /// <summary>
    /// Zeroes the stat counters in the cache but writes SkillsLearned from WorldManager's current
    /// value and leaves CompetitionVictories as stored.
    /// </summary>
    public void ResetStats()
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);
        ES3.Save("ItemsStolen", 0, secureSettings);
        ES3.Save("VIPItemsStolen", 0, secureSettings);
        ES3.Save("ItemListsCompleted", 0, secureSettings);
        ES3.Save("JobsCompleted", 0, secureSettings);
        ES3.Save("ChallengesCompleted", 0, secureSettings);
        ES3.Save("BlowtorchLocksOpened", 0, secureSettings);
        ES3.Save("PoliceCalledTimes", 0, secureSettings);
        ES3.Save("SmeltedGoldBars", 0, secureSettings);
        ES3.Save("JewelryInspected", 0, secureSettings);
        ES3.Save("SkillsLearned", WM.skillsLearned, secureSettings);
    }

    /// <summary>
    /// Resets player and run state after a quota outcome. Health and armor depend on victory, and
    /// the shared world reset runs only on the master client or in single player.
    /// </summary>
    public void ResetPlayer(bool victory = false)
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);

        // Health is stored as damage taken, so 0 means full health.
        damage = 0;
        ES3.Save("Health", 0, secureSettings);

        // On failure, armor is dropped. In a game mode that loses everything, level, experience,
        // skill points, skills and abilities also go back to their defaults.
        if (!victory)
        {
            ES3.Save("HasArmor", false, secureSettings);

            if (WM.gameModes.GetGameMode().loseEverythingOnQuotaFail)
            {
                skillManager.currentLevel = 1;
                skillManager.currentExperience = 0;
                skillManager.nextLevelExperience = 25;
                skillManager.skillPoints = 0;
                WM.skillsLearned = 0;

                foreach (Skill skill in skillManager.skills)
                {
                    skill.isLearned = skill.defaultLearnedState;
                }

                abilitiesManager.ResetAbilities();
            }
        }
        else
        {
            // On victory, the current armor state carries over.
            ES3.Save("ArmorHealth", armorHealth, secureSettings);
            ES3.Save("HasArmor", hasArmor, secureSettings);
        }

        // Runs after skillsLearned may have been set to 0 above, so a full loss saves
        // SkillsLearned as 0.
        ResetStats();
        skillManager.SaveSkills();

        if (Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
        {
            ES3.Save("CurrentDay", 1, secureSettings);
            ES3.Save("TotalPlaytime", 0f, secureSettings);
            ES3.Save("TotalCreditsMade", 0, secureSettings);

            foreach (Location loc in WM.locations)
            {
                // Locations with an empty securityPref are skipped, and every other one gets its
                // key set to false.
                if (loc.securityPref != "")
                {
                    ES3.Save(loc.securityPref, false, secureSettings);
                }
            }

            ES3.Save("FailureSequence", !victory, secureSettings);
            ES3.Save("VictorySequence", victory, secureSettings);

            // Removes every picked-item key listed in WorldManager, then the list itself and the
            // lost-tools list, so a fresh run starts with none of them.
            foreach (string str in WM.pickedItemPrefsToReset)
            {
                if (ES3.KeyExists(str, secureSettings))
                {
                    ES3.DeleteKey(str, secureSettings);
                }
            }

            if (ES3.KeyExists("PickedItemsList", secureSettings))
            {
                ES3.DeleteKey("PickedItemsList", secureSettings);
            }

            if (ES3.KeyExists("LostTools", secureSettings))
            {
                ES3.DeleteKey("LostTools", secureSettings);
            }

            foreach (GameObject go in GameObject.FindGameObjectsWithTag("PosessionScript"))
            {
                Posession pos = go.GetComponent<Posession>();
                pos.ResetEverything();
                pos.SavePrefs();
            }

            Computer.Instance.requests.ResetRequests();
            Computer.Instance.RestockItems();

            WM.bonusManager.ResetBonuses();

            // Objects collected here are handed to the truck saver below.
            List<GameObject> appearLostTruck = new List<GameObject>();

            GameObject[] pickupables = GameObject.FindGameObjectsWithTag("Pickupable");
            GameObject[] furniture = GameObject.FindGameObjectsWithTag("Furniture");

            // On failure, every pickupable (and, in lose-everything modes, every furniture object)
            // goes to the truck list, and the inventory is emptied.
            if (!victory)
            {
                foreach (GameObject go in pickupables)
                {
                    appearLostTruck.Add(go);
                }

                inventory.ClearSlots();

                if (WM.gameModes.GetGameMode().loseEverythingOnQuotaFail)
                {
                    foreach (GameObject go in furniture)
                    {
                        appearLostTruck.Add(go);
                    }
                }
            }

            // World XP is saved before the challenge, cooldown and furniture resets below.
            SaveWorldXP();

            WM.challengesManager.ResetChallenges();

            WM.ResetLocationCooldowns();

            WM.furnitureManager.ResetFurniture();

            if (WM.truckItemsSaver != null)
            {
                WM.truckItemsSaver.SaveTruckObjects(appearLostTruck);
            }

            if (WM.sceneSaver != null)
            {
                // Copies the truck list and adds whatever the truck sensor currently detects, so
                // the scene saver stores both sets.
                List<GameObject> saveOnReset = new List<GameObject>(appearLostTruck);

                if (WM.truckItemsSaver != null)
                {
                    List<GameObject> detectedItems = WM.truckItemsSaver.sensor.GetDetections();

                    foreach (GameObject go in detectedItems)
                    {
                        saveOnReset.Add(go);
                    }
                }

                WM.sceneSaver.SaveSceneStuff(saveOnReset);
            }

            // Minimum money after a reset. For example, 500 starting cash plus 200 in refund
            // chests gives 700, or 1200 when the start-cash reward is unlocked.
            int refundedAmount = GetStartingCash() + WM.furnitureManager.GetRefundChestItemsValue();


            // With the keep-credits reward or a victory, team money never drops: it stays at
            // sharedMoneySecured unless that is below refundedAmount, which then replaces it.
            if (WM.victoryManager.CheckIfRewardUnlocked("keepCreditsReward") || victory)
            {           

                if (WM.sharedMoneySecured < refundedAmount)
                {
                    WM.sharedMoneySecured = refundedAmount;
                }
                ES3.Save("TeamMoney", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.sharedMoneySecured), secureSettings);
            }
            else
            {

                if (WM.gameModes.GetGameMode().loseEverythingOnQuotaFail)
                {
                    ES3.Save("TeamMoney", refundedAmount, secureSettings);
                }
                else
                {
                    // Keeps 75% of money plus chest value, but never less than refundedAmount. For
                    // example, with 2000 money and 400 in chests: 2400 * 0.75 = 1800, which is
                    // above 900, so ShowLostCredits is true. With 200 money: 600 * 0.75 = 450,
                    // which is below 900, so 900 is saved and ShowLostCredits is false.
                    float refundedChestsValuePart = ((float)WM.sharedMoneySecured + (float)WM.furnitureManager.GetRefundChestItemsValue()) * 0.75f;

                    if (refundedChestsValuePart < refundedAmount)
                    {
                        refundedChestsValuePart = refundedAmount;
                        ES3.Save("ShowLostCredits", false, secureSettings);
                    }
                    else
                    {
                        ES3.Save("ShowLostCredits", true, secureSettings);
                    }

                    ES3.Save("TeamMoney", Mathf.RoundToInt(refundedChestsValuePart), secureSettings);
                }
            }

            // Starts a new run at quota 0, tier 1 and 3 days, with difficulty unlocked.
            ES3.Save("Quota", 0, secureSettings);
            ES3.Save("Tier", 1, secureSettings);
            ES3.Save("RemainingDebt", WM.quotaManager.CalculateRemainingDebt(), secureSettings);
            ES3.Save("HotItem", WM.quotaManager.currentHotItem, secureSettings);
            ES3.Save("DaysLeft", 3, secureSettings);
            ES3.Save("Difficulty", WM.difficultyManager.currentPreset, secureSettings);
            ES3.Save("DifficultyLocked", false, secureSettings);
        }
        else if (!victory)
        {
            inventory.ClearSlots();
        }

        weaponManager.SaveAmmo();
        abilitiesManager.ResetCooldowns(false, true);

        abilitiesManager.SaveAbilities();
        inventory.SaveSlots();

        // Flushes every cached write above to disk in one step.
        ES3.StoreCachedFile();
    }
    /// <summary>
    /// Writes to the separate world rewards file, not the cache. XP values are rounded to whole
    /// numbers but stored as floats, so 12.6 is saved as 13. Exceptions are logged and not
    /// rethrown.
    /// </summary>
    public void SaveWorldXP()
    {
        try
        {
            ES3Settings backupSettings = new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME);
            ES3.Save("WorldLevel", WM.worldLevel, backupSettings);
            ES3.Save("WorldXP", (float)Mathf.RoundToInt(WM.currentWorldXP), backupSettings);
            ES3.Save("NextWorldXP", (float)Mathf.RoundToInt(WM.nextWorldLevelXP), backupSettings);
            ES3.Save("GainedWorldXP", (float)Mathf.RoundToInt(WM.gainedWorldXP), backupSettings);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Missing keys fall back to level 1, 0 XP and 50 XP for the next level.
    /// </summary>
    public void LoadWorldXP()
    {
        ES3Settings backupSettings = new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME);
        WM.worldLevel = ES3.Load("WorldLevel", 1, backupSettings);
        WM.currentWorldXP = ES3.Load("WorldXP", 0f, backupSettings);
        WM.nextWorldLevelXP = ES3.Load("NextWorldXP", 50f, backupSettings);
        WM.gainedWorldXP = ES3.Load("GainedWorldXP", 0f, backupSettings);
    }

    /// <summary>
    /// Runs only when lost tools are tracked and no scene saver exists. It records the ES3 prefab
    /// id of each pickupable that is a non-loot item, has no save pref, was dropped by a player,
    /// carries an ES3Prefab, and isn't inside the truck sensor. Any exception stops the scan and is
    /// logged.
    /// </summary>
    public void GetLostTools()
    {
        if (WM.checkLostTools && WM.sceneSaver == null)
        {
            try
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("Pickupable"))
                {
                    if (go.GetComponent<Pickupable>().assignedItem != null)
                    {
                        if (go.GetComponent<Pickupable>().assignedItem.isLoot == false)
                        {
                            if (go.GetComponent<Pickupable>().pickupSavePref == "")
                            {
                                if (go.GetComponent<Pickupable>().droppedByPlayer)
                                {
                                    if (go.GetComponent<ES3Prefab>())
                                    {
                                        if (WM.truckItemsSaver == null || !WM.truckItemsSaver.sensor.Detections.Contains(go.gameObject))
                                        {
                                            WM.lostTools.Add(go.GetComponent<ES3Prefab>().prefabId.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("There was an issue getting lost tools: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Saves the player's own data on every client. Shared world data is added only on the master
    /// client or in single player, unless blockMasterClientSave is true, and everything is flushed
    /// at the end.
    /// </summary>
    public void SavePlayer(bool blockMasterClientSave = false)
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);
        ES3.Save("Health", damage, secureSettings);
        ES3.Save("ArmorHealth", armorHealth, secureSettings);
        ES3.Save("HasArmor", hasArmor, secureSettings);
        ES3.Save("VIP_Icon", vipIcon, secureSettings);
        ES3.Save("WalkAnimType", walkAnimType, secureSettings);
        ES3.Save("RunAnimType", runAnimType, secureSettings);

        skillManager.SaveSkills();
        SaveStats();

        if (!blockMasterClientSave)
        {
            if (Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
            {
                SaveWorldXP();
                GetLostTools();
                // The secured values are converted to int or float before saving, so the file
                // stores plain numbers.
                ES3.Save("TeamMoney", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.sharedMoneySecured), secureSettings);
                ES3.Save("Quota", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.quotaManager.currentQuotaSecured), secureSettings);
                ES3.Save("HotItem", WM.quotaManager.currentHotItem, secureSettings);
                ES3.Save("RemainingDebt", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.quotaManager.remainingDebtSecured), secureSettings);
                ES3.Save("Tier", WM.quotaManager.currentTier, secureSettings);
                ES3.Save("TotalPlaytime", Unity.VisualScripting.ConversionUtility.ConvertTo<float>(WM.totalPlaytimeSecured), secureSettings);
                ES3.Save("TotalCreditsMade", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.totalCreditsMadeSecured), secureSettings);
                ES3.Save("DaysLeft", Unity.VisualScripting.ConversionUtility.ConvertTo<int>(WM.quotaManager.daysRemainingSecured), secureSettings);
                ES3.Save("Difficulty", WM.difficultyManager.currentPreset, secureSettings);
                ES3.Save("DifficultyLocked", WM.difficultyManager.difficultyLocked, secureSettings);
                ES3.Save("CurrentDay", WM.currentDay, secureSettings);
                ES3.Save("ExchangeAmount", WM.exchangeCreditsAmount, secureSettings);
                ES3.Save("ExchangeLimit", WM.exchangeCreditsLimit, secureSettings);

                // Saved after GetLostTools above, so tools found in this call are included.
                ES3.Save("PickedItemsList", WM.pickedItemPrefsToReset, secureSettings);
                ES3.Save("LostTools", WM.lostTools, secureSettings);

                foreach (GameObject go in GameObject.FindGameObjectsWithTag("PosessionScript"))
                {
                    Posession pos = go.GetComponent<Posession>();
                    pos.SavePrefs();
                }

                WM.bonusManager.SaveBonuses();
                WM.challengesManager.SaveChallenges();

                WM.furnitureManager.SaveFurniture();

                if (WM.tutorialJobs != null)
                {
                    WM.tutorialJobs.SaveTutorial();
                }

                if (WM.truckItemsSaver != null)
                {
                    WM.truckItemsSaver.SaveTruckObjects();
                }

                if (WM.sceneSaver != null)
                {
                    List<GameObject> saveWithSceneSaver = new List<GameObject>();

                    if (WM.truckItemsSaver != null)
                    {
                        // When there is no truck saver, the scene saver gets an empty list.
                        saveWithSceneSaver = WM.truckItemsSaver.sensor.GetDetections();
                    }

                    WM.sceneSaver.SaveSceneStuff(saveWithSceneSaver);
                }

            }
        }

        weaponManager.SaveAmmo();
        abilitiesManager.SaveAbilities();
        inventory.SaveSlots();
        // Runs before the flush so a UsedCheats flag goes out in the same write.
        PerformCheatCheck();
        ES3.StoreCachedFile();
        BackupManager.ClearCache();
    }

    /// <summary>
    /// Stops once UsedCheats is stored. Otherwise the PlayerPrefs counter increases on every call,
    /// and the process scan runs only when the counter reads 0, 3, 6 or 9, so at most four scans
    /// ever happen.
    /// </summary>
    public void PerformCheatCheck()
    {
        ES3Settings secureSettings = new ES3Settings(ES3.Location.Cache);
        if (!ES3.KeyExists("UsedCheats", secureSettings))
        {
            int checkCount = PlayerPrefs.GetInt("CheatCheck");

            switch (checkCount)
            {
                case 0:
                case 3:
                case 6:
                case 9:
                    if (IsCheatRunning())
                    {
                        ES3.Save("UsedCheats", true, secureSettings);
                    }                 
                    break;
            }
            checkCount++;
            PlayerPrefs.SetInt("CheatCheck", checkCount);
        }
    }

    /// <summary>
    /// Returns true at the first running process whose lowercased name matches one of the patterns.
    /// It returns false outside Windows and whenever listing or reading processes throws.
    /// </summary>
    public bool IsCheatRunning()
    {
        try
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                return false;
            }

            Process[] processes = Process.GetProcesses();
            foreach (Process process in processes)
            {
                // The first pattern needs both substrings in the same name, in any order.
                if (process.ProcessName.ToLower().Contains("cheat") && process.ProcessName.ToLower().Contains("engine"))
                {
                    UnityEngine.Debug.Log("Cheat engine is running");
                    return true;
                }

                if (process.ProcessName.ToLower().Contains("wandauxiliaryservice"))
                {
                    UnityEngine.Debug.Log("WeMod is running");
                    return true;
                }
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    public void CheckIfWorldRewardsSaveCorrupt()
    {
        try
        {
            if (ES3.FileExists(BackupManager.WORLD_REWARDS_FILE_NAME))
            {
                // The returned keys are ignored; the call only forces the file to be read, so an
                // unreadable file throws and is deleted in the catch.
                ES3.GetKeys(BackupManager.WORLD_REWARDS_FILE_NAME);
            }
        }
        catch
        {
            ES3.DeleteFile(BackupManager.WORLD_REWARDS_FILE_NAME);
            UnityEngine.Debug.LogError("Found issue with the world reward file - deleting it to prevent black screen");
        }
    }
    #endregion

    /// <summary>
    /// Returns 500, or 1000 when the startCashReward key exists in the world rewards file.
    /// </summary>
    public int GetStartingCash()
    {
        int startCash = 500;

        if (ES3.KeyExists("startCashReward", BackupManager.WORLD_REWARDS_FILE_NAME))
        {
            startCash += 500;
        }

        return startCash;
    }

    /// <summary>
    /// Adds to the current multipliers rather than setting them, so each call raises them again.
    /// The else-if means the second loot reward gives +0.2 instead of stacking with the first for
    /// +0.3.
    /// </summary>
    public void CheckRewardBonuses()
    {
        if (WM.victoryManager.CheckIfRewardUnlocked("lootValueReward2"))
        {
            WM.lootValueMultiSecured += 0.2f;
        }
        else if (WM.victoryManager.CheckIfRewardUnlocked("lootValueReward"))
        {
            WM.lootValueMultiSecured += 0.1f;
        }

        if (WM.victoryManager.CheckIfRewardUnlocked("jobValueReward"))
        {
            WM.jobValueMultiSecured += 0.5f;
        }

        if (WM.victoryManager.CheckIfRewardUnlocked("requestsValueReward"))
        {
            WM.requestsValueMultiSecured += 0.25f;
        }
    }
}

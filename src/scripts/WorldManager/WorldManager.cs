/*
 * Runs one scene's session: on start it reuses or creates a network manager, starting a
 * single-player runner if none exists. Update then polls until the scene manager is idle,
 * registers scene objects once, rejects a mismatched session version and runs the SpawnPlayer
 * coroutine. After spawning, the state-authority instance copies the secured money, playtime and
 * multiplier values into networked properties every frame. It also publishes the time of day that
 * other clients ease toward, and starts a 60-second return-home countdown when the hour reaches 6.
 * RPC methods broadcast messages, stats, money changes and scene loads, and most of them use the
 * localPlayer that SpawnPlayer assigns.
 */
using UnityEngine;
using Enviro;
using System.Collections;
using System.Collections.Generic;
using Fusion;
using System;
using System.Linq;
using System.Security.Cryptography;
using I2.Loc;
using UnityEngine.SceneManagement;
using HighlightPlus;

/// <summary>
/// Scene-level singleton reached through Instance; Awake overwrites the static reference, so the
/// most recently woken WorldManager is the one returned.
/// </summary>
public class WorldManager : NetworkBehaviour
{
    /// <summary>
    /// localPlayer is assigned by SpawnPlayer from the spawned prefab; most RPCs below dereference
    /// it without a check, so they expect the local player to exist when they arrive.
    /// </summary>
    [Header("References")]
    public FPP_Player localPlayer;
    /// <summary>
    /// Active while waiting to spawn and again after GameOver; SpawnPlayer and RPC_TriggerLoad
    /// switch it off.
    /// </summary>
    public GameObject lobbyCamera;
    public GameObject PlayerPrefab;
    public EnviroManager enviro;
    public Transform truckObj;
    /// <summary>
    /// Spawned by the master client at every spawn point other than the chosen one.
    /// </summary>
    public NetworkObject fakeTruckObj;
    public GameModes gameModes;
    public QuotaManager quotaManager;
    public DifficultyManager difficultyManager;
    public BonusesManager bonusManager;
    public CarManager carManager;
    public NetworkManager networkPrefab;
    public SaveTruckItems truckItemsSaver;
    public SaveSceneObjects sceneSaver;
    public LoadManager loadManager;
    public VictoryManager victoryManager;
    public PoliceManager policeManager;
    public MusicManager musicManager;
    public ChallengesManager challengesManager;
    public FurnitureManager furnitureManager;
    public TutorialJobs tutorialJobs;
    public GameSettings gameSettings;

    /// <summary>
    /// Set by CheckForNetworkManager; SpawnPlayer and CheckIfCanSpawnPlayer destroy its game object
    /// when spawning cannot go ahead, after setting overwriteReason.
    /// </summary>
    NetworkManager networkManager;

    public AudioClip jobCompletedClip;

    public NetworkObject stolenItemCollider;

    [Header("Player spawn")]
    public List<LocationSpawnPoint> spawnPoints;
    /// <summary>
    /// Index into spawnPoints, written by the master client from the saved SpawnPoint preference
    /// and read on every peer by GetAvailableSpawn, SetTruckPosition and SetScoreboardPosition.
    /// </summary>
    [Networked]
    public int spawnPointIndex { get; set; }
    /// <summary>
    /// Slot in the current spawn point's playerSpawns list for the next player;
    /// RPC_ReduceSpawnPoint advances it and caps it at the last slot, so any extra players share
    /// the final transform.
    /// </summary>
    [Networked]
    public int availableSpawns { get; set; }
    /// <summary>
    /// Rebuilt by CheckAllPlayers from the local player plus objects tagged OtherPlayer, and
    /// cleared when a scene load starts.
    /// </summary>
    public List<GameObject> allPlayers;
    public List<GameObject> allDrones;

    /// <summary>
    /// True from CheckForNetworkManager until CheckIfCanSpawnPlayer finds the scene manager idle;
    /// while true, Update does nothing else.
    /// </summary>
    bool checkIfCanSpawn;

    [Header("Locations")]
    public List<Location> locations;

    [Networked]
    public int currentLocationIndex { get; set; }

    public string loadedMapName;
    /// <summary>
    /// Cache key under which IncreaseLocationSecurity stores a flag and LoadPoliceAlert reads it
    /// back into policeAlertActive.
    /// </summary>
    public string setLocationSecurityPref;
    public bool setSecurity;
    public bool policeAlertActive;

    /// <summary>
    /// Time of day written by the state authority every frame and read by other clients, which ease
    /// lerpTime toward it.
    /// </summary>
    [Networked]
    float sendOverTime { get; set; }

    float lerpTime;
    [Networked]
    public float returnHomeTimer { get; set; } = 60;

    [Networked]
    public bool returnHomeInTime { get; set; }


    [Header("States")]
    public bool isMasterClient;
    public bool respawnPlayerAfterDeath;
    public bool respawnAtSpawnPoint;
    [Networked]
    public bool masterLoaded { get; set; }

    [Networked]
    public bool quotaFailed { get; set; }
    public bool spawnedPlayer;
    public bool allDeadFailure;
    public bool checkLostTools = true;
    public bool dropItemsOnDeath = true;

    public bool saveOnQuit;
    public bool scanWholeSceneForItemRequests;
    public bool increaseJumpPower;
    public bool blockFurnitureInteraction;
    public bool blockAbilities;
    public bool alwaysFastDelivery;
    public bool displayNextDayAfterMidnight;
    public bool destroyRigidbodiesOnSleep = true;
    /// <summary>
    /// When true, clients skip the clock sync in Update and the state authority stops adding
    /// playtime.
    /// </summary>
    public bool fakeHour;
    public int hourToDisplay;
    //ANTI-CHEAT
    [Header("Money")]
    public SecureVariables.SecureInt sharedMoneySecured;
    /// <summary>
    /// Networked mirror of sharedMoneySecured; RPC_AddMoney and GameOver change the secured field,
    /// and UpdateSecuredValues copies it here each frame on the state authority.
    /// </summary>
    [Networked]
    public int sharedMoney { get; set; }

    /// <summary>
    /// Deducted from the shared money in GameOver when all players die without a failed quota.
    /// </summary>
    [Networked]
    public int hospitalBill { get; set; }

    /// <summary>
    /// Starts at 1 and rises by one in each AdvanceTime; LoadLocationCooldowns measures saved day
    /// numbers against it.
    /// </summary>
    [Networked]
    public int currentDay { get; set; } = 1;

    [Networked] 
    public int exchangeCreditsAmount { get; set; }
    [Networked]
    public int exchangeCreditsLimit { get; set; } = 2;
    /// <summary>
    /// Each secured multiplier starts at 1 and UpdateSecuredValues copies it into its networked
    /// counterpart on the state authority, so a direct write to the networked value there is
    /// replaced on the next frame.
    /// </summary>
    public SecureVariables.SecureFloat lootValueMultiSecured { get; set;} = 1;
    /// <summary>
    /// Applied by ReturnItemValueDamaged to every item value it computes.
    /// </summary>
    [Networked]
    float lootValueMulti { get; set; } = 1;
    public SecureVariables.SecureFloat jobValueMultiSecured { get; set; } = 1;
    [Networked]
    public float jobValueMulti { get; set; } = 1;
    public SecureVariables.SecureFloat requestsValueMultiSecured { get; set; } = 1;
    [Networked]
    float requestsValueMulti { get; set; } = 1;

    [Header("World")]
    public List<Posession> posessions;
    /// <summary>
    /// RPC_CarSoldMessage adds the sold car's pref here on the state authority.
    /// </summary>
    public List<string> pickedItemPrefsToReset;

    public int worldLevel = 1;
    public float currentWorldXP;
    public float prevWorldXP;
    public float nextWorldLevelXP = 100;

    /// <summary>
    /// RPC_CarSoldMessage adds the sale value divided by 100, rounded: a 2,560 sale adds 26.
    /// </summary>
    public float gainedWorldXP { get; set; }

    /// <summary>
    /// Accumulated in seconds on the state authority while the quota has not failed, a local player
    /// exists and fakeHour is off.
    /// </summary>
    [Networked]
    public float totalPlaytime { get; set; }
    public SecureVariables.SecureFloat totalPlaytimeSecured { get; set; }

    /// <summary>
    /// Only positive RPC_AddMoney amounts count, so penalties never lower it; CheckAchievements
    /// tests it against 1,000, 5,000 and 10,000.
    /// </summary>
    [Networked]
    public int totalCreditsMade { get; set; }
    public SecureVariables.SecureInt totalCreditsMadeSecured { get; set; }

    public int itemAmountInScene;


    public List<string> lostTools;

    /// <summary>
    /// While true, the return-home countdown in Update is paused.
    /// </summary>
    public bool summaryActive { get; set; }
    /// <summary>
    /// Set by RPC_TriggerLoad and cleared in Start; while true, Update returns at once and further
    /// RPC_TriggerLoad calls are ignored.
    /// </summary>
    public bool loadingScene { get; set; }

    /// <summary>
    /// Local stat counters compared against achievement thresholds in CheckAchievements;
    /// RPC_AdvanceStat raises several of them.
    /// </summary>
    [SerializeField] public int stolenItems { get; set; }
    [SerializeField] public int stolenVIPItems { get; set; }
    [SerializeField] public int jobsCompleted { get; set; }
    [SerializeField] public int skillsLearned { get; set; }
    [SerializeField] public int challengesCompleted { get; set; }
    [SerializeField] public int itemListsCompleted { get; set; }
    [SerializeField] public int blowtorchLocksOpened { get; set; }
    [SerializeField] public int inspectedJewelry { get; set; }
    [SerializeField] public int smeltedGoldBars { get; set; }
    [SerializeField] public int policeCalledTimes { get; set; }
    /// <summary>
    /// Raised together with jobsCompleted; CheckAchievements unlocks 3_JOBS once it reaches 3.
    /// </summary>
    [SerializeField] public int jobsCompletedOneNight { get; set; }
    /// <summary>
    /// Only counts toward HOARDER while the loaded scene is PlayerHideout.
    /// </summary>
    [SerializeField] public int totalLootValueInScene { get; set; }
    [SerializeField] public int competitionVictories { get; set; }

    [Header("Highlights")]
    public HighlightProfile pickupableHighlightProfile;
    public HighlightProfile valuableOverlayProfile;
    public HighlightProfile thermalProfile;

    public List<ThermalObject> thermalObjects;

    public float placementSensorMultiplier = 1;

    private static WorldManager _instance;

    void Awake()
    {
        _instance = this;
    }

    // Singleton pattern
    public static WorldManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Clears the loading flag, finds or starts the runner, gathers posessions, leaves the lobby
    /// camera as the only enabled main-camera listener and zeroes its brightness filter;
    /// SpawnPlayer raises the brightness to 1 once the player exists.
    /// </summary>
    void Start()
    {
        loadingScene = false;
        CheckForNetworkManager();
        GetPosessions();
        CheckAudioListener(true, lobbyCamera.GetComponent<AudioListener>());

        //POST PROCESSING RESET
        if (!lobbyCamera.GetComponent<CameraFilterPack_Colors_Brightness>()) { lobbyCamera.AddComponent<CameraFilterPack_Colors_Brightness>(); }
        // The filter is added first when missing, so this assignment always has a component to
        // write to.
        lobbyCamera.GetComponent<CameraFilterPack_Colors_Brightness>()._Brightness = 0;
    }

    /// <summary>
    /// Rejects any NaN or infinite component and any axis outside ±5000, bounds inclusive: (0,
    /// 5000, 0) passes and (0, 5001, 0) fails.
    /// </summary>
    public bool IsValidPosition(Vector3 position)
    {
        // Check for NaN or Infinity
        if (float.IsNaN(position.x) || float.IsNaN(position.y) || float.IsNaN(position.z) ||
            float.IsInfinity(position.x) || float.IsInfinity(position.y) || float.IsInfinity(position.z))
        {
            return false;
        }

        // Check for unreasonable bounds (above or below +-5000 units from world origin)
        if (position.x < -5000f || position.x > 5000f ||
            position.y < -5000f || position.y > 5000f ||
            position.z < -5000f || position.z > 5000f)
        {
            return false;
        }

        return true;
    }

    public void GetPosessions()
    {
        GameObject[] posArray = GameObject.FindGameObjectsWithTag("PosessionScript");
        // The list is rebuilt only when the scene has more tagged objects than it holds; with an
        // equal or smaller count the existing entries are kept as they are.
        if (posessions.Count >= posArray.Length) { return; }

        posessions.Clear();
        foreach (GameObject pos in posArray)
        {
            posessions.Add(pos.GetComponent<Posession>());
        }
    }

    /// <summary>
    /// Makes every posession re-evaluate its loot and jobs; RPC_CarSoldMessage calls this after a
    /// sale.
    /// </summary>
    public void RefreshLootForPosessions()
    {
        foreach (Posession pos in posessions)
        {
            pos.CheckLootAndJobs();
        }
    }

    public void LoadPoliceAlert()
    {
        // Reads from the ES3 cache rather than a file, defaulting to false when the key was never
        // saved.
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        policeAlertActive = ES3.Load(setLocationSecurityPref, false, settings);
    }

    /// <summary>
    /// Called from Update after spawning; only the state authority writes the networked properties,
    /// and other peers receive them through the network.
    /// </summary>
    void UpdateSecuredValues()
    {
        if (HasStateAuthority)
        {
            sharedMoney = sharedMoneySecured;
            totalCreditsMade = totalCreditsMadeSecured;
            totalPlaytime = totalPlaytimeSecured;
            lootValueMulti = lootValueMultiSecured;
            jobValueMulti = jobValueMultiSecured;
            requestsValueMulti = requestsValueMultiSecured;
        }
    }

    /// <summary>
    /// Runs on every peer. Loot, VIP loot and blowtorch counters rise on each receiving peer, while
    /// challenge and job counters rise only on the state authority, whose CheckAchievements then
    /// broadcasts RPC_UnlockAchievement. Matching ignores case, so "Job_Completed" counts as a
    /// completed job.
    /// </summary>
    [Rpc]
    public void RPC_AdvanceStat(string statType)
    {
        statType = statType.ToLower();
        if (statType == "loot") { stolenItems++; }
        if (statType == "vip_loot") { stolenVIPItems++; }
        if (statType == "blowtorch_locks") { blowtorchLocksOpened++; }
        if (HasStateAuthority)
        {
            if (statType == "challenge") { challengesCompleted++; }
            if (statType == "job_completed") { jobsCompleted++; jobsCompletedOneNight++; }
        }

        CheckAchievements();
    }

    [Rpc]
    public void RPC_UnlockAchievement(string achievID)
    {
        // Being an RPC, this unlocks the achievement on each peer that receives it, not just the
        // caller.
        SteamAchievementManager.UnlockAchievement(achievID);
    }

    /// <summary>
    /// Per-peer counters unlock directly on this machine; counters only the state authority
    /// advances are unlocked for everyone through RPC_UnlockAchievement. Thresholds are inclusive
    /// and rechecked on every call, so goals already met are requested again each time.
    /// </summary>
    public void CheckAchievements()
    {
        if (stolenItems >= 25) { SteamAchievementManager.UnlockAchievement("STEAL_25_ITEMS"); }
        if (stolenItems >= 100) { SteamAchievementManager.UnlockAchievement("STEAL_100_ITEMS"); }
        if (totalCreditsMade >= 1000) { SteamAchievementManager.UnlockAchievement("1000_CREDITS"); }
        if (totalCreditsMade >= 5000) { SteamAchievementManager.UnlockAchievement("5000_CREDITS"); }
        if (stolenVIPItems >= 5) { SteamAchievementManager.UnlockAchievement("STEAL_5_VIP_ITEMS"); }
        if (totalCreditsMade >= 10000) { SteamAchievementManager.UnlockAchievement("10000_CREDITS"); }
        if (skillsLearned >= 10) { SteamAchievementManager.UnlockAchievement("10_SKILLS_LEARNED"); }
        if (blowtorchLocksOpened >= 5) { SteamAchievementManager.UnlockAchievement("5_BLOWTORCH_LOCKS"); }
        if (competitionVictories >= 1) { SteamAchievementManager.UnlockAchievement("COMPETITION_VICTORY"); }
        if (competitionVictories >= 3) { SteamAchievementManager.UnlockAchievement("COMPETITION_VICTORY_3"); }
        // Single player passes as well, so a solo game unlocks these without a separate authority.
        if (HasStateAuthority || Runner.IsSinglePlayer)
        {
            if (challengesCompleted >= 5) { RPC_UnlockAchievement("COMPLETE_5_CHALLENGES"); }
            if (challengesCompleted >= 10) { RPC_UnlockAchievement("COMPLETE_10_CHALLENGES"); }
            if (jobsCompleted >= 10) { RPC_UnlockAchievement("COMPLETE_10_JOBS"); }
            if (itemListsCompleted >= 5) { RPC_UnlockAchievement("COMPLETE_5_ITEM_LISTS"); }
            if (itemListsCompleted >= 50) { RPC_UnlockAchievement("COMPLETE_50_ITEM_LISTS"); }
            if (jobsCompletedOneNight >= 3) { RPC_UnlockAchievement("3_JOBS"); }
            if (totalLootValueInScene >= 25000 && loadedMapName == "PlayerHideout") { RPC_UnlockAchievement("HOARDER"); }
        }
        
    }

    /// <summary>
    /// The saved pref holds a day number and daysToWait is that number minus currentDay. Saved 7,
    /// currentDay 5, daysToCooldown 3 gives 2, so the location is on cooldown with availableInDays
    /// 2. A gap above daysToCooldown zeroes the pref and frees the location; a gap exactly equal
    /// frees it without zeroing the pref; a missing pref loads as 0, giving a negative wait and no
    /// cooldown.
    /// </summary>
    public void LoadLocationCooldowns()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        foreach (Location loc in locations)
        {
            if (loc.dayCooldown)
            {
                int savedDayCount = ES3.Load(loc.dayCooldownPref, 0, settings);
                int daysToWait = savedDayCount - currentDay;

                if (daysToWait > loc.daysToCooldown)
                {
                    ES3.Save(loc.dayCooldownPref, 0, settings);
                    daysToWait = 0;
                    loc.isOnCooldown = false;
                }

                if (daysToWait > 0 && savedDayCount - currentDay < loc.daysToCooldown)
                {
                    loc.isOnCooldown = true;
                    loc.availableInDays = daysToWait;
                } else
                {
                    loc.isOnCooldown = false;
                }
            }
        }
    }

    /// <summary>
    /// Zeroes every day-cooldown pref, which LoadLocationCooldowns then reads as no wait.
    /// </summary>
    public void ResetLocationCooldowns()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        foreach (Location loc in locations)
        {
            if (loc.dayCooldown)
            {
                ES3.Save(loc.dayCooldownPref, 0, settings);
            }
        }
    }

    /// <summary>
    /// Only peers whose local player is dead refresh their spectator view; the spectator camera is
    /// located by tag.
    /// </summary>
    [Rpc]
    public void RPC_RefreshSpectateCamera()
    {
        if (localPlayer.isDead)
        {
            if (GameObject.FindGameObjectWithTag("SpectateCamera"))
            {
                GameObject.FindGameObjectWithTag("SpectateCamera").GetComponent<SpectateManager>().Refresh();
            }
        }
    }

    /// <summary>
    /// The state authority deducts through RPC_AddMoney with a negative amount, which leaves
    /// totalCreditsMade untouched; every peer with a local player shows the penalty message.
    /// </summary>
    [Rpc]
    public void RPC_FakeJewelryPenalty(int penalty)
    {
        if (HasStateAuthority)
        {
            RPC_AddMoney(-penalty);
        }
        if (localPlayer != null) { localPlayer.ShowMessage(LocalizationManager.GetTranslation("fake jewelry penalty") + " (₡" + penalty.ToString() + ")", 5, "bad"); }
    }
    /// <summary>
    /// Only the shared-mode master client acts, requesting state authority over each pickupable or
    /// car it does not already own, such as items left by players who disconnected. An exception is
    /// logged and ends the loop, so later objects are not requested.
    /// </summary>
    public void GetAbandonedItemsAndTransformToHost()
    {
        if (!Runner.IsSharedModeMasterClient) { return; }

        var allObjects = Runner.GetAllNetworkObjects();

        //Request authority over abandoned items (by players who might have left)
        try
        {
            foreach (var obj in allObjects)
            {
                if (!obj.HasStateAuthority)
                {
                    if (obj.GetComponent<Pickupable>() || obj.GetComponent<CarController>())
                    {
                        obj.RequestStateAuthority();
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Couldnt transfer items for some reason (" + e.Message + ")");
        }
    }

    /// <summary>
    /// Only listeners on objects tagged MainCamera are considered. With forceOneActive, all of them
    /// are disabled and listenerToForce is enabled, which need not be among them. Otherwise the
    /// first one whose object is active in the hierarchy is enabled and all others disabled; if
    /// none is active, all end up disabled.
    /// </summary>
    public void CheckAudioListener(bool forceOneActive = false, AudioListener listenerToForce = null)
    {
        List<AudioListener> listeners = new();

        GameObject[] objs = GameObject.FindGameObjectsWithTag("MainCamera");
        AudioListener highestHierarchyList = null;
        foreach (GameObject obj in objs)
        {
            if (obj.GetComponent<AudioListener>()) { listeners.Add(obj.GetComponent<AudioListener>()); }
        }

        if (forceOneActive)
        {
            foreach (AudioListener l in listeners)
            {
                l.enabled = false;
            }

            // listenerToForce must be non-null whenever forceOneActive is true.
            listenerToForce.enabled = true;
        } else
        {
            if (listeners.Count > 0)
            {
                foreach (AudioListener l in listeners)
                {
                    if (l.gameObject.activeInHierarchy)
                    {
                        l.enabled = true;
                        highestHierarchyList = l;
                        break;
                    }
                }

                foreach (AudioListener l in listeners)
                {
                    if (l != highestHierarchyList) { l.enabled = false; }
                }
            }
        }
    }

    /// <summary>
    /// Damage from 0 to 100 scales the value from full down to half, then lootValueMulti and, for
    /// heavy items, 1 plus the active heavy-loot bonuses apply. Value 200, damage 40,
    /// lootValueMulti 1 and one active +0.5 heavy bonus: 200 × 0.8 × 1 × 1.5 = 240. Damage is
    /// clamped to 0–100, and an active tutorial ignores it entirely.
    /// </summary>
    public int ReturnItemValueDamaged(int normalValue, float damage, bool isHeavyItem = false)
    {
        if (tutorialJobs != null) { if (tutorialJobs.tutorialActive) { damage = 0; } }
        float prevWorth = normalValue;

        float heavyItemsMultiplier = 1;
        if (isHeavyItem) { 
            float heavyItemsValue = 1;
            foreach (BonusPenalty p in bonusManager.allBonuses)
            {
                if (p.isActive)
                {
                    if (p.increaseHeavyLootValueMulti > 0) { heavyItemsValue += p.increaseHeavyLootValueMulti; }
                }
            }

            heavyItemsMultiplier *= heavyItemsValue;
        }

        float normalizedDamage = Mathf.Clamp01(damage / 100f);

        // Full value (1.0) at 0 damage, minimum 50% value (0.5) at 100 damage
        float multiplier = 1f - (normalizedDamage * 0.5f);

        return Mathf.RoundToInt((prevWorth) * multiplier * lootValueMulti * heavyItemsMultiplier);
    }

    /// <summary>
    /// Writes the flag at most once per WorldManager, guarded by setSecurity, and only when a key
    /// is configured.
    /// </summary>
    public void IncreaseLocationSecurity()
    {
        if (setLocationSecurityPref != "" && !setSecurity)
        {
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);
            ES3.Save(setLocationSecurityPref, true, settings);
            setSecurity = true;
        }
    }

    /// <summary>
    /// True only once the master has loaded, the runner is running with an idle scene manager and
    /// this object is valid; an exception while reading masterLoaded leaves the result false.
    /// </summary>
    public bool isReadyToPlay()
    {
        bool runnerReady = false;
        bool masterListener = false;
        try
        {
            masterListener = masterLoaded;
        }
        catch { }

        if (masterListener && Runner != null && Runner.IsRunning && !Runner.IsSceneManagerBusy && Object && Object.IsValid)
        {
            runnerReady = true;
        }

        return runnerReady;
    }
    /// <summary>
    /// Counts players flagged spawnedAndReady, skipping entries that throw. Returns false while
    /// loading or while the scene manager is busy; in single player masterLoaded alone suffices;
    /// otherwise the count must reach the active player count, such as 3 ready of 3 active.
    /// </summary>
    public bool allPlayersSpawned()
    {
        int spawnedCount = 0;
        foreach (GameObject p in allPlayers)
        {
            try
            {
                if (p.GetComponent<FPP_Player>().spawnedAndReady) { spawnedCount += 1; }
            }
            catch { }
            
        }

        if (Runner == null || loadingScene || Runner.SceneManager.IsBusy) { return false; }

        if (Runner.IsSinglePlayer && masterLoaded) { return true; }

        if (spawnedCount >= Runner.ActivePlayers.Count()) { return true; }
        return false;
    }

    /// <summary>
    /// Each peer disables and optionally saves its local player, hides every canvas, clears
    /// allPlayers and creates a LoadManager below the map to load the scene. Further calls are
    /// dropped while loadingScene is set or an object tagged LoadManager exists.
    /// </summary>
    [Rpc]
    public void RPC_TriggerLoad(string scene, bool savePlayer = true)
    {
        if (loadingScene) { return; }
        if (GameObject.FindGameObjectWithTag("LoadManager")) { return; }

        localPlayer.DisablePlayer();
        if (savePlayer) { localPlayer.SavePlayer(); }
        localPlayer.spawnedAndReady = false;

        DisableCanvases();

        lobbyCamera.SetActive(false);
        loadingScene = true;

        allPlayers.Clear();
        LoadManager load = Instantiate(loadManager, new Vector3(0, -100, 0), Quaternion.identity);
        load.TriggerLoad(scene, false);

        CursorLockManager.Instance.LockCursor(true);
    }

    /// <summary>
    /// Despawns only pickupables this peer holds state authority over; items owned by other peers
    /// stay.
    /// </summary>
    public void CleanupScene()
    {
        foreach (NetworkObject obj in Runner.GetAllNetworkObjects())
        {
            if (obj.GetComponent<Pickupable>() && obj.HasStateAuthority)
            {
                Runner.Despawn(obj);
            }
        }
    }

    [Rpc]
    public void RPC_ResetPlayer(bool victory = false)
    {
        localPlayer.ResetPlayer(victory);
    }

    [Rpc]
    public void RPC_ResetAbilities()
    {
        localPlayer.abilitiesManager.ResetCooldowns(perQuota: true, perGame: false);
    }

    /// <summary>
    /// Turns off respawning and sets the networked quotaFailed, so the state authority's GameOver
    /// skips the hospital bill. The failure message goes to players within 99 units of the local
    /// player, and one sequence index is chosen here and sent so that every peer plays the same
    /// sequence.
    /// </summary>
    public void QuotaFailed()
    {
        respawnPlayerAfterDeath = false;
        quotaFailed = true;

        RPC_SendMessageToNearbyPlayers(99, localPlayer.transform.position, "you have failed", "bad");

        // With integer bounds the upper bound is excluded, so the index stays within a non-empty
        // sequence list.
        int randomSeq = UnityEngine.Random.Range(0, gameModes.quotaFailSequences.Count);
        RPC_QuotaFailSequence(randomSeq);
        RPC_StartFailMusic();
    }

    [Rpc]
    public void RPC_QuotaFailSequence(int seq)
    {
        // ActivateSequence takes a list, so the chosen sequence is wrapped in a one-element list.
        List<VA_Sequence> vas = new List<VA_Sequence>();
        vas.Add(gameModes.quotaFailSequences[seq]);
        localPlayer.subtitles.ActivateSequence(vas, 0.25f);
    }

    [Rpc]
    public void RPC_StartFailMusic()
    {
        victoryManager.PlayGameOverMusic();
    }

    [Rpc]
    public void RPC_JobFailedMessage(string jobDesc)
    {
        localPlayer.ShowMessage(LocalizationManager.GetTranslation("job failed") + ": " + LocalizationManager.GetTranslation(jobDesc), 4, "bad");
    }

    /// <summary>
    /// Any peer may send this, but it runs only on the state authority, which forwards the message
    /// to every posession; an empty message is ignored.
    /// </summary>
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_MessageFromNPC(string message)
    {
        if (message == "") { return; }
        foreach (Posession p in posessions)
        {
            p.ReceiveMessage(message);
        }
    }

    /// <summary>
    /// Unlike CheckAudioListener, this disables every listener in the scene and enables the first
    /// one found under the given object, which must have one.
    /// </summary>
    public void DisableListeners(GameObject findListenerIn)
    {
        foreach(AudioListener l in FindObjectsOfType<AudioListener>())
        {
            l.enabled = false;
        }
        findListenerIn.GetComponentInChildren<AudioListener>().enabled = true;
    }

    /// <summary>
    /// Every peer shows the lobby camera and sets allDeadFailure. Only the state authority, and
    /// only without a failed quota, charges the hospital bill, advances the day and starts
    /// DeathLoadHome with a 5.5-second delay. A failed quota calls victoryManager.Activate(false);
    /// otherwise the all-dead summary opens.
    /// </summary>
    public void GameOver()
    {
        localPlayer.DisablePlayer();
        lobbyCamera.SetActive(true);
        CheckAudioListener();
        allDeadFailure = true;

        if (HasStateAuthority && !quotaFailed)
        {
            // No floor is applied, so a bill larger than the balance takes the shared money below
            // zero.
            sharedMoneySecured -= hospitalBill;
            AdvanceTime();
            StartCoroutine(DeathLoadHome(5.5f));
        }
        

        if (quotaFailed) { victoryManager.Activate(false); } else { SummaryManager.Instance.AllDead(); }
    }

    /// <summary>
    /// Before waiting, destroys every loot item the truck sensor detects, so loot in the truck is
    /// lost on death while non-loot items remain. After the delay it resets health on all peers and
    /// loads PlayerHideout for everyone.
    /// </summary>
    public IEnumerator DeathLoadHome(float delay)
    {
        if (truckItemsSaver != null)
        {
            foreach (var item in truckItemsSaver.sensor.Detections)
            {
                if (item.GetComponent<Pickupable>())
                {
                    if (item.GetComponent<Pickupable>().assignedItem != null)
                    {
                        if (item.GetComponent<Pickupable>().assignedItem.isLoot)
                        {
                            item.GetComponent<Pickupable>().RPC_Destroy();
                        }
                    }
                }
            }
        }
        // WaitForSeconds uses scaled time, so the delay stretches if the time scale is lowered.
        yield return new WaitForSeconds(delay);
        RPC_ResetHealth();
        RPC_TriggerLoad("PlayerHideout");
    }

    [Rpc]
    public void RPC_ResetHealth()
    {
        localPlayer.damage = 0;
    }

    public void DisableCanvases()
    {
        foreach (Canvas l in FindObjectsOfType<Canvas>())
        {
            l.enabled = false;
        }
    }

    /// <summary>
    /// Any peer may call, but only the state authority applies it. Positive amounts also add to
    /// totalCreditsMadeSecured: +300 then -100 leaves the balance up 200 and credits made up 300.
    /// </summary>
    [Rpc(sources:RpcSources.All, targets:RpcTargets.StateAuthority)]
    public void RPC_AddMoney(int amount)
    {
        sharedMoneySecured += amount;
        if (amount > 0) { totalCreditsMadeSecured += amount; }
    }

    [Rpc]
    public void RPC_AddXP(int amount)
    {
        localPlayer.skillManager.ReceiveXP(amount);
    }

    [Rpc]
    public void RPC_SpawnChatMessage(string nicknamee, string content, string vipIcon = "")
    {
        if (localPlayer != null) { localPlayer.SpawnChatMessage(nicknamee, content, vipIcon); }
    }

    /// <summary>
    /// The joining player does not see a join message for their own nickname.
    /// </summary>
    [Rpc]
    public void RPC_SpawnJoinedMessage(string nickname)
    {
        if (localPlayer != null && nickname != localPlayer.nickname)
        {
            localPlayer.SpawnJoinedMessage(nickname);
        }
    }

    [Rpc]
    public void RPC_SpawnDiedMessage(string nickname)
    {
        if (localPlayer != null) { localPlayer.SpawnDiedMessage(nickname); }
    }

    /// <summary>
    /// Each peer measures its own local player's distance from origin, inclusive of minDistance,
    /// and translates the message key locally.
    /// </summary>
    [Rpc]
    public void RPC_SendMessageToNearbyPlayers(float minDistance, Vector3 origin, string message, string messageType = "normal", bool immediate = false)
    {
        if (Vector3.Distance(origin, localPlayer.transform.position) <= minDistance)
        {
            localPlayer.GetComponent<FPP_Player>().ShowMessage(LocalizationManager.GetTranslation(message), 4.5f, messageType, immediate);
        }
    }

    [Rpc]
    public void RPC_ChallengeCompletedMessage()
    {
        localPlayer.sfxSource.PlayOneShot(jobCompletedClip, 0.25f);
        localPlayer.ShowMessage(LocalizationManager.GetTranslation("challenge completed"), 5, "good");
    }

    /// <summary>
    /// Every peer hears and sees the sale; only the state authority records the car pref, adds
    /// world XP of value/100 rounded and refreshes posession loot.
    /// </summary>
    [Rpc]
    public void RPC_CarSoldMessage(int value, string carPref)
    {
        localPlayer.sfxSource.PlayOneShot(jobCompletedClip, 0.25f);
        localPlayer.ShowMessage(LocalizationManager.GetTranslation("car was sold for") + ": $" + value.ToString(), 5, "good");
        if (HasStateAuthority) 
        { 
            pickedItemPrefsToReset.Add(carPref);
            float worldXPValue = value;
            gainedWorldXP += Mathf.RoundToInt(worldXPValue / 100);
            RefreshLootForPosessions();
        }
    }

    [Rpc]
    public void RPC_JobCompletedMessage(string jobRewards)
    {
        localPlayer.sfxSource.PlayOneShot(jobCompletedClip, 0.25f);
        localPlayer.ShowMessage(LocalizationManager.GetTranslation("job completed") + " " + jobRewards, 5, "good");
    }

    [Rpc]
    public void RPC_TimedJobAccepted(string jobDesc)
    {
        localPlayer.ShowMessage(LocalizationManager.GetTranslation("timed job accepted") + ": " + LocalizationManager.GetTranslation(jobDesc), 5);
    }

    /// <summary>
    /// Reuses the existing manager, or instantiates the prefab and starts a single-mode game with
    /// forceRegisterSceneObjects set so CheckIfCanSpawnPlayer registers scene objects once. It then
    /// records the scene name and arms checkIfCanSpawn so Update starts polling.
    /// </summary>
    public void CheckForNetworkManager()
    {
        if (NetworkManager.Instance != null)
        {
            networkManager = NetworkManager.Instance;
        } else
        {
            networkManager = Instantiate(networkPrefab);
            networkManager.forceRegisterSceneObjects = true;
            networkManager.runner.StartGame(new StartGameArgs
            {
                GameMode = GameMode.Single
            });
        }
        loadedMapName = SceneManager.GetActiveScene().name;
        checkIfCanSpawn = true;
    }

    /// <summary>
    /// The local player is always first in the rebuilt list, followed by every object tagged
    /// OtherPlayer.
    /// </summary>
    public void CheckAllPlayers()
    {
        allPlayers.Clear();
        if (localPlayer != null)
        {
            allPlayers.Add(localPlayer.gameObject);
        }
        GameObject[] otherPlayers = GameObject.FindGameObjectsWithTag("OtherPlayer");
        if (otherPlayers.Length > 0)
        {
            foreach (var other in otherPlayers)
            {
                allPlayers.Add(other);
            }
        }
    }

    /// <summary>
    /// Only moves the truck when there is more than one spawn point; with a single point it stays
    /// where the scene placed it.
    /// </summary>
    public void SetTruckPosition()
    {
        if (truckObj != null && spawnPoints.Count > 1)
        {
            truckObj.transform.position = spawnPoints[spawnPointIndex].truckSpawnPoint.position;
            truckObj.transform.rotation = spawnPoints[spawnPointIndex].truckSpawnPoint.rotation;
        }
    }

    /// <summary>
    /// Same rule as SetTruckPosition, and the spawn point must also have a scoreboard point.
    /// </summary>
    public void SetScoreboardPosition()
    {
        if (PVP_Scoreboard.Instance && spawnPoints.Count > 1)
        {
            if (spawnPoints[spawnPointIndex].pvpScoreboardPoint != null)
            {
                PVP_Scoreboard.Instance.gameObject.transform.position = spawnPoints[spawnPointIndex].pvpScoreboardPoint.position;
                PVP_Scoreboard.Instance.gameObject.transform.rotation = spawnPoints[spawnPointIndex].pvpScoreboardPoint.rotation;
            }
        }
    }

    /// <summary>
    /// Requires a running runner with an idle scene manager. The master client or a single player
    /// is ready at once; anyone else waits for masterLoaded. If reading masterLoaded throws,
    /// backupReady keeps its initial true.
    /// </summary>
    public bool isReadyToSpawnIn()
    {
        bool runnerReady = false;
        bool masterListener = false;
        bool backupReady = true;
        if (Runner == null || !Runner.IsRunning || Runner.IsSceneManagerBusy) { return false; }

        try
        {
            masterListener = Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer;
        }
        catch { }
        try
        {
            backupReady = masterLoaded;
        }
        catch { }

        if (masterListener) { backupReady = true; }

        if (masterListener) { runnerReady = true; }
        if (!masterListener) { runnerReady = backupReady; }

        return runnerReady;
    }

    /// <summary>
    /// True only when the session carries a version property that differs from Application.version;
    /// a missing property or any exception counts as a match.
    /// </summary>
    public bool isVersionMismatch()
    {
        try
        {
            if (Runner.SessionInfo.Properties.TryGetValue("version", out SessionProperty p))
            {
                if ((string)p != Application.version)
                {
                    return true;
                }
                return false;
            } else
            {
                return false;
            }
        } catch
        {
            return false;
        }
    }

    /// <summary>
    /// Shows a loading circle and polls isReadyToSpawnIn each frame for up to 10 seconds of scaled
    /// time; on timeout it sets overwriteReason, destroys the network manager and ends. Otherwise
    /// the master picks the spawn point, every peer places the truck and scoreboard, and the player
    /// spawns at the next free slot.
    /// </summary>
    public IEnumerator SpawnPlayer()
    {
        Debug.Log("Waiting to be ready to spawn...");

        float timeout = 10f;
        float t = 0f;

        GameObject loadCircle = Instantiate(Resources.Load<GameObject>("Prefabs/LoadCircle"));

        while (!isReadyToSpawnIn())
        {
            t += Time.deltaTime;
            if (t > timeout)
            {
                Debug.Log("Couldnt spawn player (" + (Runner != null ? Runner.IsRunning + "; " + Runner.IsConnectedToServer + "; " + Runner.IsSceneManagerBusy : "no runner") + ")");
                networkManager.overwriteReason = "ping too high";
                Destroy(networkManager.gameObject);
                yield break;
            }

            yield return null;
        }

        Debug.Log("Ready to spawn");

        yield return new WaitForSecondsRealtime(0.25f);

        isMasterClient = Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer;

        if (isMasterClient) {
            if (spawnPoints.Count > 1)
            {
                // GetInt returns 0 when the key was never saved, which selects the first spawn
                // point.
                spawnPointIndex = PlayerPrefs.GetInt("SpawnPoint");
                foreach (LocationSpawnPoint spawn in spawnPoints)
                {
                    // With three points and index 1, fake trucks appear at points 0 and 2.
                    if (spawn != spawnPoints[spawnPointIndex])
                    {
                        if (fakeTruckObj != null) { Runner.Spawn(fakeTruckObj, spawn.truckSpawnPoint.position, spawn.truckSpawnPoint.rotation); }
                    }
                }
            } else
            {
                // A single spawn point forces index 0 and stores 0 back into the preference.
                spawnPointIndex = 0;
                PlayerPrefs.SetInt("SpawnPoint", 0);
            }
        }
        
        // Runs on every peer using the networked spawnPointIndex the master just set.
        SetTruckPosition();
        SetScoreboardPosition();

        yield return new WaitForSecondsRealtime(0.25f);

        // The slot is taken before RPC_ReduceSpawnPoint advances the counter, so the next player
        // to spawn gets the following slot.
        Transform availableSpawn = GetAvailableSpawn();
        NetworkObject player = networkManager.runner.Spawn(PlayerPrefab, availableSpawn.position, availableSpawn.rotation);
        localPlayer = player.GetComponent<FPP_Player>();
        spawnedPlayer = true;
        lobbyCamera.SetActive(false);

        RPC_ReduceSpawnPoint();
        Destroy(loadCircle.gameObject);

        lobbyCamera.GetComponent<CameraFilterPack_Colors_Brightness>()._Brightness = 1;
    }

    /// <summary>
    /// Waits 0.1 seconds of real time, then re-renders the global reflection probe and updates the
    /// default reflection mode.
    /// </summary>
    public IEnumerator RefreshReflectionProbe()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        enviro.Reflections.RenderGlobalReflectionProbe(true, true);
        enviro.Reflections.UpdateDefaultReflectionTextureMode();
    }

    /// <summary>
    /// Both indices come from networked state; an index past its list throws.
    /// </summary>
    public Transform GetAvailableSpawn()
    {
        return spawnPoints[spawnPointIndex].playerSpawns[availableSpawns];
    }

    /// <summary>
    /// Only the state authority advances the counter. With four player spawns it goes 0, 1, 2, 3
    /// and then stays at 3.
    /// </summary>
    [Rpc]
    public void RPC_ReduceSpawnPoint()
    {
        if (HasStateAuthority)
        {
            availableSpawns += 1;
            if (availableSpawns >= spawnPoints[spawnPointIndex].playerSpawns.Count)
            {
                availableSpawns = spawnPoints[spawnPointIndex].playerSpawns.Count - 1;
            }
        }
    }

    /// <summary>
    /// Takes a day off the quota's remaining days unless the game mode has no time limit,
    /// increments currentDay and ages each accepted job by a day. A job at daysRemaining 1 reaches
    /// 0, so it is marked failed, un-accepted and given back its full daysToComplete.
    /// </summary>
    public void AdvanceTime()
    {
        if (!gameModes.GetGameMode().noTimeLimitAndDebt) { quotaManager.daysRemainingSecured -= 1; }
        currentDay += 1;

        foreach (Posession pos in posessions)
        {
            if (pos.jobs.Count > 0)
            {
                for (int i = 0; i < pos.jobs.Count; i++)
                {
                    if (pos.jobs[i].isAccepted)
                    {
                        pos.jobs[i].daysRemaining -= 1;
                        if (pos.jobs[i].daysRemaining <= 0)
                        {
                            pos.jobs[i].daysRemaining = pos.jobs[i].daysToComplete;
                            pos.jobs[i].isAccepted = false;
                            pos.jobs[i].isFailed = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets blockFromUse on each matching ability of the local player on every peer that receives
    /// it.
    /// </summary>
    [Rpc(sources:RpcSources.InputAuthority | RpcSources.All)]
    public void RPC_BlockAbilityForOthers(string abilityID)
    {
        foreach (SpecialAbility ability in localPlayer.abilitiesManager.abilities)
        {
            if (ability.abilityID == abilityID) { ability.blockFromUse = true; }
        }
    }
    /// <summary>
    /// Stored in PlayerPrefs and read by the master client the next time SpawnPlayer runs.
    /// </summary>
    public void SetSpawnPoint(int nr)
    {
        PlayerPrefs.SetInt("SpawnPoint", nr);
    }

    /// <summary>
    /// Called every Update while checkIfCanSpawn is set. Once the scene manager is idle it clears
    /// the flag so this runs once, registers scene objects if flagged, destroys the network manager
    /// on a version mismatch, and otherwise starts SpawnPlayer. With no manager or runner it simply
    /// tries again next frame.
    /// </summary>
    public void CheckIfCanSpawnPlayer()
    {
        if (networkManager != null && networkManager.runner != null)
        {
            if (networkManager.runner.IsSceneManagerBusy) { return; }
            else
            {
                checkIfCanSpawn = false;

                if (networkManager.forceRegisterSceneObjects)
                {
                    networkManager.forceRegisterSceneObjects = false;
                    networkManager.RegisterSceneObjects();
                }

                if (isVersionMismatch())
                {
                    networkManager.overwriteReason = "game version mismatch";
                    Destroy(networkManager.gameObject);
                    return;
                }

                StartCoroutine(SpawnPlayer());
            }
        }
    }

    /// <summary>
    /// Reports the position to the police, then alerts at most two NPCs closer than maxDist, armed
    /// ones first because descending order on a bool puts true first. Armed NPCs at 10, 50 and 20
    /// units with the default 45: those at 10 and 20 respond.
    /// </summary>
    public void AlertPosessionNPCs(Posession posession, Vector3 posToGoTo, float maxDist = 45)
    {
        if (posession == null) { return; }

        policeManager.RPC_UpdateLastPosition(posToGoTo);

        if (posession != null)
        {
            if (posession.npcs.Count > 0)
            {
                var sortedNPCs = posession.npcs.OrderByDescending(npc => npc.hasWeapon).ToList();
                int maxNPCs = 2;
                foreach (NPC npc in sortedNPCs)
                {
                    if (maxNPCs > 0)
                    {
                        if (Vector3.Distance(posToGoTo, npc.transform.position) < maxDist)
                        {
                            npc.RPC_AlertToLocation(posToGoTo, 100, false, false, 0.5f);
                            maxNPCs--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while loading; until spawning starts it only retries CheckIfCanSpawnPlayer.
    /// After the local spawn, clients follow the authority's clock, while the authority publishes
    /// its clock, sets masterLoaded, adds playtime and runs the return-home timer. Both paths then
    /// recheck the player list once a second.
    /// </summary>
    void Update()
    {
        if (loadingScene) { return; }
        if (checkIfCanSpawn)
        {
            CheckIfCanSpawnPlayer();
            return;
        } else
        {
            if (!Object || !spawnedPlayer) { return; }

            UpdateSecuredValues();

            if (!HasStateAuthority)
            {
                if (!fakeHour)
                {
                    // A gap over 1, such as the wrap from the end of the day back to its start, is
                    // jumped over at once instead of eased across.
                    if (Mathf.Abs(lerpTime - sendOverTime) > 1)
                    {
                        lerpTime = sendOverTime;
                    } else
                    {
                        // A factor of deltaTime × 25 closes about 42% of the remaining gap per
                        // frame at 60 fps.
                        lerpTime = Mathf.Lerp(lerpTime, sendOverTime, Time.deltaTime * 25);
                    }
                    enviro.Time.SetTimeOfDay(lerpTime);
                    // Clients stop local simulation so only the received time moves their clock;
                    // UpdateModule applies the change.
                    if (enviro.Time.Settings.simulate)
                    {
                        enviro.Time.Settings.simulate = false;
                        enviro.Time.UpdateModule();
                    }
                }
            }
            else
            {
                if (localPlayer && localPlayer.Object.IsValid && localPlayer.spawnedAndReady) { masterLoaded = true; }
                sendOverTime = enviro.Time.GetTimeOfDay();

                if (!quotaFailed && localPlayer != null && !fakeHour)
                {
                    totalPlaytimeSecured += Time.deltaTime;
                }

                // The first frame at hour 6 still simulating stops the clock and arms the timer;
                // since simulate is then false, later frames in hour 6 do not re-arm it.
                if (enviro.Time.hours == 6)
                {
                    if (enviro.Time.Settings.simulate)
                    {
                        enviro.Time.Settings.simulate = false;

                        returnHomeTimer = 60;
                        returnHomeInTime = true;
                    }
                }

                if (returnHomeInTime && !loadingScene && !summaryActive)
                {
                    returnHomeTimer -= Time.deltaTime;

                    // When the timer expires, the summary opens only if some tracked player is
                    // alive and the victory screen is not up; either way the countdown is
                    // disarmed. An empty allPlayers leaves allDead true, so no summary opens.
                    if (returnHomeTimer <= 0)
                    {
                        bool allDead = true;
                        foreach (GameObject player in allPlayers)
                        {
                            if (!player.GetComponent<FPP_Player>().isDead) { allDead = false; }
                        }
                        if (!allDead && !victoryManager.isActive)
                        {
                            returnHomeInTime = false;

                            SummaryManager.Instance.ActivateSummary();
                        } else
                        {
                            returnHomeInTime = false;
                        }
                    }
                }
            }
        }

        if (localPlayer != null)
        {
            checkPlayersTimer += Time.deltaTime;
            if (checkPlayersTimer > 1)
            {
                checkPlayersTimer = 0;

                bool objRemoved = false;

                foreach (GameObject player in allPlayers)
                {
                    if (player == null) { objRemoved = true; }
                }

                // The list is rebuilt when a tracked player was destroyed or fewer players are
                // tracked than the runner reports active.
                if (objRemoved || allPlayers.Count < Runner.ActivePlayers.Count())
                {
                    CheckAllPlayers();
                }
            }
        }
    }

    /// <summary>
    /// Seconds since the last player-list check in Update, reset after each check.
    /// </summary>
    private float checkPlayersTimer;

    public int loadingItemsCounter;
}

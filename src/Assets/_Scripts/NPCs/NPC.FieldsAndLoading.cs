/*
 * Holds the state fields of this partial NPC network behaviour and runs its one-time setup.
 * OnEnable caches the world manager and flags an NPC that is not ready yet, and LoadNPC then
 * gathers components, sensors and hitboxes. Only the peer with state authority turns pathfinding
 * on and picks a starting plan. Civilians get randomized behaviours and may become scared of guns.
 * Police build a search route that starts at the police manager's last seen position, adds points
 * near the nearest player, then adds caller points or after-chase points, and goes to check the
 * first point.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using Pathfinding;
using Fusion;
using System;
using System.Linq;
using MinimapRadar;
using System.Data.Common;
using HighlightPlus;
using Micosmo.SensorToolkit;

public partial class NPC : NetworkBehaviour
{
    #region Components

    /// <summary>
    /// Turned off in LoadNPC and turned back on only when this peer has state authority, so only
    /// that peer runs pathfinding.
    /// </summary>
    public RichAI AI;
    public Seeker seeker;
    WorldManager WM;
    LookAtIK lookAtIK;
    Transform headT;
    PoliceManager policeManager;
    [HideInInspector] public PoliceCar assignedPoliceCar;
    MinimapItem minimapIcon;
    [HideInInspector] public NPC_Canvas canvas;
    [HideInInspector] public bool difficultyApplied;

    public List<NPC_Hitbox> hitboxList;
    float lookAtWeightLerp;

    #endregion

    #region Networked variables

    private float highlightOptimizeTimer;
    /// <summary>
    /// Set true at the start of LoadNPC; OnEnable reads it to decide whether loading is still
    /// needed.
    /// </summary>
    public bool isReady = false;

    [HideInInspector] public Posession assignedPosession;
    public Transform modelHolder;

    private float nearestPlayerTimer = 0f;
    public bool nearestPlayerDoingIllegalStuff = false;

    [HideInInspector] public bool isBlind = false;
    public bool hasArmor;
    public SpawnBlood bloodSpawner;

    public GameObject hitPrefab;
    public GameObject deadBodyTrigger;
    public bool staminaCooldown;
    public bool staminaDrainedCooldown;
    float staminaCooldownTimer;

    [Header("Behaviours")]
    public bool isPolice;
    public bool isWanderingPolice;
    /// <summary>
    /// For police, LoadNPC clears and rebuilds this list; index 0 is always the police manager's
    /// last seen position, and that is the point passed to CheckOutArea.
    /// </summary>
    public List<Vector3> pointsToCheckPolice = new List<Vector3>();
    public List<Vector3> pointsToCheck = new List<Vector3>();
    public List<NPC_Behaviour> allBehaviours = new List<NPC_Behaviour>();
    public List<NPC_Behaviour> randomizedBehaviours = new List<NPC_Behaviour>();

    public NPC_Behaviour currentBehaviour;

    private bool getBehavioursClient = false;
    private int prevHour;

    private float randomPositionSwitchTimer;

    public bool moveToDestination = false;

    Vector3 currentDest;
    public bool atDestination = false;
    public bool sitting;
    Transform bedSitPoint;
    public bool sitDownToSleep;
    public float sitTimer;

    public bool sitUp;
    public bool isOnSidewalk;
    public bool returnHomeFromSidewalk;
    public bool checkOut;
    public float checkOutTimer;
    public bool surprised;
    public bool opening;

    public bool runAtPlayer;
    float runAtPlayerTimer = 0f;
    float runAtPlayerAnger = 0f;
    bool calledCopsAfterChase = false;
    float policemanAngerGrowth = 0f;
    bool calledBackup = false;
    bool foundOpenDoor;
    public bool returnPolice;
    public bool ignoreEverything;
    Vector3 returnPositionCop;

    public bool shootTaser;
    public bool isDodging;
    public bool criticalHit;
    float dodgeTimer;
    bool dodgeCooldown;
    float dodgeCooldownTimer;
    float critTimer;
    private Vector3 sidewalkReturnPoint;

    float destroyNPCTimer;
    public int knockdownType = 0;

    float sleepinessCooldownF;
    public bool wakingUp;

    public GameObject tieUpSound;

    float lookAtTimer;
    float reachedEndTimer;
    bool reachedEnd;
    public float universalStateTimer;

    #endregion

    #region Components

    GrounderIK grounderIK;

    [Header("Animations")]
    public Animator animator;

    public GameObject bottleObj;

    float tiedLayerWeight = 0;

    #endregion

    #region Visuals
    public float angerOverTime;
    public float disturbance;

    bool disturbed;
    bool checkIfSeesAtGlimpse = false;
    public bool alwaysRunWhenCheckout;
    private bool isAngerCooldown;
    private float angerCooldownTimer;
    [Header("Calling cops")]
    public bool callingCops = false;
    bool updatedPolicePositionBeforeCall;
    bool callCopsDroneDelay;
    float droneCallDelayTimer;
    float callingCopsTimer;
    public AudioClip callCopsClip;
    public AudioClip callCopsLongerClip;
    bool calledCops;

    [Header("Extra points for police")]
    public List<Transform> extraPoliceCheckPoints;

    public List<Item> lootToDrop;
    #endregion

    #region Melee
    [Header("Dodge")]
    public bool canDodge;
    #endregion

    #region Fighting
    [Header("Fighting")]
    [HideInInspector] public RaySensor attackSensor;
    public bool hasWeapon;
    [HideInInspector] public bool wasArmed;
    public bool fightAfterKnockout;
    bool penaltyForAttacking;
     
    public int minDifficultyToBeArmed;

    public GameObject weaponObject;
    public Item weaponItem;

    bool scaredByGun;

    public bool animatorPullOutLayer;
    float pullOutLayerWeight;
    float animatorPullOutTimer;

    public bool animatorHitLayer;
    float hitLayerWeight;
    float hitLayerTimer;
    float attackTime;

    public RaySensor backSensor;
    float backSensorTimer;
    #endregion

    #region Gun
    [Header("Gun")]
    public bool hasTaser;
    #endregion

    #region Interrogation
    [Header("Interrogation")]
    public List<GameObject> worthwhileObjects;
    public GameObject worthwhileMarker;


    #endregion

    #region Audio

    [Header("Audio")]
    public NPC_Voices voiceAsset;
    public AudioSource footstepSource;
    public AudioSource sfxSource;
    public List<AudioClip> footstepClips;

    float randomVoiceTimer = 0f;
    bool startledDelay;
    float startledDelayTimer;
    bool scaredDelay;
    float scaredDelayTimer;
    bool chasePlayerDelay;
    float chasePlayerDelayTimer;
    bool playedRandomCheckoutVoice;
    bool playedDeadPlayerVoice;
    #endregion

    #region Highlighting
    [Header("Highlight")]
    public bool isHighlighted;
    public float highlightTime;
    HighlightEffect highlight;

    float highlightCheckDistTimer = 0f;

    #endregion

     #region Doors
    [Header("Door opening")]
    public RaySensor doorSensor;
    public RangeSensor doorCloseSensor;

    float doorCloseSensorTimer;
    Openable detectedDoor;
    Openable doorToClose;
    float doorSensorTimer = 0;
    float doorOpenTimer = 0;
    bool closeDoorDelay;
    float closeDoorDelayTimer;

    public bool dontNoticeOpenDoors;
    #endregion

    private float checkDistToLocalTimer;

    SkinnedMeshRenderer[] renderers;
    Camera currentCamera;

    #region Sight and hearing
    [Header("Send messages")]
    public string messageOnSawPlayer;
    public string messageOnHeardPlayer;
    public string messageOnRunAway;
    public string messageOnKnockdown;
    public string messageOnSleepKnockdown;
    public string messageOnBananaSlip;

    [Header("Sight")]
    [HideInInspector] public RaySensor sightSensor;
    public float angleToPlayer;
    public float angleSightMultiplier;
    /// <summary>
    /// Holds 99 when there is no nearest player or that player is dead, so any range check against
    /// it fails.
    /// </summary>
    float distanceToPlayer;
    float lastDistanceUpdateTimer = 0f;
    public float distanceSightMultiplier;

    public bool sawPlayerBeforeKnockdown;
    float resetSawPlayerKnockdownTimer;

    public bool dontNoticeStolenItems;
    public bool dontNoticeDeadPeople;

    public NPC lastFoundHurtNPC;


    public List<NPC> deadNPCsToIgnore = new List<NPC>();

    public bool seesPlayer;
    public bool hearsPlayer;

    float hearingTimer;
    bool heardWarning;

    public float seePlayerTimer;
    public float lostPlayerTimer;
    float checkSightTimer;
    #endregion

    public bool playerOnMyPossesion;
    bool firstTimeBehaviourMoveToPos;
    public bool isDeaf;

    #region Drone sight
    [Header("Sight for drone")]
    [HideInInspector] public RaySensor droneSightSensor;
    public DroneController nearestDrone;
    public float angleToDrone;
    public bool droneInFOV;
    public bool seesDrone;
    float nearestDroneTimer;
    float checkDroneSightTimer;
    #endregion


    bool reduceScoreDelay;
    float scoreDelayTimer;
    bool tryToLoad;

    /// <summary>
    /// WM must be cached here before LoadNPC runs, because LoadNPC reads the police and difficulty
    /// managers through it.
    /// </summary>
    private void OnEnable()
    {
        WM = WorldManager.Instance;
        if (!isReady)
        {
            // Only an NPC that is not ready is flagged, so disabling and re-enabling a loaded NPC
            // does not load it again.
            tryToLoad = true;
        }
    }

    public void LoadNPC()
    {
        isReady = true;
        highlight = gameObject.GetComponent<HighlightEffect>();
        seeker = gameObject.GetComponent<Seeker>();
        lookAtIK = gameObject.GetComponent<LookAtIK>();
        policeManager = WM.policeManager;

        // GrounderIK is optional, and grounderIK stays null on NPCs without one.
        if (gameObject.GetComponent<GrounderIK>())
        {
            grounderIK = gameObject.GetComponent<GrounderIK>();
        }

        // Needs a LookAtIK on the same object; without it this line throws and the rest of the
        // setup never runs.
        headT = lookAtIK.solver.head.transform;
        minimapIcon = GetComponentInChildren<MinimapItem>();
        canvas = GetComponentInChildren<NPC_Canvas>();
        AI.enabled = false;
        getBehavioursClient = true;
        GetSensors();
        GenerateHitboxes();
        // The integer overload excludes its upper bound, so the first random voice comes after 15
        // to 89 seconds.
        randomVoiceTimer = UnityEngine.Random.Range(15, 90);
        renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer sk in renderers)
        {
            // Stops occlusion culling from hiding these skinned meshes while they animate or move.
            sk.allowOcclusionWhenDynamic = false;
        }
        highlight.ProfileLoad(highlight.profile);
        // With no remote peers to sync, the network transform is switched off.
        if (Runner.IsSinglePlayer)
        {
            gameObject.GetComponent<NetworkTransform>().enabled = false;
        }

        policeCheckAmount = WM.difficultyManager.GetPoliceCheckAmount();
        randomPositionSwitchTimer = UnityEngine.Random.Range(5f, 15f);
        canvas.nameTxt.text = firstName;

        if (HasStateAuthority)
        {
            AI.enabled = true;
            if (!isPolice)
            {
                RandomizeBehaviours();

                // Range(0, 100) gives 0 to 99, and the test uses <=. With a chance of 30, the
                // values 0 to 30 pass, which is 31 out of 100.
                if (UnityEngine.Random.Range(0, 100) <= chanceToBeScaredByGun)
                {
                    if (!isPolice && !isWanderingPolice)
                    {
                        scaredByGun = true;
                    }

                }
            }
            else
            {
                // Forced calls skip the throttle, so the nearest player and the distance are fresh
                // before the route is built.
                GetNearestPlayer(true);

                UpdateDistanceToPlayer(true);

                // Mathf.RoundToInt rounds halves to the even number. An amount of 5 gives 2.5 and
                // rounds to 2, and an amount of 7 gives 3.5 and rounds to 4.
                int checkPoints = Mathf.RoundToInt(policeCheckAmount * 0.5f);

                pointsToCheckPolice.Clear();

                pointsToCheckPolice.Add(policeManager.lastSeenPosition);

                if (nearestPlayer != null)
                {
                    // The integer Range(1, 3) yields 1 or 2 extra points. Each call gets the list
                    // built so far together with the first point and the player's transform.
                    for (int pointCount = UnityEngine.Random.Range(1, 3), i = 0; i < pointCount; i++)
                    {
                        pointsToCheckPolice.Add(PickDirectionalPointUnique(20f, pointsToCheckPolice[0], nearestPlayer.transform,
                            pointsToCheckPolice, 7.5f, 70, 30));
                    }
                }


                if (policeManager.npcWhoCalledPoints.Count > 0)
                {
                    int randomNumber = checkPoints;
                    // Sorting by a random key shuffles the caller points, and Take keeps at most
                    // checkPoints of them. It takes all of them when there are fewer, and none
                    // when checkPoints is 0.
                    IEnumerable<Vector3> randomPositions = policeManager.npcWhoCalledPoints.OrderBy(x => UnityEngine.Random.value).Take(randomNumber);
                    pointsToCheckPolice.AddRange(randomPositions);
                }
                else
                {
                    AddPoliceCheckPointsAfterChase();
                }
        
                // Starts the search at the last seen position, whatever points were added after
                // it.
                CheckOutArea(pointsToCheckPolice[0]);
            }

            // These starting values set the two timers for the first update after loading.
            highlightOptimizeTimer = 0.5f;
            checkDistToLocalTimer = 0.9f;
        }
    }

    /// <summary>
    /// Puts points within yTolerance of the reference height first, each group ordered by squared
    /// horizontal distance, and returns a new list. With the reference at (0,0,0), A at (3,0,4)
    /// gets the key 25 and B at (1,5,0) gets 1e6 + 1, so A comes first even though B is closer on
    /// the ground. The grouping holds only while squared horizontal distances stay below 1e6, which
    /// is 1000 units. OrderBy is stable, so equal keys keep their input order.
    /// </summary>
    public static List<Vector3> SortByDistanceWithYFilter(List<Vector3> positions, Vector3 referencePoint, float yTolerance = 1.5f)
    {
        return positions.OrderBy(pos => {
            bool withinY = Mathf.Abs(pos.y - referencePoint.y) <= yTolerance;
            float distXZSqr = Vector2.SqrMagnitude(new Vector2(pos.x, pos.z) - new Vector2(referencePoint.x, referencePoint.z));
            return (withinY ? 0 : 1) * 1e6f + distXZSqr;
        }).ToList();
    }
       
    /// <summary>
    /// SightSensor and AttackSensor must exist as direct children. DroneSensor is optional, and
    /// droneSightSensor is left unchanged when it is missing.
    /// </summary>
    public void GetSensors()
    {
        sightSensor = transform.Find("SightSensor").GetComponent<RaySensor>();
        attackSensor = transform.Find("AttackSensor").GetComponent<RaySensor>();

        if (transform.Find("DroneSensor"))
        {
            droneSightSensor = transform.Find("DroneSensor").GetComponent<RaySensor>();
        }
    }

    /// <summary>
    /// Recomputes at most every 0.05 seconds of unscaled time, so slow motion or a pause does not
    /// stretch the interval. A forced call also resets the accumulator.
    /// </summary>
    public void UpdateDistanceToPlayer(bool force = false)
    {
        lastDistanceUpdateTimer += Time.unscaledDeltaTime;
        if (lastDistanceUpdateTimer > 0.05f | force)
        {
            lastDistanceUpdateTimer = 0;

            // Any exception here is swallowed, and distanceToPlayer keeps its previous value.
            try
            {
                if (nearestPlayer != null)
                {
                    if (!nearestPlayer.isDead)
                    {
                        distanceToPlayer = Vector3.Distance(transform.position, nearestPlayer.transform.position);
                    }
                    else
                    {
                        distanceToPlayer = 99;
                    }
                }
                else
                {
                    distanceToPlayer = 99;
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Does nothing unless the NPC is police, its anger is at least 50, or its disturbance is at
    /// least 75% of disturbanceToCallCops. With a threshold of 100, a disturbance of 75 is enough.
    /// </summary>
    public void AtGlimpseChecker()
    {
        if (disturbance >= disturbanceToCallCops * 0.75f || angerOverTime >= 50 || isPolice || isWanderingPolice)
        {
            // Glimpse checks need both the difficulty preset allowing them and playerOnMyPossesion
            // being true.
            checkIfSeesAtGlimpse = WM.difficultyManager.GetCurrentPreset().NPCsCanSeeAtGlimpse && playerOnMyPossesion;

            if (isPolice || isWanderingPolice)
            {
                minAngerToCheckAtGlimpse = 33;
            }
            else
            {
                // A more disturbed civilian needs less anger before a glimpse check: a disturbance
                // of 80 gives a minimum of 20, while police always use 33.
                minAngerToCheckAtGlimpse = 100 - disturbance;
            }
        }
    }
}

/*
 * Declares the state of a networked first-person player character built on Photon Fusion, covering
 * identity, health, stamina, stealth detection, noise, animation layers, camera, interaction, UI
 * and audio references. Values that other peers must see are declared as [Networked] properties,
 * which Fusion keeps in the object's network state and passes from the peer with state authority
 * to every other copy. Everything else is a plain field, so each peer holds and changes its own
 * value. Public members and [SerializeField] members are serialized by Unity and set in the
 * inspector, while private plain fields start as null, 0 or false on each new instance. The
 * declaration holds only state; being partial, every declaration of FPP_Player shares these
 * members.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using TMPro;
using Photon.Voice.Unity;
using Fusion;
using ECM.Controllers;
using ECM.Components;
using Micosmo.SensorToolkit;
using Enviro;
using HighlightPlus;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Audio;
using InsaneSystems.Radar;
using UnityEngine.Serialization;

public partial class FPP_Player : NetworkBehaviour
{
    /// <summary>
    /// Replicated from the state-authority peer, so every client sees the same nickname; a value
    /// written on a peer without state authority is not sent to the others.
    /// </summary>
    [Networked] public string nickname { get; set; }
    /// <summary>
    /// Declared with -1 rather than int's default of 0, so 0 stays distinct from the starting
    /// value.
    /// </summary>
    [Networked] public int vipIcon { get; set; } = -1;
    [Networked] public int currentLevel { get; set; }
    /// <summary>
    /// Private and not serialized, so it is null on every new instance until code assigns it.
    /// </summary>
    private NetworkManager networkManager;
    /// <summary>
    /// [HideInInspector] only hides the field from the inspector; Unity still serializes this
    /// public reference, so a value saved in a scene or prefab still loads.
    /// </summary>
    [HideInInspector] public WorldManager WM;
    public Rewired.Player rewiredPlayer;

    private bool initializedManagers;
    
    public GameObject playerNickObj;
    public GameObject hostIcon;
    public TextMeshPro playerNickTxt;
    public Transform head;

    private CapsuleCollider playerCollider;

    private bool reenableCollider;
    private float reenableColliderTimer;

    public GameObject masterClientChecker;

    /// <summary>
    /// Private to the class but still [Networked], so Fusion replicates it to every peer's copy of
    /// this object even though other classes cannot read it.
    /// </summary>
    [Networked] private bool isHost { get; set; }
    [Networked] public int walkAnimType { get; set; }
    [Networked] public int runAnimType { get; set; }

    #region Ground Info

    [Header("Ground info")] 
    public FootstepManager footstepManager;
    public RaySensor groundSensor;

    private float groundCheckTimer;
    
    /// <summary>
    /// A networked string, so each change is replicated with the object's state rather than kept
    /// per peer.
    /// </summary>
    [Networked, SerializeField] public string currentGroundTag { get; set; }
    
    [Networked] public bool isOnVehicle { get; set; }

    #endregion

    #region Health

    [Header("Health")]
    public float damage = 0f;
    private bool healthRegenerationCooldown;
    private float healthRegenerationCooldownTimer;
    private bool hitEffect;
    private float hitEffectTimer;
    private float cameraRotatePower;

    public BleedBehavior bleedEffect;
    public float currentBleedPower;
    
    public List<AudioClip> painGruntClips;
    public AudioClip bloodHitClip;

    public Item firstAidItem;
    public SpawnBlood bloodSpawner;
    
    [Networked] public bool isDead { get; set; }

    [Networked] public bool hasArmor { get; set; }
    [Networked] public bool drivingCar { get; set; }
    /// <summary>
    /// Private like isHost, yet still synced to all peers through Fusion.
    /// </summary>
    [Networked] private bool drivingCarAsPassenger { get; set; }

    /// <summary>
    /// Local like damage; unlike hasArmor, this value is not replicated.
    /// </summary>
    public float armorHealth;
    public GameObject armorVestObj;

    public NetworkObject ressurectBody;
    private bool ressurecting;
    
    private bool damageDelay;
    private float damageDelayTimer;
    #endregion

    #region Stamina
    public PostProcessVolume staminaEffect;
    public CanvasGroup staminaCooldownUI;
    public RectTransform staminaCooldownRect;
    
    private float staminaRegenTimer;
    public bool staminaRegenDelay;

    public bool staminaCooldown;
    
    /// <summary>
    /// Hidden from the inspector but still a serialized public field.
    /// </summary>
    [HideInInspector]
    public bool canJump;
    
    public AudioSource tiredBreatheAudio;
    
    #endregion
    
    #region sleepiness

    [Header("Sleepiness")]
    public float sleepiness;

    private float sleepinessCooldown;
    public CameraFilterPack_Blur_Tilt_Shift_Hole dizzyEffect;
    private float dizzyPower;
    #endregion

    #region Radar icon

    [Header("Radar Icon")]
    public GameObject otherPlayerIcon;
    #endregion

    #region Managers Fetching

    [Header("Managers")]
    public WeaponManager weaponManager;

    public PlayerInventory inventory;
    public PlayerSkills skillManager;
    public AbilitiesManager abilitiesManager;
    public RadialMenuManager radialMenuManager;

    
    public PostProcessVolume blurProfile;
    public PostProcessVolume menuBlurProfile;
    public MinigameManager minigameManager;
    public DroneManager droneManager;
    public ThermalVision thermalVision;
    public DisplayRoutines routinesDisplayer;
    public CharacterCustomization characterCustomization;
    public CustomizeGloves glovesCustomization;

    #endregion
    
    /// <summary>
    /// Not serialized, so it stays null until code assigns it.
    /// </summary>
    private RadarObject radarObj;

    #region interactable
    public bool interactDelay;
    private bool interactKeyUnpressed;
    private float interactDelayTimer;
    public bool minigameActive;

    public RaySensor interactSensor;
    public GameObject currentDetected;
    public InteractUI interactUI;
    public bool currentObjectBlockInteract;
    
    public bool displayingMarkNPC;
    #endregion

    #region flashlight
    [Header("Flashlight")]
    public bool flashlightOn;
    public GameObject lightObj;
    public GameObject tppLightObj;
    

    public AudioClip flashlightAudioClip;

    public MeshRenderer TPPFlashlightRenderer;
    public Material flashlightOnMat;
    public Material flashlightOffMat;
    #endregion

    #region animated entry

    [Header("Animated entry")]
    //Animated entry
    public bool isAnimatedEntry;
    public bool wasCrouchedBefore;
    /// <summary>
    /// These three lists are separate, so an index taken from one is only valid for the others when
    /// all three hold at least that many entries.
    /// </summary>
    public List<Transform> entryPositions;
    public List<float> timesPerEntry;
    public List<float> speedPerEntry;
    /// <summary>
    /// Starts at 0, the first valid index of a non-empty list.
    /// </summary>
    public int currentEntryIndex;
    private float entryTimer;    
    #endregion

    #region ceiling detection

    [Header("Roof detection")]
    public RaySensor roofSensor;
    [Networked] public bool isInside { get; set; }
    public bool ceilingDetected;
    private float currentNatureVolume;
    private float natureVolumeLerp;
    #endregion

    #region setting character position

    [Header("Player Position")]
    public bool setPlayerPositionTo;
    private bool snapToGround;
    public bool setPlayerPositionSmoothly;
    private float setPosTimer;
    private Vector3 positionToSet;
    private Vector3 rotationToSet;

    public bool resetCameraRotation;
    public float resetCamTimer;
    
    #endregion
    
    #region ragdoll

    [Header("Ragdoll")]
    public GameObject ragdollPrefab;
    public GameObject DeathCamera;

    /// <summary>
    /// Private NetworkObject reference, not serialized, so it stays null until code stores a
    /// spawned object in it.
    /// </summary>
    private NetworkObject spawnedRagdoll;
    
    private GameObject spawnedDeathCam;
    #endregion

    #region Item scripts
    [Header("Item scripts")]
    public Item creditCardStealerItem;
    public CreditCardStealer creditCardStealer;
    public Item hackingUSB;
    public Item zipTies;
    public Item masterKey;
    #endregion

    #region spectating

    [Header("Spectating")]
    public Transform FPP_SpectateView;
    public Transform TPP_ToFollowByCam;

    #endregion

    #region wait for players

    [Header("Wait for players")] 
    public bool waitForOthers;
    public GameObject waitForOthersCanvas;
    public TextMeshProUGUI waitForOthersTxt;
    /// <summary>
    /// Replicated flag; every peer reads the state-authority peer's value.
    /// </summary>
    [Networked] public bool spawnedAndReady { get; set; }
    #endregion

    #region Dodge
    [Header("Dodge")]
    private Vector3 dodgeDirection;
    public List<AudioClip> dodgeClips;
    private float dodgeTimer;
    /// <summary>
    /// Networked, unlike the dodge timers and cooldown beside it, which stay local to each peer.
    /// </summary>
    [Networked] public bool isDodging { get; set; }
    public bool dodgeCooldown;
    private float dodgeCooldownTimer;
    public CanvasGroup dodgeUI;
    public RectTransform dodgeCooldownRect;    
    #endregion

    #region sight distance

    [Header("Sight distance")]
    [FormerlySerializedAs("allNPCLights")] public List<Light> allLights;
    public List<Light> lightsIgnore;
    public EnviroManager enviro;
    /// <summary>
    /// A LayerMask is a bit field with one bit per layer index; for example, selecting layers 0 and
    /// 8 gives 1 + 256 = 257.
    /// </summary>
    public LayerMask lightRayMask;
    public CanvasGroup eyeGroup;
    public UnityEngine.UI.Image eyeImage;
    public bool isHitByLight;
    public bool isSeenBySomething;
    private bool showEye;
    private float eyeFillAmount;
    private float seenBySmthTimer;

    public List<BushHide> bushesInfo;

    /// <summary>
    /// Both detection values are networked floats, so each peer reads the values set on the
    /// state-authority peer.
    /// </summary>
    [Networked] public float detectionDistance { get; set; }
    [Networked] public float detectionSpeed { get; set; }
    private float checkDetectionTimer;
    #endregion

    #region Noise

    [Header("Noise range")]
    private float noiseTimer;
    /// <summary>
    /// noiseRange is public, while its multiplier and power below are private; all three are still
    /// replicated.
    /// </summary>
    [Networked] public float noiseRange { get; set; }
    [Networked] private float noiseRangeMultiplier { get; set; }
    [Networked] private float noisePower { get; set; }
    
    
    /// <summary>
    /// A plain float kept beside the networked noisePower, so each peer holds its own value for it.
    /// </summary>
    public float noisePowerLerp;
    public bool usingLoudItem;
    private bool heardMessageDelay;
    private float heardMessageDelayTimer;
    private float loudItemTurnOffTimer;

    /// <summary>
    /// Replicated flag, so its value is shared by every copy of this player.
    /// </summary>
    [Networked] public bool blockAllNoise { get; set; }

    public bool isHeardBySomething;
    private bool showEar;
    private float heardBySmthTimer;
    private float hearFill;
    
    public bool isChased;
    private float chasedTimer;
    #endregion

    #region Player TPP Animations

    [Header("Player TPP Animations")]
    public Animator characterAnimator;
    public List<SkinnedMeshRenderer> characterRenderersToKeep;
    
    public HighlightEffect playerHighlight;
    private float checkHighlightTimer;
    
    public Animator cameraAnimator;
    public bool isCustomCameraAnimation;
    private string customCamAnimName;

    public Vector3 moveDirection;
    
    public Transform characterHolder;
    private Vector3 characterOriRotation;

    #region layer weights

    #region TPP picking up stuff

    /// <summary>
    /// Private floats with no initializer start at 0.
    /// </summary>
    private float pickUpLayerWeight;

    public bool pickingUpTPP;
    private float pickUpTPPTimer;

    public bool meleeAttackTPP;
    public bool pullingOutWeapon;
    private float pullOutWeaponLayerWeight;
    private float pullOutWeaponTimer;

    public bool hitAnim;
    private float hitAnimLayerWeight;
    private float hitAnimTimer;
    #endregion
    
    #region DoSomethingLayer
    /// <summary>
    /// In this region each networked bool is replicated, while the float declared after it is
    /// local, so every peer keeps its own value for that float.
    /// </summary>
    [Networked] private bool tppDoSomethingLayer { get; set; }
    private float tppDoSomethingWeight;
    
    [Networked] public bool tppHoldHandLayer { get; set; }
    private float tppHoldHandWeight;
    
    [Networked] public bool tppHoldLootLayer { get; set; }
    private float tppHoldLootLayerWeight;
    
    [Networked] public bool tppHeavyLootLayer { get; set; }
    private float carryHeavyLayerWeight;

    [Networked] public bool tppRifleLayer { get; set; }
    private float rifleLayerWeight;

    [Networked] public bool tppGamePadLayer { get; set; }
    private float gamePadLayerWeight;
    
    [Networked] public bool tppBinocularsLayer { get; set; }
    private float binocularsLayerWeight;
    
    /// <summary>
    /// Private and networked, like tppDoSomethingLayer and tppOpening.
    /// </summary>
    [Networked] private bool climbLadderLayer { get; set; }
    private float climbLadderWeight;
    
    [Networked] private bool tppOpening { get; set; }
    private float tppOpenLayerWeight;
    public bool openingTPPAnim;
    private float openingTPPTimer;

    [Networked] public bool tppFullArmLayer { get; set; }
    private float tppFullArmWeight;
    #endregion

    #region Melee attack
    private float meleeAttackLayerWeight;
    private float meleeAttackTimer;
    #endregion
    
    #endregion

    #region Look around & Camera
    /// <summary>
    /// Both look values are private networked floats, so proxies receive them even though other
    /// classes cannot read them.
    /// </summary>
    [Networked] private float currentY { get; set; }

    public Transform cameraTransform;
    [Networked] private float cameraRotationX { get; set; }
    #endregion

    #region Booleans that dictate the animations
    /// <summary>
    /// Movement flags are networked whether public or private, so every peer's copy holds the same
    /// values.
    /// </summary>
    [Networked] private bool movingForward { get; set; }
    [Networked] public bool movingBackward { get; set; }
    [Networked] private bool movingLeft { get; set; }
    [Networked] private bool movingRight { get; set; }
    [Networked] public bool running { get; set; }
    [Networked] public bool crouching { get; set; }
    [Networked] public bool inAir { get; set; }
    [Networked] public bool landing { get; set; }
    
    /// <summary>
    /// These three timing floats are local and start at 0 on each peer.
    /// </summary>
    private float ungroundedTime;
    private float groundedTime;
    private float landingTime;

    /// <summary>
    /// A plain public int, serialized and set in the inspector, unlike the networked
    /// climbLadderLayer bool.
    /// </summary>
    public int tpp_climbLadderLayer;
    
    #endregion

    #region Custom animations
    [Header("Custom Animation")]
    public bool isCustomAnimation;
    private float customLayerWeight;
    public float customAnimTimer;
    #endregion

    #endregion

    #region Camera Landing
    [Header("Camera Landing & Sway")]
    [FormerlySerializedAs("cameraMain")] public Camera myCamera;
    public Camera exclamationCamera;
    public Transform cameraLandTransform;
    public CameraShake cameraShake;
    public float fallingVelocity;
    public bool isNormalLanding;
    public bool isDamagingLanding;
    public AudioClip heavyLandClip;
    #endregion


    #region climbing

    [Header("Climbing")]
    public bool isClimbing;
    public PlaySound climbLadderFootstep;
    public Ladder climbedLadder;
    public Vector3 currentClimbPosition;
    /// <summary>
    /// Networked and private, so only this class reads it, but all peers receive it.
    /// </summary>
    [Networked] private float climbSpeed { get; set; }
    #endregion

    #region ledge climbing
    [Header("Ledge climbing")]
    public RaySensor lowLedgeSensor;

    public RaySensor highLedgeSensor;
    public float jumpingTimer;
    private bool ledgeJumpDelay;
    public bool ledgeJumpActive;
    private float ledgeJumpOff;
    private float ledgeObstructedTimer;
    private float ledgeJumpDelayTimer;

    public AudioClip ledgeJumpClip;


    #endregion

    #region posessions

    [Header("Current posession")]
    public Posession currentPosession;

    public Posession currentPosessionInfo;
    public PosessionUI posessionUI;
    /// <summary>
    /// A networked string with SerializeField, replicated like currentGroundTag.
    /// </summary>
    [Networked, SerializeField] public string currentPosessionNumber { get; set; }
    
    public List<PosessionTrigger> currentTriggers;

    public PosessionTrigger infoTrigger;

    /// <summary>
    /// Replicated flag; a write on a peer without state authority does not reach the others.
    /// </summary>
    [Networked] public bool doingIllegalStuff { get; set; }

    #endregion

    #region pause menu

    [Header("Pause Menu")]
    public GameObject pauseMainObj;
    public GameObject pauseCanvas;
    public PauseMenu pauseMenu;

    public bool pauseActive;
    
    #endregion

    #region UI
    [Header("UI")]
    public CanvasGroup mainCanvas;
    public Image crosshair;
    public Image damageFillImage;
    public Image damageFillImage2;

    public GameObject armorUI;
    public Image armorFillImage;
    
    public GameObject standingUI;
    public GameObject crouchedUI;

    public Animation fadeUI;

    public RefreshLayoutUI refreshPlayerInfo;
    public TextMeshProUGUI moneyTxt;
    public TextMeshProUGUI xpTxt;
    public TextMeshProUGUI levelTxt;

    public TextMeshProUGUI quotaTxt;
    public Image quotaTxtOutline;
    /// <summary>
    /// Color32 stores each channel as a byte from 0 to 255; for example, (255, 0, 0, 255) is opaque
    /// red.
    /// </summary>
    public Color32 quotaAboveCol;
    public Color32 quotaBelowCol;

    public GameObject daysLeftUI;
    public TextMeshProUGUI daysLeftTxt;
    public TextMeshProUGUI yourCutTxt;
    public TextMeshProUGUI timeTxt;

    public Image timeOfDayImg;
    public Sprite nighttimeSprite;
    public Sprite daytimeSprite;

    public TextMeshProUGUI currentDayTxt;
    private float refreshCurrentDayTimer;
    public RefreshLayoutUI timeGroupRefresh;

    public Color32 badUIColor;
    public Color32 neutralUIColor;
    
    public Sprite toolSprite;
    public Sprite skillSprite;
    public Sprite lockSprite;
    public Sprite masterKeySprite;
    public Sprite alarmSprite;
    public Sprite vipItemSprite;
    public Sprite requestedSprite;
    public Sprite vipPlusRequestedSprite;

    public CanvasGroup markerGroup;
    public TextMeshProUGUI markerTxt;

    public CanvasGroup returnHomeGroup;
    public TextMeshProUGUI returnHomeTimerTxt;
    
    public CanvasGroup mapWarningGroup;
    public TextMeshProUGUI mapWarningTimerTxt;

    public CanvasGroup tutorialEndGroup;
    public TextMeshProUGUI tutorialEndTimerTxt;

    public AudioClip lastDayWarningClip;
    public AudioClip quotaReachedClip;

    public GameObject fuelUI;
    public UnityEngine.UI.Image fuelFill;
    
    /// <summary>
    /// Local timer and flag; both start at 0 and false.
    /// </summary>
    private float hideMarkerTimer;
    private bool markerTextShown;

    public Image staminaFill;

    public CollectedLootUI lootUI;
    public Subtitles subtitles;
    public TextMeshProUGUI vectorPositionTxt;
    public GameObject minimapDirections;

    public GameObject visibilityUI;
    public CanvasGroup visibilityGroup;
    public UnityEngine.UI.Image eyeFill;

    public CanvasGroup noiseIconGroup;

    public GameObject hearingUI;
    public CanvasGroup hearingHintGroup;
    public UnityEngine.UI.Image hearImage;

    public UnityEngine.UI.Image hearFillImg;
    #endregion

    #region voice

    [Header("Voice")]
    public GameObject voiceUI;
    public UnityEngine.UI.Image microphoneImg;

    public Recorder recorder;
    #endregion

    #region Unstuck
    [Header("Unstucking")]
    public bool unstuckingActive;
    /// <summary>
    /// Both start at 0 and Vector3.zero on each instance.
    /// </summary>
    private float unstuckTimer;
    private Vector3 stuckPosition;
    #endregion

    #region UI messages
    [Header("UI Message")]
    public Animation messageAnimation;
    public CanvasGroup messageGroup;

    public TextMeshProUGUI messageTxt;
    public Image messageBG;

    private float messageTimer;
    [HideInInspector] public bool messageShow;

    public Color32 goodMessageColor;
    public Color32 badMessageColor;
    public Color32 specialMessageColor;

    public Color32 lastDayBadColor;
    public Color32 lastDayGoodColor;
    #endregion

    /// <summary>
    /// A public list that Unity serializes, so on a loaded object it holds whatever was saved in
    /// the inspector.
    /// </summary>
    public List<QueuedMessage> queuedMessageList;
    /// <summary>
    /// Starts at 0 and is not tied by its type to the list's count, so an index read from it is
    /// valid only while it is below queuedMessageList.Count.
    /// </summary>
    public int currentMessageShow;

    #region Invisibility

    [Header("Invisibility")]
    public bool isInvisible;
    public float invisibilityTimer;
    public AudioClip enableInvisibleClip;
    public AudioClip disableInvisibleClip;
    /// <summary>
    /// Private array without SerializeField, so it is null until code fills it; handRenderers below
    /// is public and comes from the inspector instead.
    /// </summary>
    private MeshRenderer[] allRenderers;
    public SkinnedMeshRenderer[] handRenderers;
    /// <summary>
    /// Also unserialized and null until assigned.
    /// </summary>
    private SkinnedMeshRenderer[] characterMeshes;
    
    #endregion

    #region Audio sources & mixers

    [Header("Audio")]
    public AudioMixer mainMixer;
    public AudioSource sfxSource;
    public AudioSource musicSfxSource;
    public AudioSource flashlightClickSource;
    public AudioSource heartbeatSource;

    public AudioClip relockDoorClip;
    public AudioClip markClip;
    public AudioClip healClip;

    public AudioClip crouchDownClip;
    public AudioClip crouchUpClip;
    public AudioClip microOnClip;
    public AudioClip microOffClip;

    public List<AudioClip> bushMoveClips;
    private bool bushNoise;
    private float bushNoiseOff;
    
    #endregion

    #region Chat

    [Header("Chat")]
    public GameObject chatCanvas;
    public GameObject chatInputObj;
    public TMP_InputField chatField;
    public GameObject chatMessageObj;
    public Color32 myNickColor;
    public Color32 othersColor;
    public Color32 joinedColor;
    public Color32 leftColor;
    public bool chatActive;
    
    #endregion

    #region Bools and Others

    [Header("Bools and others")]
    public float playtime;
    /// <summary>
    /// A byte holds 0 to 255, and incrementing it past 255 wraps to 0 in C#'s default unchecked
    /// context; it is networked and shown in the inspector through SerializeField.
    /// </summary>
    [Networked, SerializeField] private byte Heartbeat { get; set; }
    /// <summary>
    /// A plain local bool, so each peer keeps its own value; it is not replicated like the
    /// networked members.
    /// </summary>
    private bool hasStateAuthority;

    public BaseFirstPersonController characterController;
    public MouseLook mouseLook;
    public CharacterMovement characterMovement;
    public Rigidbody myRigidbody;
    /// <summary>
    /// Networked float, so proxies read the state-authority peer's value rather than one from their
    /// own Rigidbody.
    /// </summary>
    [Networked, SerializeField] public float rigidVelocity { get; set; }

    public GameObject cameraObject;
    public GameObject ownerThings;

    #region Sensors

    public RaySensor spotSensor;
    public RaySensor exclamationSensor;
    #endregion

    #region Map Bounds

    [Header("Map bounds")] 
    public GameObject boundsSniper;
    /// <summary>
    /// Hidden but still serialized public flag; showMapExitWarning below is declared the same way.
    /// </summary>
    [HideInInspector] public bool spawnedBoundsSniper;
    private bool playedMapBoundSeq;
    /// <summary>
    /// A plain int that starts at 0, held separately on each peer.
    /// </summary>
    public int amountOfExitTriggers;
    [HideInInspector] public bool showMapExitWarning;
    private float exitMapWarningTimer;
    private bool sailingSeas;
    #endregion
   
    #region Rare Events

    /// <summary>
    /// Local float that starts at 0 on each instance.
    /// </summary>
    private float randomDeathTimer;
    #endregion
    #endregion
}

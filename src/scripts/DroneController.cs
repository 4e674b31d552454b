/*
 * Drives a networked drone that one player flies. Only the copy with Fusion state authority reads
 * input, moves the Rigidbody and runs the timers; other copies stay kinematic and only follow the
 * networked volume and pitch for the motor sound. Update calls Inputs and then CheckThings each
 * frame, and FixedUpdate moves the body from the values Inputs leaves behind. Upgrades arrive as a
 * string in CheckUpgrades and switch on the beeper, scanner, invisibility, auto return and hacking
 * features. Hacking is a small minigame: a prompt, then BeginHack, then CheckThings polling each
 * frame, ending in WinHack or HackFail.
 */
using Fusion;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DroneController : NetworkBehaviour
{
    /// <summary>
    /// Leash radius in world units from the player. Beyond 65% of it the noise effect starts, at
    /// 85% the glitch and weak-signal UI appear, and past 100% the drone is deactivated. Each
    /// upgrade with increaseMaxDistance adds to it.
    /// </summary>
    public float maxDistance = 30f;

    public Rewired.Player rewiredPlayer;

    public Transform camTransform;

    Rigidbody rigid;
    /// <summary>
    /// Local-space drive vector (y = upDown, z = verticalLerp), rebuilt in moveCharacter. Update
    /// also uses its magnitude for sound and turn speed.
    /// </summary>
    Vector3 movement;
    Quaternion deltaRotation;
    /// <summary>
    /// Turn multiplier set in Update: 1.25 while moving faster than 0.1, otherwise 1.
    /// </summary>
    float rotateSpeed;

    public Micosmo.SensorToolkit.RaySensor sensor;
    public Micosmo.SensorToolkit.RaySensor frontSensor;
    public Micosmo.SensorToolkit.RaySensor backSensor;

    public AudioSource droneSound;
    public AudioSource noiseSound;
    public AudioSource sfxSource;
    FPP_Player player;

    public CameraFilterPack_NewGlitch4 noiseEffect;
    public CameraFilterPack_FX_Glitch1 glitchEffect;

    public float noiseEffectPower;
    public float distFromPlayer;

    public GameObject weakSignalObj;

    /// <summary>
    /// Networked so that every copy of the drone can ease its droneSound toward the values the
    /// authority computes.
    /// </summary>
    [Networked] public float volume { get; set; }
    [Networked] public float pitch { get; set; }

    Vector3 posLerp;

    /// <summary>
    /// Smoothed forward/back input in the range of about -1..1. Obstruction sensors cap it, and
    /// Update keeps it from settling below -0.5.
    /// </summary>
    public float verticalLerp;

    /// <summary>
    /// Smoothed vertical input that eases toward 1, -1 or 0 depending on the fly up/down buttons.
    /// </summary>
    float upDown;
    /// <summary>
    /// Target yaw in degrees. The body is slerped toward it in moveCharacter.
    /// </summary>
    float rotY;

    /// <summary>
    /// Camera tilt angles applied in Update. Pitch is 3× verticalLerp, and roll reaches up to ±6
    /// degrees while turning.
    /// </summary>
    float rotForwardBack;
    float rotLeftRight;

    /// <summary>
    /// Objects that only the controlling player should see. Start enables them on the authority
    /// copy.
    /// </summary>
    public List<GameObject> ownerThings;

    //Message

    public Animation messageAnim;
    public TextMeshProUGUI messageTxt;

    float messageTimer;
    bool displayMessage;

    public Image crosshair;
    public GameObject upgradesObject;
    public TextMeshProUGUI upgradesListTxt;

    public GameObject detectionTxtObj;
    public TextMeshProUGUI detectionTxt;

    bool isSeen;
    float seenOffTimer;

    public AudioClip uiClick;

    public RefreshLayoutUI refreshControlsLayout;

    [Header("Markers")]
    public GameObject markerPrefab;

    public List<Color32> markerColors;

    public AudioClip markerClip;

    /// <summary>
    /// Every object tagged DroneMarker in the scene, rebuilt by CheckSpawnedMarkers. Its count
    /// decides both the marker limit and the color index.
    /// </summary>
    public List<GameObject> spawnedMarkers;

    [Header("Upgrades")]
    public string customProperty;

    public List<DroneUpgrade> upgradeList;

    public TerrainScannerDEMO.SensorDetector scannerEffect;

    [Header("Beeper")]
    public bool beeperInstalled;

    public List<GameObject> beeperUsePrompts;
    public TextMeshProUGUI beeperCooldownTxt;
    public AudioClip beepSound;
    public Material beeperScannerMat;
    /// <summary>
    /// Accumulates time so that the cooldown labels update only every 0.25 s.
    /// </summary>
    float checkCooldownTimer;

    public NetworkObject beeperAlertPrefab;

    [Header("Scanner")]
    public bool scannerInstalled;
    public AudioClip scannerClip;

    public Micosmo.SensorToolkit.RangeSensor scannerSensor;

    public Waypoint_Indicator droneScannerIndicator;

    public List<GameObject> scannerUsePrompts;
    public TextMeshProUGUI scannerCooldownTxt;

    public Material scannerMat;

    [Header("Auto Return")]
    public bool autoReturn;


    [Header("Invisibility")]
    public bool isInvisible;
    MeshRenderer[] myRenderers;
    public Material invisibleMat;


    [Header("Hacking")]
    public bool hackingModuleInstalled;
    public Micosmo.SensorToolkit.RaySensor interactSensor;
    public InteractPrompt prompt;
    public GameObject currentDetected;
    GameObject hackedObject;
    bool canInteract = true;
    public TextMeshProUGUI hackPromptTxt;

    bool isHacking;
    public GameObject mainHackPage;
    public TextMeshProUGUI firstNrTxt;
    public TextMeshProUGUI secondNrTxt;

    /// <summary>
    /// Two-digit target shown in firstNrTxt. Pressing Use while secondNrTxt shows the same text
    /// wins the hack.
    /// </summary>
    public int correctNumber;
    /// <summary>
    /// Five candidates that secondNrTxt cycles through. One random slot is overwritten with
    /// correctNumber, so the target always appears at least once.
    /// </summary>
    public List<int> randomizedNumbers;
    /// <summary>
    /// Time since the last change of secondNrTxt. A change happens once it passes 0.6 s.
    /// </summary>
    float changeNumberTimer;

    bool failedHack;
    float failHackTimer;

    public GameObject failHackPage;
    public GameObject hackSuccessfulPage;

    public TextMeshProUGUI remainingHacksTxt;


    bool goodHack;
    float goodHackTimer;

    /// <summary>
    /// Time since the hack began. Use presses count only after 0.25 s.
    /// </summary>
    float hackInputDelay;

    //Markers
    float checkMarkersTimer;

    private void Start()
    {
        // Rewired player 0 is the local input source. The drone does not pick a player per
        // instance.
        rewiredPlayer = ReInput.players.GetPlayer(0);
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<FPP_Player>();
        // Starting yaw comes from the spawn rotation, so the first moveCharacter step does not
        // snap the drone to yaw 0.
        rotY = transform.localEulerAngles.y;

        rigid = this.gameObject.GetComponent<Rigidbody>();

        // Registers in the shared drone list. OnDestroy removes it again.
        WorldManager.Instance.allDrones.Add(this.gameObject);

        if(Object.HasStateAuthority)
        {
            // Only the authority simulates physics. Remote copies stay kinematic so that physics
            // does not fight the network-synced transform.
            rigid.isKinematic = false;

            foreach (GameObject obj in ownerThings)
            {
                obj.gameObject.SetActive(true);
            }

            CheckSpawnedMarkers();
        }
        else
        {
            rigid.isKinematic = true;
        }
    }

    private void OnDestroy()
    {
        WorldManager.Instance.allDrones.Remove(this.gameObject);
    }

    /// <summary>
    /// Rebuilds spawnedMarkers from a scene-wide tag search rather than tracking spawns and
    /// removals. This way markers destroyed through RPC or by another peer drop out on the next
    /// call.
    /// </summary>
    public void CheckSpawnedMarkers()
    {
        GameObject[] markers = GameObject.FindGameObjectsWithTag("DroneMarker");

        spawnedMarkers.Clear();

        foreach(GameObject obj in markers)
        {
            spawnedMarkers.Add(obj);
        }
    }

    //HACKING

    public void BeginHack()
    {
        // Starts the hacking minigame on currentDetected. It locks out new interactions, fills
        // randomizedNumbers and shows the hack page, after which CheckThings drives the minigame
        // each frame.
        sfxSource.PlayOneShot(uiClick, 0.75f);

        canInteract = false;
        isHacking = true;
        hackedObject = currentDetected;
        hackInputDelay = 0;

        randomizedNumbers.Clear();

        for(int i = 0; i < 5; i++)
        {
            // Random.Range with ints excludes the upper bound, so each value is in the range
            // 10..98.
            randomizedNumbers.Add(UnityEngine.Random.Range(10, 99));
        }

        correctNumber = UnityEngine.Random.Range(10, 99);
        randomizedNumbers[UnityEngine.Random.Range(0, randomizedNumbers.Count)] = correctNumber;

        firstNrTxt.text = correctNumber.ToString();

        // The timer starts at 0.5 against a 0.6 threshold, so the first number appears after about
        // 0.1 s instead of a full interval.
        changeNumberTimer = 0.5f;

        hackPromptTxt.text = I2.Loc.LocalizationManager.GetTranslation("drone hacking desc");
        // Fills the {k1} placeholder in the localized text with the key currently bound to Use,
        // the action CheckThings listens for.
        hackPromptTxt.text = hackPromptTxt.text.Replace("{k1}", player.interactUI.GetAndReturnKey("Use"));

        mainHackPage.SetActive(true);
    }

    [Rpc]
    public void RPC_SetSeen(float anger, float angerThreshold)
    {
        isSeen = true;
        seenOffTimer = 0;

        float t = (anger / angerThreshold) * 100;

        if(t > 100)
        {
            t = 100;
        }

        detectionTxt.text = "[" + Mathf.RoundToInt(t).ToString() + "%]";
    }

    /// <summary>
    /// Runs when the interact sensor picks something up. It shows a prompt only for a locked Keypad
    /// or an enabled SecurityCamera, and only when hacks remain and the hacking module is
    /// installed, or for a DroneMarker that can be removed. In every other case the prompt stays
    /// hidden but currentDetected is kept.
    /// </summary>
    public void InteractDetected()
    {
        prompt.gameObject.SetActive(false);

        // During a hack or its result screen, detections are ignored. CheckThings later calls
        // ForceInteractSensor to look again.
        if(!canInteract)
        {
            currentDetected = null;
            return;
        }

        currentDetected = interactSensor.GetNearestDetection();

        if(currentDetected == null)
        {
            return;
        }

        // && binds tighter than ||, so this reads as (a locked keypad) or (an enabled camera).
        if(currentDetected.GetComponent<Keypad>() && currentDetected.GetComponent<Keypad>().isUnlocked == false || currentDetected.GetComponent<SecurityCamera>() && currentDetected.GetComponent<SecurityCamera>().isDisabled == false)
        {
            if (player.droneManager.remainingHacks > 0 && hackingModuleInstalled)
            { 
                prompt.text.text = "[" + player.interactUI.GetAndReturnKey("Interact") + "] " + I2.Loc.LocalizationManager.GetTranslation("begin hacking");
                prompt.gameObject.SetActive(true);

                return;
            }
        }
        else if(currentDetected.GetComponent<DroneMarker>())
        {
            prompt.text.text = "[" + player.interactUI.GetAndReturnKey("Interact") + "] " +  I2.Loc.LocalizationManager.GetTranslation("remove marker");
            prompt.gameObject.SetActive(true);

            return;
        }
    }

    /// <summary>
    /// Clears the current target and hides the prompt when the interact sensor loses it.
    /// </summary>
    public void InteractLost()
    {
        currentDetected = null;

        prompt.gameObject.SetActive(false);
    }

    //SCANNER

    public void ActivateScan(float dist, float duration, Material mat)
    {
        scannerEffect.StartSensor(dist, duration, mat);
    }

    //MESSAGE

    public void DisplayMessage(string message, float time = 3.5f)
    {
        messageAnim.Play("promptFade");
        messageTxt.text = message;
        displayMessage = true;
        messageTimer = time;
    }

    /// <summary>
    /// Formats a position as whole numbers. Mathf.RoundToInt rounds .5 to the even integer, so
    /// (1.6, -0.4, 2.5) becomes "(2, 0, 2)".
    /// </summary>
    public string RoundVector(Vector3 vector3)
    {
        float x = vector3.x;
        float y = vector3.y;
        float z = vector3.z;

        x = Mathf.RoundToInt(x);
        y = Mathf.RoundToInt(y);
        z = Mathf.RoundToInt(z);

        var text = "(" + x.ToString() + ", " + y.ToString() + ", " + z.ToString() + ")";

        return text;
    }

    /// <summary>
    /// Runs one scan pulse with a fixed radius of 20. It checks the shared cooldown, starts the
    /// visual sweep, pulses the range sensor and tags what was found with waypoint indicators or
    /// highlights.
    /// </summary>
    public void ActivateScanner()
    {
        if(player.droneManager.scannerCooldown || !scannerInstalled)
        {
            return;
        }

        float radius = 20;

        sfxSource.PlayOneShot(scannerClip);

        // The cooldown is started before the scan runs, so a second press in the same frame is
        // already blocked.
        player.droneManager.ScannerCooldown();
        ActivateScan(radius, 2.5f, scannerMat);

        // The sensor radius is set to match the visual sweep before Pulse, so detections and the
        // effect cover the same sphere.
        scannerSensor.Sphere.Radius = radius;
        scannerSensor.Pulse();

        var detections = scannerSensor.GetDetections();

        // Removes every existing DroneWaypoint object so that only results from this scan remain.
        GameObject[] waypointObjects = GameObject.FindGameObjectsWithTag("DroneWaypoint");

        if(waypointObjects.Length > 0)
        {
            foreach (GameObject obj in waypointObjects)
            {
                Destroy(obj);
            }
        }

        // Each detection is handled by the first matching branch only; the continue skips the
        // rest. Cameras are also marked across the network, and NPCs get a highlight instead of a
        // waypoint.
        foreach (var obj in detections)
        {
            var dist = Vector3.Distance(transform.position, obj.transform.position);

            if (obj.GetComponent<SecurityCamera>())
            {
                StartCoroutine(SpawnWaypointIndicator(I2.Loc.LocalizationManager.GetTranslation("Security camera"), obj.transform.position, dist));

                obj.GetComponent<SecurityCamera>().RPC_Mark(true);

                continue;
            }

            if(obj.GetComponent<Keypad>())
            {
                StartCoroutine(SpawnWaypointIndicator(I2.Loc.LocalizationManager.GetTranslation("Security keypad") + " - " + obj.GetComponent<Keypad>().keypadName, obj.transform.position, dist));
                continue;
            }

            if(obj.GetComponent<Note>())
            {
                StartCoroutine(SpawnWaypointIndicator(I2.Loc.LocalizationManager.GetTranslation("Note"), obj.transform.position, dist));
                continue;
            }

            if(obj.GetComponent<NPC_Hitbox>())
            {
                obj.GetComponent<NPC_Hitbox>().assignedNPC.Highlight(60);
                continue;
            }

            // Only pickups whose assigned item is flagged as an upgrade get a waypoint; other
            // pickups are skipped.
            if(obj.GetComponent<Pickupable>() && obj.GetComponent<Pickupable>().assignedItem != null && obj.GetComponent<Pickupable>().assignedItem.isItemUpgrade)
            {
                StartCoroutine(SpawnWaypointIndicator(I2.Loc.LocalizationManager.GetTranslation("Upgrade module"), obj.transform.position, dist));
                continue;
            }
        }
    }

    /// <summary>
    /// Delays each indicator in proportion to its distance, so indicators appear outward like the
    /// sweep. An object 20 units away shows up after 0.8 s.
    /// </summary>
    public IEnumerator SpawnWaypointIndicator(string name, Vector3 position, float delay)
    {
        Waypoint_Indicator instantiatedIndicator;

        yield return new WaitForSeconds(delay / 25);

        instantiatedIndicator = Instantiate(droneScannerIndicator, position, Quaternion.identity);
        instantiatedIndicator.textDescription = name;
    }

    //BEEPER

    public void ActivateBeeper()
    {
        if(player.droneManager.beeperCooldown || !beeperInstalled)
        {
            return;
        }

        player.droneManager.BeeperCooldown();
        ActivateScan(20, 5f, beeperScannerMat);

        Runner.Spawn(beeperAlertPrefab, transform.position, Quaternion.identity);

        RPC_Beeper();
    }

    //INVISIBILITY

    [Rpc]
    public void RPC_SetInvisible()
    {
        isInvisible = true;
        myRenderers = GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer renderer in myRenderers)
        {
            renderer.material = invisibleMat;
        }
    }

    [Rpc]
    public void RPC_Beeper()
    {
        sfxSource.PlayOneShot(beepSound);
    }

    /// <summary>
    /// Clears and then re-runs detection, so an object still in front of the sensor gets its prompt
    /// back after interaction is unlocked.
    /// </summary>
    public void ForceInteractSensor()
    {
        InteractLost();
        InteractDetected();
    }

    /// <summary>
    /// Turns the upgrade string into upgradeList and applies each upgrade's effects, then rebuilds
    /// the numbered upgrades text.
    /// </summary>
    public void CheckUpgrades(string upgrades)
    {
        // The lookup by tag in Start may not have run yet when this is called, so the
        // WorldManager's local player is used as a fallback.
        if(player == null)
        {
            player = WorldManager.Instance.localPlayer;
        }

        // Both use prompts are hidden first. They come back on only if an upgrade in this string
        // unlocks them.
        foreach (GameObject obj in beeperUsePrompts)
        {
            obj.gameObject.SetActive(false);
        }
        foreach (GameObject obj in scannerUsePrompts)
        {
            obj.gameObject.SetActive(false);
        }

        customProperty = upgrades;
        upgradeList.Clear();

        for (int i = 0; i < player.droneManager.allUpgrades.Count; i++)
        {
            if(customProperty.Contains(player.droneManager.allUpgrades[i].upgradeID))
            {
                upgradeList.Add(player.droneManager.allUpgrades[i]);
            }
        }

        if(upgradeList.Count <= 0)
        {
            upgradesListTxt.text = I2.Loc.LocalizationManager.GetTranslation("none");
        }
        else
        {
            upgradesListTxt.text = "";

            for(int i = 0; i < upgradeList.Count; i++)
            {
                if(upgradeList[i].increaseMaxDistance > 0)
                {
                    // This adds to the current value, so each call stacks increases on top of any
                    // earlier ones.
                    maxDistance += upgradeList[i].increaseMaxDistance;
                }

                if(upgradeList[i].unlockBeeper)
                {
                    beeperInstalled = true;

                    foreach (GameObject obj in beeperUsePrompts)
                    {
                        obj.gameObject.SetActive(true);
                    }
                }

                if(upgradeList[i].unlockScanner)
                {
                    scannerInstalled = true;

                    foreach (GameObject obj in scannerUsePrompts)
                    {
                        obj.gameObject.SetActive(true);
                    }
                }

                if(upgradeList[i].unlockInvisibility)
                {
                    RPC_SetInvisible();
                }

                if(upgradeList[i].unlockAutoReturn)
                {
                    autoReturn = true;
                }

                if(upgradeList[i].unlockHacking)
                {
                    hackingModuleInstalled = true;
                }

                // An empty description prints "n. Name". Otherwise it prints "n. Name
                // (Description)", both localized and numbered from 1.
                if(upgradeList[i].upgradeDesc == "")
                {
                    upgradesListTxt.text += (i + 1).ToString() + ". " + I2.Loc.LocalizationManager.GetTranslation(upgradeList[i].upgradeName) + "\n";
                }
                else
                {
                    upgradesListTxt.text += (i + 1).ToString() + ". " + I2.Loc.LocalizationManager.GetTranslation(upgradeList[i].upgradeName) + " (" + I2.Loc.LocalizationManager.GetTranslation(upgradeList[i].upgradeDesc) + ")" + "\n";
                }
            }
        }

        upgradesObject.GetComponent<RefreshLayoutUI>().Refresh();
    }

    //SPOT

    public void SpotSensorDetected()
    {
        GameObject halfVector = sensor.GetNearestDetection();

        if(halfVector.GetComponent<SecurityCamera>())
        {
            halfVector.GetComponent<SecurityCamera>().RPC_Mark(true);
        }

        if(halfVector.GetComponent<NPC_Hitbox>())
        {
            halfVector.GetComponent<NPC_Hitbox>().assignedNPC.Highlight(60);
        }
    }

    //Markers

    public void PlaceMarker()
    {
        // Allows at most three markers: the counts 0, 1 and 2 pass. That count is also the index
        // into markerColors, so the list needs at least three colors.
        if(spawnedMarkers.Count > 2)
        {
            DisplayMessage(I2.Loc.LocalizationManager.GetTranslation("marker limit reached"));
            return;
        }

        var hittedObj = sensor.GetNearestDetection();

        if(hittedObj != null)
        {
            var vector = sensor.GetDetectionRayHit(hittedObj).Point;

            // Pulls the hit point 0.25 units back toward the drone so the marker sits in front of
            // the surface instead of inside it.
            vector = Vector3.MoveTowards(vector, this.transform.position, 0.25f);

            var marker = Runner.Spawn(markerPrefab, vector, Quaternion.identity).GetComponent<DroneMarker>();
            marker.RPC_SetColor(markerColors[spawnedMarkers.Count]);

            sfxSource.PlayOneShot(markerClip);
            DisplayMessage(I2.Loc.LocalizationManager.GetTranslation("marker placed") + " " + RoundVector(vector));
        }

        CheckSpawnedMarkers();
    }

    //CONTROLS

    public void Inputs()
    {
        // Mouse X and the sideways movement axis are summed and then clamped to -1..1, so both can
        // steer but together they turn no faster than either at full input.
        float x = rewiredPlayer.GetAxisRaw("Mouse X") + rewiredPlayer.GetAxisRaw("Movement sideways");

        if(x > 1)
        {
            x = 1;
        }
        if(x < -1)
        {
            x = -1;
        }

        if(x > 0.01f)
        {
            // Turn rate scales with the current roll, which starts at 0 and eases toward 6
            // degrees, so turns ramp up smoothly. At full input with rotateSpeed 1.25 and roll 6,
            // that is 20·1.25·6 = 150 degrees per second.
            rotY += Time.deltaTime * 20 * rotateSpeed * x * Mathf.Abs(rotLeftRight);

            rotLeftRight = Mathf.Lerp(rotLeftRight, -6 * x, Time.deltaTime * 5);
        }
        else if(x < -0.01f)
        {
            rotY -= Time.deltaTime * 20 * rotateSpeed * -x * Mathf.Abs(rotLeftRight);

            rotLeftRight = Mathf.Lerp(rotLeftRight, 6 * -x, Time.deltaTime * 5);
        }
        else
        {
            // Roll returns to level three times faster than it builds up.
            rotLeftRight = Mathf.Lerp(rotLeftRight, 0, Time.deltaTime * 15);
        }

        if(rewiredPlayer.GetButton("fly up drone"))
        {
            // Climbing and descending ease in at rate 2.5 and settle back to zero at rate 5.
            upDown = Mathf.Lerp(upDown, 1, Time.deltaTime * 2.5f);
        }
        else if(rewiredPlayer.GetButton("fly down drone"))
        {
            upDown = Mathf.Lerp(upDown, -1, Time.deltaTime * 2.5f);
        }
        else
        {
            upDown = Mathf.Lerp(upDown, 0, Time.deltaTime * 5f);
        }

        //DRONE UTILITY

        if(rewiredPlayer.GetButtonDown("drone beeper"))
        {
            ActivateBeeper();
        }

        if (rewiredPlayer.GetButtonDown("drone scanner"))
        {
            ActivateScanner();
        }

        if (rewiredPlayer.GetButtonDown("drone upgrades"))
        {
            upgradesObject.gameObject.SetActive(!upgradesObject.gameObject.activeInHierarchy);
            sfxSource.PlayOneShot(uiClick, 0.75f);
        }

        if (rewiredPlayer.GetButtonDown("drone place marker"))
        {
            PlaceMarker();
        }

        //INTERACT

        if (currentDetected != null)
        {
            if (canInteract)
            {
                if (player.rewiredPlayer.GetButtonDown("Interact"))
                {
                    if(currentDetected.GetComponent<Keypad>() && currentDetected.GetComponent<Keypad>().isUnlocked == false || currentDetected.GetComponent<SecurityCamera>() && currentDetected.GetComponent<SecurityCamera>().isDisabled == false)
                    {
                        if (player.droneManager.remainingHacks > 0 && hackingModuleInstalled)
                        {
                            if (currentDetected.GetComponent<Highlight>())
                            {
                                currentDetected.GetComponent<Highlight>().HighlightMe();
                            }

                            // The prompt being active shows that InteractDetected accepted this
                            // target, so the hack starts only for a target that was prompted.
                            if (prompt.gameObject.activeInHierarchy)
                            {
                                BeginHack();
                                prompt.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        if(currentDetected.GetComponent<DroneMarker>() && player.rewiredPlayer.GetButtonDown("Interact") && prompt.gameObject.activeInHierarchy)
                        {
                            currentDetected.GetComponent<DroneMarker>().RPC_Destroy();

                            CheckSpawnedMarkers();

                            prompt.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends the hack as a failure and shows the fail page for 1 s. When the timer runs out,
    /// CheckThings restores canInteract and re-runs detection.
    /// </summary>
    public void HackFail()
    {
        isHacking = false;
        mainHackPage.SetActive(false);
        failHackPage.SetActive(true);

        failedHack = true;
        failHackTimer = 1;
    }

    /// <summary>
    /// Unlocks the keypad or disables the camera across the network, shows the success page for 1.5
    /// s and spends one of the player's remaining hacks.
    /// </summary>
    public void WinHack()
    {
        isHacking = false;

        if(hackedObject.GetComponent<Keypad>())
        {
            hackedObject.GetComponent<Keypad>().RPC_Unlocked(true);
        }
        else if(hackedObject.GetComponent<SecurityCamera>())
        {
            hackedObject.GetComponent<SecurityCamera>().RPC_SetDisabled();
        }

        mainHackPage.SetActive(false);
        hackSuccessfulPage.SetActive(true);


        goodHack = true;
        goodHackTimer = 1.5f;

        player.droneManager.remainingHacks -= 1;
        remainingHacksTxt.text = I2.Loc.LocalizationManager.GetTranslation("remaining hacks") + ": " + player.droneManager.remainingHacks.ToString();
    }

    /// <summary>
    /// Runs the frame timers on the authority copy: the hack result pages, the hacking minigame,
    /// marker list refresh, cooldown labels, the seen indicator and the message fade.
    /// </summary>
    public void CheckThings()
    {
        if(goodHack)
        {
            goodHackTimer -= Time.deltaTime;

            if(goodHackTimer <= 0)
            {
                goodHackTimer = 0;
                goodHack = false;
                hackSuccessfulPage.SetActive(false);

                canInteract = true;

                ForceInteractSensor();
            }
        }

        if(failedHack)
        {
            failHackTimer -= Time.deltaTime;

            if(failHackTimer <= 0)
            {
                failHackTimer = 0;
                failedHack = false;
                failHackPage.SetActive(false);

                canInteract = true;

                ForceInteractSensor();
            }
        }

        if(isHacking)
        {
            changeNumberTimer += Time.deltaTime;

            if(changeNumberTimer > 0.6f)
            {
                changeNumberTimer = 0;

                int randomNr = -1;

                randomNr = UnityEngine.Random.Range(0, randomizedNumbers.Count);

                // Rerolls so that the shown number always changes, which makes each 0.6 s tick
                // visible even when the same value appears in several slots.
                while(randomizedNumbers[randomNr].ToString() == secondNrTxt.text)
                {
                    randomNr = UnityEngine.Random.Range(0, randomizedNumbers.Count);
                }

                secondNrTxt.text = randomizedNumbers[randomNr].ToString();
            }

            // Looking away from the hacked object, or losing it, fails the hack at once.
            if(interactSensor.GetNearestDetection() != hackedObject)
            {
                HackFail();
            }

            hackInputDelay += Time.deltaTime;

            if(rewiredPlayer.GetButtonDown("Use"))
            {
                // Presses in the first 0.25 s are ignored so that a press carried over from
                // starting the hack is not taken as an answer.
                if(hackInputDelay >= 0.25f)
                {
                    // The comparison is on displayed text, so the result is whatever number is on
                    // screen at the moment of the press.
                    if(firstNrTxt.text == secondNrTxt.text)
                    {
                        WinHack();
                    }
                    else
                    {
                        HackFail();
                    }
                }
            }
        }

        //Markers
        checkMarkersTimer += Time.deltaTime;

        if(checkMarkersTimer > 0.25f)
        {
            checkMarkersTimer = 0;

            // A destroyed marker compares equal to null in Unity, so one stale entry triggers a
            // full rebuild of the list.
            foreach (GameObject marker in spawnedMarkers)
            {
                if(marker == null)
                {
                    CheckSpawnedMarkers();
                    break;
                }
            }
        }

        //COOLDOWNS
        checkCooldownTimer += Time.deltaTime;

        if(checkCooldownTimer >= 0.25f)
        {
            checkCooldownTimer = 0;

            if(player.droneManager.scannerCooldown)
            {
                scannerCooldownTxt.text = "[" + Mathf.RoundToInt(player.droneManager.scannerTimer).ToString() + "s]";

                if(!scannerCooldownTxt.gameObject.activeInHierarchy)
                {
                    scannerCooldownTxt.gameObject.SetActive(true);
                    // The controls layout is refreshed whenever a cooldown label appears or
                    // disappears, because showing or hiding it changes the size of the row.
                    refreshControlsLayout.Refresh();
                }
            }
            else if (scannerCooldownTxt.gameObject.activeInHierarchy)
            {
                refreshControlsLayout.Refresh();
                scannerCooldownTxt.gameObject.SetActive(false);
            }

            if (player.droneManager.beeperCooldown)
            {
                beeperCooldownTxt.text = "[" + Mathf.RoundToInt(player.droneManager.beeperTimer).ToString() + "s]";

                if (!beeperCooldownTxt.gameObject.activeInHierarchy)
                {
                    beeperCooldownTxt.gameObject.SetActive(true);
                    refreshControlsLayout.Refresh();
                }
            }
            else if (beeperCooldownTxt.gameObject.activeInHierarchy)
            {
                refreshControlsLayout.Refresh();
                beeperCooldownTxt.gameObject.SetActive(false);
            }
        }

        //SEEN
        detectionTxtObj.SetActive(isSeen);

        if(isSeen)
        {
            seenOffTimer += Time.deltaTime;

            if(seenOffTimer > 0.5f)
            {
                seenOffTimer = 0;
                isSeen = false;
            }
        }

        //MESSAGE

        if(displayMessage)
        {
            messageTimer -= Time.deltaTime;

            if(messageTimer <= 0)
            {
                displayMessage = false;
                messageAnim.Play("messageFadeOut");
            }
        }
    }

    /// <summary>
    /// Every copy eases its motor sound toward the networked volume and pitch. Only the authority
    /// also handles input, distance effects and camera tilt.
    /// </summary>
    private void Update()
    {
        droneSound.volume = Mathf.Lerp(droneSound.volume, volume, Time.deltaTime * 5);
        droneSound.pitch = Mathf.Lerp(droneSound.pitch, pitch, Time.deltaTime * 5);

        if (Object.HasStateAuthority)
        {
            Inputs();
            CheckThings();

            if(upgradesObject.activeInHierarchy)
            {
                crosshair.enabled = false;
            }
            else
            {
                crosshair.enabled = true;
            }

            // Louder and higher with speed. At the full diagonal magnitude of about 1.41, volume
            // is about 0.54 and pitch about 1.13.
            volume = 0.35f + movement.magnitude / 7.5f;
            pitch = 0.85f + movement.magnitude / 5;

            if(verticalLerp < -0.5f)
            {
                verticalLerp = -0.5f;
            }

            if(movement.magnitude > 0.1f)
            {
                rotateSpeed = 1.25f;
            }
            else
            {
                rotateSpeed = 1;
            }

            distFromPlayer = Vector3.Distance(this.transform.position, player.transform.position);

            // With maxDistance 30, noise starts beyond 19.5 units. Its strength is the distance
            // ratio, for example 24/30 = 0.8, and it is eased into _Fade and capped at 1.
            if(distFromPlayer > maxDistance * 0.65f)
            {
                noiseEffectPower = distFromPlayer / maxDistance;
            }
            else
            {
                noiseEffectPower = 0;
            }

            // With maxDistance 30, the glitch effect and the weak-signal warning turn on from 25.5
            // units.
            if(distFromPlayer >= maxDistance * 0.85f)
            {
                glitchEffect.enabled = true;
                weakSignalObj.SetActive(true);
            }
            else
            {
                glitchEffect.enabled = false;
                weakSignalObj.SetActive(false);
            }

            noiseEffect._Fade = Mathf.Lerp(noiseEffect._Fade, noiseEffectPower, Time.deltaTime * 2);

            if (noiseEffect._Fade > 1)
            {
                noiseEffect._Fade = 1;
            }

            noiseSound.volume = noiseEffect._Fade * 0.2f;

            if (distFromPlayer > maxDistance)
            {
                player.GetComponentInChildren<DroneManager>().DeactivateDrone();
            }

            // Tilts only the camera, not the body, using the forward pitch and turn roll for a
            // banking look.
            camTransform.transform.localRotation = Quaternion.Lerp(camTransform.localRotation, Quaternion.Euler(rotForwardBack, 0, rotLeftRight), Time.deltaTime * 10);
        }
    }

    public void FixedUpdate()
    {
        if (Object.HasStateAuthority)
        {
            moveCharacter(movement);
        }
     
    }

    /// <summary>
    /// Physics step. It smooths the forward input, caps it near obstacles, moves the body in its
    /// own facing direction at 4.5 units per second per unit of input, and slerps its yaw toward
    /// rotY.
    /// </summary>
    void moveCharacter(Vector3 direction)
    {
        verticalLerp = Mathf.Lerp(verticalLerp, rewiredPlayer.GetAxisRaw("Movement forward"), Time.fixedDeltaTime * 5);

        rotForwardBack = verticalLerp * 3;

        // movement is built before the obstruction caps below, so a cap takes effect on the next
        // step.
        movement = new Vector3(0, upDown, verticalLerp);

        // Blocked ahead or behind, speed in that direction is held at 0.1, which is 0.45 units per
        // second, instead of stopping completely.
        if (frontSensor.IsObstructed && verticalLerp > 0.1f)
        {
            verticalLerp = 0.1f;
        }
        if (backSensor.IsObstructed && verticalLerp < -0.1f)
        {
            verticalLerp = -0.1f;
        }

        direction = rigid.rotation * direction;


        Quaternion slerp = Quaternion.Euler(0, rotY, 0);

        // Moves a fixed fraction of the remaining yaw difference each step, so turning eases out
        // as the body approaches rotY.
        deltaRotation = Quaternion.SlerpUnclamped(transform.localRotation, slerp, 6 * Time.fixedDeltaTime);


        // Inside FixedUpdate, Unity returns fixedDeltaTime for Time.deltaTime, so this step scales
        // with the physics timestep.
        rigid.MovePosition(rigid.position + direction * 4.5f * Time.deltaTime);
        rigid.MoveRotation(deltaRotation);
    }
}

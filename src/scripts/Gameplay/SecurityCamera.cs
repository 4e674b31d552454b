/*
 * Runs a networked security camera that watches for the local player, builds up a detection timer
 * and raises an alarm. Update first waits for the local player, then loads saved state, runs ray
 * detection, counts down the alarm cooldown, updates distance-based light and highlight, and
 * sweeps the camera. The RPCs carry marking, disabling and alarms to every peer, while
 * world-changing effects run only on the state authority. Marking state is kept in the ES3 cache
 * under cameraID, so a marked camera is marked again when the scene loads.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;
using HighlightPlus;
using I2.Loc;

public class SecurityCamera : NetworkBehaviour
{
    public string posessionNumber = "010";
    public string cameraID;

    Posession myPosession;

    [Networked, UnitySerializeField] public bool isDisabled { get; set; }

    FPP_Player player;
    float playerCheckTimer;

    [Networked, UnitySerializeField] public float detectSpeed { get; set; } = 1;
    float distCheckTimer;
    float distToPlayer;

    public HighlightEffect highlight;
    public Light cameraLight;
    float oriIntensity;

    public bool isMarked;

    public bool advanceJobOnDisable;

    public bool playerInCameraRange;
    public bool playerDetected;
    public float detectTimer;
    public RaySensor ray;

    public AudioSource alarmSource;

    public bool rotate;
    public Transform rotationObject;
    public float rotateSpeed = 10;
    public float rotateTime = 10;
    float rotateTimer;
    public float toRotateY;
    Vector3 oriRot;
    [Networked, UnitySerializeField] public bool direction { get; set; }

    //Delays
    bool alarmDelay;
    float delayTimer;

    bool tryLoad;
    float loadTimer;

    private void Start()
    {
        // Sets the ray to 85% of the light's range; Update sets the same length again before each
        // pulse.
        ray.Length = cameraLight.range * 0.85f;
        // The original intensity is saved because marking drops the intensity to 0 and Update then
        // fades it back to this value.
        oriIntensity = cameraLight.intensity;
        // Stores the resting rotation: the sweep turns only the Y angle and keeps this X and Z.
        oriRot = rotationObject.transform.localEulerAngles;
        tryLoad = true;
    }

    [Rpc]
    public void RPC_Mark(bool playSound = true)
    {
        // Only the first call does anything, so marking again plays no sound and writes no data.
        if(isMarked == false)
        {
            if(player != null && playSound)
            {
                player.PlayMarkSound();
            }

            isMarked = true;
            cameraLight.intensity = 0;
            highlight.highlighted = true;
            GetComponentInChildren<VolumetricLights.VolumetricLight>().enabled = false;
            GetComponentInChildren<VolumetricLights.VolumetricLight>().enabled = true;
            // Saving cameraID with value 1 to the cache lets the load step in Update find the key
            // and call RPC_Mark(false) without sound.
            ES3Settings tempES3 = new ES3Settings(ES3.Location.Cache);
            ES3.Save(cameraID, 1, tempES3);
            if (!isDisabled)
            {
                cameraLight.enabled = true;
            }
            else
            {
                cameraLight.enabled = false;
            }
        }
    }

    [Rpc]
    public void RPC_SetDisabled()
    {
        cameraLight.enabled = false;
        isDisabled = true;
        highlight.outlineColor = Color.blue;
        if (advanceJobOnDisable)
        {
            // Every peer runs this RPC, but only the state authority advances the job, so the job
            // is advanced once.
            if (HasStateAuthority)
            {
                this.gameObject.GetComponent<JobAdvance>().RPC_AdvanceJob();
            }
        }
    }

    [ProButton]
    public void GenerateID()
    {
        cameraID = "";
        string allChars = "abcdefghijklmnopqrstuvwxyz0123456789!@#$%^&*";
        // Builds an 8-character ID from the set above; cameraID is also the cache key used for
        // marking.
        for (int i = 0; i < 8; i++)
        {
            cameraID += allChars[UnityEngine.Random.Range(0, allChars.Length)];
        }
    }

    [Rpc]
    public void RPC_TriggerAlarm(Vector3 playerPosition)
    {
        // alarmDelay is a cooldown that Update clears 15 seconds later; calls that arrive during
        // it are ignored.
        if (!alarmDelay)
        {
            alarmDelay = true;
            delayTimer = 0;
            alarmSource.Play();
            WorldManager world = WorldManager.Instance;
            PoliceManager polM = world.policeManager;
            if (HasStateAuthority)
            {
                // With no active chase, the authority alerts the NPCs of this camera's possession,
                // passing 45. During a chase, it only sends a new last seen position, and only
                // when the player is more than 10 units from the stored one.
                if (polM.currentChaseLevel <= 0)
                {
                    world.AlertPosessionNPCs(myPosession, playerPosition, 45);
                }
                else
                {
                    if (Vector3.Distance(polM.lastSeenPosition, playerPosition) > 10)
                    {
                        polM.RPC_UpdateLastPosition(playerPosition, false);
                    }
                }
            }
        }
    }

    private void Update()
    {
        // Until the local player exists, the player is looked up every 0.25 s and the rest of
        // Update is skipped.
        if (player == null)
        {
            playerCheckTimer += Time.deltaTime;
            if (playerCheckTimer >= 0.25f)
            {
                playerCheckTimer = 0;
                if (WorldManager.Instance.localPlayer != null)
                {
                    player = WorldManager.Instance.localPlayer;
                }
            }
            return;
        }

        // The load is retried every 0.5 s until the world is ready and all players have spawned,
        // and it runs once.
        if (tryLoad)
        {
            loadTimer += Time.deltaTime;
            if (loadTimer >= 0.5f)
            {
                loadTimer = 0;
                if(WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    tryLoad = false;
                    if (HasStateAuthority)
                    {
                        GameObject[] waypointsObj = GameObject.FindGameObjectsWithTag("PosessionScript");
                        foreach (GameObject wp in waypointsObj)
                        {
                            // Keeps the last possession whose number matches.
                            if (wp.GetComponent<Posession>().posessionNumber == posessionNumber)
                            {
                                myPosession = wp.GetComponent<Posession>();
                            }
                        }
                        ES3Settings tempES3 = new ES3Settings(ES3.Location.Cache);
                        if (ES3.KeyExists(cameraID, tempES3))
                        {
                            this.RPC_Mark(false);
                        }
                        // Each active bonus multiplies the networked detectSpeed. For example,
                        // bonuses of 0.8 and 0.5 give 1 × 0.8 × 0.5 = 0.4.
                        foreach (BonusPenalty bonus in player.WM.bonusManager.allBonuses)
                        {
                            if (bonus.isActive)
                            {
                                detectSpeed *= bonus.cameraDetectSpeedMulti;
                            }
                        }
                    }
                }
            }
        }

        if (playerInCameraRange && !isDisabled)
        {
            // Aims the ray 0.5 units above the player's origin.
            ray.transform.LookAt(player.transform.position + new Vector3(0, 0.5f, 0));
            ray.Length = cameraLight.range * 0.85f;
            ray.Pulse();
            // Detection counts if the hit is a player inside this camera's possession, or the
            // local player's car while the local player is inside that possession.
            if (ray.GetNearestDetection() != null && ray.GetNearestDetection().GetComponent<FPP_Player>() && ray.GetNearestDetection().GetComponent<FPP_Player>().currentPosession != null && ray.GetNearestDetection().GetComponent<FPP_Player>().currentPosession.posessionNumber == posessionNumber)
            {
                playerDetected = true;
            }
            else if (ray.GetNearestDetection() != null && ray.GetNearestDetection().GetComponent<CarTrigger>() && ray.GetNearestDetection().GetComponent<CarTrigger>().carScript.playerNickname == player.nickname && player.currentPosession != null && player.currentPosession.posessionNumber == posessionNumber)
            {
                playerDetected = true;
            }
            else
            {
                playerDetected = false;
            }
        }
        else
        {
            playerDetected = false;
        }

        if(playerDetected && !isDisabled)
        {
            if (isMarked)
            {
                player.RPC_SetSeenBySomething(false, 0);
            }
            // The timer grows only while the player moves (rigidVelocity ≥ 1) or drives, scaled by
            // player, difficulty and camera speeds. With all of these at 1, it takes 2.5 s of
            // sight. Standing still lowers it by 0.25 per second.
            if(player.rigidVelocity >= 1 || player.drivingCar)
            {
                detectTimer += (Time.deltaTime) * (player.detectionSpeed) * player.WM.difficultyManager.presets[player.WM.difficultyManager.currentPreset].npcSpotMultiplier * detectSpeed;
            }
            else
            {
                if(detectTimer > 0)
                {
                    detectTimer -= Time.deltaTime * 0.25f;
                }
            }
            if(detectTimer >= 2.5f)
            {
                // The timer resets even during the cooldown, so a new alarm needs another full 2.5
                // of build-up.
                detectTimer = 0;
                if (!alarmDelay)
                {
                    if (player.drivingCar && ray.GetNearestDetection() != null && ray.GetNearestDetection().GetComponent<CarTrigger>())
                    {
                        ray.GetNearestDetection().GetComponent<CarTrigger>().carScript.RPC_WasSeenBySomeone();
                    }
                    player.ShowMessage(LocalizationManager.GetTranslation("you were spotted by camera"), 3.5f, "bad");
                    // The alarm position is half a unit behind the player.
                    RPC_TriggerAlarm(player.transform.position - player.transform.forward * 0.5f);
                    RPC_Mark();
                }
            }
        }
        else
        {
            // Out of sight, the timer decays at 0.25 per second, so a full 2.5 clears in 10 s.
            if(detectTimer > 0)
            {
                detectTimer -= Time.deltaTime * 0.25f;
            }
        }

        if (alarmDelay)
        {
            delayTimer += Time.deltaTime;
            if (delayTimer > 15)
            {
                delayTimer = 0;
                alarmDelay = false;
            }
        }

        distCheckTimer += Time.deltaTime;
        // The distance is measured to the main camera once per second, so the checks below use a
        // value that can be up to a second old.
        if (distCheckTimer >= 1f)
        {
            distCheckTimer = 0;
            if (Camera.main != null)
            {
                distToPlayer = Vector3.Distance(this.transform.position, Camera.main.transform.position);
                // A skill distance above 0 marks unmarked cameras within that range.
                if (player.skillManager.distanceToDetectCamera > 0 && !isMarked && distToPlayer <= player.skillManager.distanceToDetectCamera)
                {
                    RPC_Mark();
                }
                // Shadows are turned off beyond 45 units.
                if (distToPlayer > 45)
                {
                    cameraLight.shadows = LightShadows.None;
                }
                else
                {
                    cameraLight.shadows = LightShadows.Soft;
                }
            }
        }
        if (isMarked)
        {
            highlight.enabled = distToPlayer < 60;
        }
        else
        {
            highlight.enabled = false;
        }
        // While marked and active, the light shows within 60 units and fades from 0 back to the
        // original intensity at 5 units per second. Otherwise the light is forced off.
        if (isMarked && !isDisabled)
        {
            cameraLight.enabled = distToPlayer < 60;
            if(cameraLight.intensity != oriIntensity)
            {
                cameraLight.intensity = Mathf.MoveTowards(cameraLight.intensity, oriIntensity, Time.deltaTime * 5);
            }
        }
        else
        {
            if (cameraLight.intensity != 0 || cameraLight.enabled)
            {
                cameraLight.intensity = 0;
                cameraLight.enabled = false;
            }
        }

        // Only the authority flips the networked direction every rotateTime seconds. Disabling
        // stops the flips, but the camera still finishes turning toward its current target.
        if (rotate && HasStateAuthority && !isDisabled)
        {
            rotateTimer += Time.deltaTime;
            if(rotateTimer >= rotateTime)
            {
                rotateTimer = 0;
                direction = !direction;
            }
        }

        // Every peer turns the camera at rotateSpeed degrees per second, either to toRotateY or
        // back to the resting yaw.
        if (direction)
        {
            rotationObject.transform.localRotation = Quaternion.RotateTowards(rotationObject.transform.localRotation, Quaternion.Euler(oriRot.x, toRotateY, oriRot.z), Time.deltaTime * rotateSpeed);
        }
        else
        {
            rotationObject.transform.localRotation = Quaternion.RotateTowards(rotationObject.transform.localRotation, Quaternion.Euler(oriRot.x, oriRot.y, oriRot.z), Time.deltaTime * rotateSpeed);
        }
    }
}

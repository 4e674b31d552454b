/*
 * Drives a networked door, window or drawer that either turns toward `openedEulerAngles` or slides
 * toward `openedPosition`. `RPC_OpenClose` flips the open state on every peer, picks a speed,
 * alerts nearby NPCs, rings a bell and schedules sounds. `Update` then eases the transform toward
 * its target each frame, or snaps it every half second while the camera is over 45 units away.
 * `RPC_Unlocked` and `RPC_Relock` change lock state; a player unlock on the state authority can
 * also unlock a linked door, advance or fail a job, set off the alarm and advance a challenge.
 * `Start` records the closed pose and audio source that later calls rely on.
 */
using Fusion;
using Micosmo.SensorToolkit;
using System.Collections.Generic;
using UnityEngine;

public class Openable : NetworkBehaviour
{
    [Header("Opening type")] public bool isOpen;
    /// <summary>
    /// Written only on the state authority, inside `RPC_OpenClose`, where it copies the toggled
    /// `isOpen`.
    /// </summary>
    [Networked] public bool isOpenOnHost { get; set; }

    public bool openByRotation;
    /// <summary>
    /// Closed rotation captured in `Start`; closing lerps back to it.
    /// </summary>
    private Vector3 oriEulerAngles;
    public Vector3 openedEulerAngles;
    [Header("Opening speed")] public float openSpeed = 2f;
    /// <summary>
    /// A quiet toggle moves at `openSpeed * slowOpenMultiplier`, e.g. 2 * 0.5 = 1.
    /// </summary>
    public float slowOpenMultiplier = 0.5f;
    public bool canOpenByNPC = true;

    public bool openByPosition;
    private Vector3 oriPosition;
    public Vector3 openedPosition;

    /// <summary>
    /// Set on each toggle. `speedIncreaseTimed` restarts at 1 and grows by elapsed time to about 3,
    /// multiplying the lerp factor so motion speeds up over the first two seconds.
    /// </summary>
    private float speed;
    private float speedIncreaseTimed;

    public float shakeDuration;
    public bool shake;
    [Header("Shake")] public float shakeSpeed = 60f;
    public float shakeAmount = 0.005f;

    [Header("Window")]
    public GameObject windowEnterables;
    public WindowShutter assignedShutter;
    /// <summary>
    /// Set to 0.75 on close so the next `Update` passes the 0.5 threshold at once and hides the
    /// window triggers; set to 0 on open so they appear only after half a second.
    /// </summary>
    private float checkWindowTimer;

    [Header("Lockpicking")]
    public bool isLocked;
    public string lockpickSkillID;
    public Item requiredLockpickItem;
    public int lockDifficulty;
    public bool isTutorialLock;
    public bool unlockedByPlayer;
    public bool canRelock = true;
    public bool canOpenWithKey;
    public Pickupable assignedKey;
    public Openable otherDoorToUnlock;
    public bool onlyHostCanOpen;
    public bool unlockIfCeilingDetected;

    [Header("Alarm")]
    public bool alarmActive;
    public Keypad alarmKeypad;

    [Header("Bell")]
    public HangingBell hangingBell;

    [Header("Sounds")]
    public AudioClip openClip;
    public AudioClip closeClip;
    public float openVolumeModifier = 1f;
    public float closeVolumeModifier = 1f;
    public float noiseRange = 3f;
    /// <summary>
    /// Seconds between a loud close and its `closeClip`, counted down in `Update`.
    /// </summary>
    public float closeSoundDelay;

    [Header("Jobs")]
    public bool advanceJobOnUnlocked;
    public bool advanceJobOnUnlockedWithoutAlarm;

    private bool closeSoundDelayed;
    private float delayTime;

    Collider collider;

    /// <summary>
    /// Set on touching a Player only while `detectPlayerCollision` is on (door open); cleared on
    /// exit and on every toggle.
    /// </summary>
    private bool blockedByPlayersBody;
    private bool detectPlayerCollision;

    float checkKeyTimer;

    private float optimizeTimer;
    private float optimizeTransformTimer;
    private bool playerFar;
    private Transform mainCamera;
    private WorldManager WM;
    /// <summary>
    /// Loaded in `Start` and played for every quiet toggle, opening or closing.
    /// </summary>
    private AudioClip slowOpenClip;
    private AudioSource source;

    private void Start()
    {
        oriEulerAngles = transform.localEulerAngles;
        oriPosition = transform.localPosition;
        transform.tag = "Openable";

        // Starting at 1 makes the first `Update` compute `playerFar` immediately instead of after
        // a second.
        optimizeTimer = 1f;

        slowOpenClip = (AudioClip)Resources.Load("Sounds/dooropen1");

        // Reuses an existing `AudioSource` or adds one, then makes it fully 3D with linear falloff
        // from 1 to 20 units.
        if (GetComponent<AudioSource>())
        {
            source = GetComponent<AudioSource>();
        }
        else
        {
            source = gameObject.AddComponent<AudioSource>();
        }

        source.spatialBlend = 1f;
        source.rolloffMode = AudioRolloffMode.Linear;
        source.minDistance = 1f;
        source.maxDistance = 20f;
        source.spread = 10f;
        source.outputAudioMixerGroup = GameSettings.Instance.sfxMixer;

        if (GetComponent<Collider>())
        {
            collider = GetComponent<Collider>();
        }

        // Locks tied to a job never auto-unlock on ceiling detection.
        if (advanceJobOnUnlocked || advanceJobOnUnlockedWithoutAlarm)
        {
            unlockIfCeilingDetected = false;
        }

        if (WorldManager.Instance != null)
        {
            WM = WorldManager.Instance;
        }
    }

    /// <summary>
    /// Runs on the state authority. `alarmActive` is cleared before forwarding, so one door sets
    /// off its keypad once, at a point one unit in front of the door.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_TriggerAlarm()
    {
        if (alarmActive && alarmKeypad != null)
        {
            alarmActive = false;
            alarmKeypad.RPC_TriggerAlarm(transform.position + transform.forward);
        }
    }

    /// <summary>
    /// Clearing the flag means a later player unlock neither triggers the alarm nor fails a
    /// without-alarm job.
    /// </summary>
    [Rpc]
    public void RPC_DisableAlarm()
    {
        alarmActive = false;
    }

    /// <summary>
    /// Only the state authority does this. It spawns a sensor half a unit above the door, sizes it
    /// to `range`, pulses once and gathers NPCs from hitboxes with `triggerEvents`. It alerts those
    /// that have `playerOnMyPossesion` set and are not deaf, then destroys the sensor.
    /// </summary>
    public void AlertNPCs(float range)
    {
        if (!HasStateAuthority)
        {
            return;
        }
        RangeSensor rangeSensor = Instantiate((GameObject)Resources.Load("Alert NPC Local")).GetComponent<RangeSensor>();

        rangeSensor.gameObject.transform.position = transform.position + new Vector3(0f, 0.5f, 0f);
        rangeSensor.Sphere.Radius = range;
        rangeSensor.Pulse();

        List<NPC> actuallyAffectedNPCs = new List<NPC>();

        foreach (GameObject detection in rangeSensor.Detections)
        {
            if (detection.GetComponent<NPC_Hitbox>() && detection.GetComponent<NPC_Hitbox>().triggerEvents)
            {
                actuallyAffectedNPCs.Add(detection.GetComponent<NPC_Hitbox>().assignedNPC);
            }
        }

        foreach (NPC npc in actuallyAffectedNPCs)
        {
            if (npc.playerOnMyPossesion && !npc.isDeaf)
            {
                npc.RPC_AlertToLocation(transform.position, 50f, true, false, 0.5f);
            }
        }
        Destroy(rangeSensor.gameObject);
    }

    [Rpc]
    public void RPC_OpenClose(bool quietly, bool byNPC = false, bool noNoise = false)
    {
        // Toggles rather than sets, so each peer must receive every call; two calls restore the
        // original state.
        isOpen = !isOpen;
        speedIncreaseTimed = 1f;
        if (HasStateAuthority)
        {
            isOpenOnHost = isOpen;
        }

        if (!isOpen)
        {
            checkWindowTimer = 0.75f;
        }
        else
        {
            checkWindowTimer = 0f;
        }

        // Toggling the collider resets its contacts, so a player already touching it is reported
        // again by the next physics step, after `detectPlayerCollision` below is updated.
        if(collider != null)
        {
            collider.enabled = false;
            collider.enabled = true;
        }
        
        blockedByPlayersBody = false;
        // Only an open door tracks the player's body; a closing door is never held back.
        if(isOpen)
        {
            detectPlayerCollision = true;
        }
        else
        {
            detectPlayerCollision = false;
        }

        // Quiet: reduced speed and no alert. Loud: full speed, plus an NPC alert unless the toggle
        // came from an NPC or asked for no noise.
        if (quietly)
        {
            speed = openSpeed * slowOpenMultiplier;
        }
        else
        {
            speed = openSpeed;
            if(!byNPC && !noNoise)
            {
                AlertNPCs(noiseRange);
            }
        }

        // The bell rings only on opening, silently when quiet or noNoise.
        if(hangingBell != null && isOpen)
        {
            bool silent = quietly || noNoise;
            hangingBell.RPC_RingBell(silent, byNPC);
        }

        // A loud close defers `closeClip` to `Update`. A quiet toggle plays `slowOpenClip` now. A
        // loud open plays `openClip` now.
        if(!isOpen && !quietly)
        {
            closeSoundDelayed = true;
            delayTime = closeSoundDelay;
        }
        else
        {
            closeSoundDelayed = false;
        }

        if (source != null)
        {
            if (quietly)
            {
                source.PlayOneShot(slowOpenClip);
            }
            else
            {
                if (isOpen)
                {
                    source.PlayOneShot(openClip, openVolumeModifier);
                }
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(detectPlayerCollision && collision.gameObject.CompareTag("Player"))
        {
            blockedByPlayersBody = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            blockedByPlayersBody = false;
        }
    }

    /// <summary>
    /// `Update` jitters `localPosition` around `oriPosition` for `duration` seconds, then puts it
    /// back.
    /// </summary>
    public void TriggerShake(float duration = 0.2f)
    {
        shakeDuration = duration;
        shake = true;
    }

    /// <summary>
    /// Every peer updates lock fields. Only the state authority, and only for a player unlock, runs
    /// the chained effects below.
    /// </summary>
    [Rpc]
    public void RPC_Unlocked(bool byPlayer = false, bool canRelockk = true, bool destroyed = false)
    {
        unlockedByPlayer = byPlayer;
        canRelock = canRelockk;
        isLocked = false;

        if (HasStateAuthority && unlockedByPlayer)
        {
            // The linked door is unlocked as if by a player, so its own chain, jobs and alarm run
            // too; its blowtorch, if any, is switched off.
            if (otherDoorToUnlock != null && otherDoorToUnlock.isLocked)
            {
                otherDoorToUnlock.RPC_Unlocked(true, canRelockk, false);
                if (otherDoorToUnlock.GetComponent<BlowtorchObject>())
                {
                    otherDoorToUnlock.GetComponent<BlowtorchObject>().RPC_SetOff();
                }
            }

            if (advanceJobOnUnlocked)
            {
                // Clearing the flag first means the job advances at most once for this door.
                advanceJobOnUnlocked = false;
                if (GetComponent<JobAdvance>())
                {
                    gameObject.GetComponent<JobAdvance>().RPC_AdvanceJob();
                }
            }

            if (advanceJobOnUnlockedWithoutAlarm)
            {
                advanceJobOnUnlockedWithoutAlarm = false;
                if (GetComponent<JobAdvance>())
                {
                    // This check reads `alarmActive` before the alarm is triggered below, so an
                    // armed alarm fails the job.
                    if (alarmActive)
                    {
                        gameObject.GetComponent<JobAdvance>().RPC_FailJob();
                    }
                    else
                    {
                        gameObject.GetComponent<JobAdvance>().RPC_AdvanceJob();
                    }
                }
            }

            if (alarmActive)
            {
                RPC_TriggerAlarm();
            }

            if (!isTutorialLock)
            {
                // Needs `WM`, which `Start` caches only when a `WorldManager` instance exists.
                WM.challengesManager.RPC_AdvanceChallenge("lock_unlocked");
            }
        }
    }

    [Rpc]
    public void RPC_Relock()
    {
        // Also resets `lockDifficulty` to 0; `canRelock` is not checked here.
        unlockedByPlayer = false;
        isLocked = true;
        lockDifficulty = 0;
    }

    /// <summary>
    /// Called only while open, so the target is the opened Y angle. The tangent of a turn about the
    /// up axis at the player's position is compared with the door's right axis, signed by the
    /// remaining turn direction. Example: current 0, target 90 gives delta 90 and dir +1. A
    /// positive dot product means the door would sweep into the player. The method returns false
    /// within 0.01 degrees of the target.
    /// </summary>
    bool IsRotationPushingPlayer()
    {
        if (WM == null || WM.localPlayer == null) return false;

        // Vector from door to player
        Vector3 toPlayer = (WM.localPlayer.transform.position - transform.position);
        toPlayer.y = 0f; // flatten for horizontal rotation

        // Current and target Y rotation of the door
        float currentY = transform.localEulerAngles.y;
        float targetY = openedEulerAngles.y;

        float deltaAngle = Mathf.DeltaAngle(currentY, targetY);

        // Ignore if not rotating
        if (Mathf.Abs(deltaAngle) < 0.01f) return false;

        // Determine rotation direction
        float dir = Mathf.Sign(deltaAngle);

        // Compute the door's tangential direction at the player's position
        Vector3 radialDir = Vector3.Cross(Vector3.up, toPlayer).normalized; // tangent direction of rotation

        // Compare with door's right direction
        float pushingAmount = Vector3.Dot(radialDir, transform.right * dir);

        return pushingAmount > 0f;
    }

    private void Update()
    {
        // `Object` is unset until the network object is spawned, so nothing below runs before
        // that.
        if (!this.Object)
        {
            return;
        }

        checkKeyTimer += Time.deltaTime;
        if (checkKeyTimer >= 1f)
        {
            checkKeyTimer = 0f;
            // Once a second, the authority unlocks a key door whose key is gone or inactive, with
            // relocking disabled.
            if (isLocked && canOpenWithKey)
            {
                if (assignedKey == null || !assignedKey.gameObject.activeInHierarchy)
                {
                    if (HasStateAuthority)
                    {
                        RPC_Unlocked(false, false, false);
                    }
                }
            }
        }

        optimizeTimer += Time.deltaTime;
        if (optimizeTimer >= 1f)
        {
            optimizeTimer = 0f;

            // Revalidate camera every 1 second
            if (mainCamera == null || !mainCamera.gameObject.activeInHierarchy)
            {
                mainCamera = Camera.main?.transform;
            }

            if (mainCamera != null)
            {
                float distance = Vector3.Distance(transform.position, mainCamera.transform.position);
                // Beyond 45 units the door snaps instead of animating; with no camera it always
                // animates.
                playerFar = distance > 45f;
            }
            else
            {
                playerFar = false;
            }
        }

        if (shake)
        {
            // The same sine drives x and y, so the shake runs diagonally; z is left at its
            // original value.
            Vector3 newPosition = new Vector3(oriPosition.x + Mathf.Sin(Time.time * shakeSpeed) * shakeAmount, oriPosition.y + Mathf.Sin(Time.time * shakeSpeed) * shakeAmount, oriPosition.z);
            transform.localPosition = newPosition;
            shakeDuration -= Time.deltaTime;

            if (shakeDuration <= 0f)
            {
                shakeDuration = 0f;
                shake = false;
                transform.localPosition = oriPosition;
            }
        }

        checkWindowTimer += Time.deltaTime;
        // Window triggers are re-evaluated every half second.
        if (checkWindowTimer >= 0.5f)
        {
            checkWindowTimer = 0f;
            if (windowEnterables != null)
            {
                if (isOpen)
                {
                    // WINDOW OPEN, CHECK IF SHUTTER ARE DEPLOYED
                    if (assignedShutter == null || !assignedShutter.isActive || !assignedShutter.gameObject.activeInHierarchy)
                    {
                        windowEnterables.SetActive(true);
                    }
                    else
                    {
                        // WINDOW NOT OPEN ENOUGH (SHUTTERS BLOCKING)
                        windowEnterables.SetActive(false);
                    }
                }
                else
                {
                    windowEnterables.SetActive(false);
                }
            }
        }

        // The multiplier ramps from 1 by elapsed time and stops once it passes 3.
        if (speedIncreaseTimed < 3f)
        {
            speedIncreaseTimed += Time.deltaTime;
        }

        if (isOpen)
        {
            // If the rotation amount makes the door push the player away, block the door rotation.

            if (blockedByPlayersBody && IsRotationPushingPlayer())
            {
                // The door holds its current angle until the player moves away or the rotation no
                // longer pushes them.
                return;
            }

            if (openByRotation)
            {
                if (!playerFar)
                {
                    // The lerp factor is deltaTime * speed * ramp, e.g. at 60 fps with speed 2 and
                    // ramp 1 the door covers about 3% of the remaining angle per frame, easing
                    // out.
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(openedEulerAngles), Time.deltaTime * speed * speedIncreaseTimed);
                }
                else
                {
                    // `optimizeTransformTimer` is shared by the rotation and position branches, so
                    // a door using both advances it twice per frame.
                    optimizeTransformTimer += Time.deltaTime;
                    if (optimizeTransformTimer > 0.5f)
                    {
                        optimizeTransformTimer = 0f;
                        transform.localRotation = Quaternion.Euler(openedEulerAngles);
                    }
                }
            }

            if (openByPosition)
            {
                if (!playerFar)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, openedPosition, Time.deltaTime * speed * speedIncreaseTimed);
                }
                else
                {
                    optimizeTransformTimer += Time.deltaTime;
                    if (optimizeTransformTimer > 0.5f)
                    {
                        optimizeTransformTimer = 0f;
                        transform.localPosition = openedPosition;
                    }
                }
            }
        }
        else
        {
            if (openByRotation)
            {
                if (!playerFar)
                {
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(oriEulerAngles), Time.deltaTime * speed * speedIncreaseTimed);
                }
                else
                {
                    optimizeTransformTimer += Time.deltaTime;
                    if (optimizeTransformTimer > 0.5f)
                    {
                        optimizeTransformTimer = 0f;
                        transform.localRotation = Quaternion.Euler(oriEulerAngles);
                    }
                }
            }

            if (openByPosition)
            {
                if (!playerFar)
                {
                    transform.localPosition = Vector3.Lerp(transform.localPosition, oriPosition, Time.deltaTime * speed * speedIncreaseTimed);
                }
                else
                {
                    optimizeTransformTimer += Time.deltaTime;
                    if (optimizeTransformTimer > 0.5f)
                    {
                        optimizeTransformTimer = 0f;
                        transform.localPosition = oriPosition;
                    }
                }
            }
        }

        // Plays `closeClip` once the delay from a loud close has run out.
        if(closeSoundDelayed)
        {
            delayTime -= Time.deltaTime;
            if(delayTime <= 0f)
            {
                closeSoundDelayed = false;
                source.PlayOneShot(closeClip, closeVolumeModifier);
            }
        }
    }
}

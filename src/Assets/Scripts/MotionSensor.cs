/*
 * Runs a networked motion sensor that builds a detection value while the local player moves inside
 * its trigger, and raises an alarm once that value reaches 1. Update first polls for the local
 * player and waits until the world is ready. The state authority then links the sensor to its
 * Posession and restores an earlier mark from the ES3 cache. RPC_Mark reveals the sensor's
 * highlight and light, and RPC_SetDisabled stops detection. A local 15-second alarm delay stops
 * one sensor from raising repeated alarms.
 */
using UnityEngine;
using Micosmo.SensorToolkit;
using HighlightPlus;
using Fusion;

public class MotionSensor : NetworkBehaviour
{
    public string sensorID;
    /// <summary>
    /// Matched against the posessionNumber of each object tagged "PosessionScript"; if several
    /// match, the last one found is kept.
    /// </summary>
    public string posessionNumber = "010";
    /// <summary>
    /// Assigned only on the state authority, which is also the only place RPC_TriggerAlarm passes
    /// it to AlertPosessionNPCs.
    /// </summary>
    Posession myPosession;
    
    FPP_Player player;
    float playerCheckTimer;
    float distCheckTimer;
        /// <summary>
        /// Distance to Camera.main, refreshed once per second; later checks compare it with 60 for
        /// visibility and 10 for clearing range, so it can be up to a second stale.
        /// </summary>
        float distToPlayer;

    /// <summary>
    /// Grows by deltaTime times player velocity and triggers at 1: at 2 units/s that takes 0.5 s.
    /// When the player is still or out of range it decays by 0.5 per second, so a full bar empties
    /// in 2 s.
    /// </summary>
    public float detection;
    public HighlightEffect highlight;

    public Light sensorLight;
    /// <summary>
    /// Captured in Start so the light can fade back to its authored intensity after RPC_Mark drops
    /// it to 0.
    /// </summary>
    float oriIntensity;

    public TriggerSensor sensor;
    float sensorClearTimer;

    /// <summary>
    /// Set through DetectedPlayer and cleared by Update's half-second recheck of the trigger
    /// sensor.
    /// </summary>
    public bool playerInRange;
    public MeshRenderer lightRenderer;
    public Material normalLightMat;
    public Material redLightMat;
    public Material disabledMat;
    public bool isMarked;
    /// <summary>
    /// Networked, so the disabled state is shared through Fusion; the other flags here are per
    /// client.
    /// </summary>
    [Networked] bool isDisabled { get; set;}
    public bool advanceJobOnDisable;

    public AudioSource alarmSource;
    

    /// <summary>
    /// Local flag that blocks new alarms and keeps the red material until delayTimer passes 15 s.
    /// </summary>
    bool alarmDelay;
    float delayTimer;

    void Start()
    {
        oriIntensity = sensorLight.intensity;
        // Deferred loading: Update does nothing else until the local player exists.
        tryLoad = true;
    }

    /// <summary>
    /// Runs on every client, and the isMarked guard makes it act once per instance. It sets
    /// intensity to 0 so Update can fade the light back in. It stores the sensor ID in the ES3
    /// memory cache, and loading checks only whether that key exists.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_Mark(bool playSound=true)
    {
        if(!isMarked)
        {
            if(player != null && playSound)
            {
                player.PlayMarkSound();
            }
            isMarked = true;
            sensorLight.intensity = 0;
            highlight.highlighted = true;
            // Turning the child VolumetricLight off and on again makes it run its OnDisable and
            // OnEnable handlers.
            GetComponentInChildren<VolumetricLights.VolumetricLight> ().enabled = false;
            GetComponentInChildren<VolumetricLights.VolumetricLight> ().enabled = true;
            ES3Settings settings = new ES3Settings(ES3.Location.Cache);
            ES3.Save<int>(sensorID, 1, settings);

            if(!isDisabled)
            {
                sensorLight.enabled = true;
            }
            else
            {
                sensorLight.enabled = false;
            }
        }
    }

    /// <summary>
    /// Nothing in the code shown clears isDisabled again. Only the state authority advances the
    /// job, so the advance happens once rather than once per client.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_SetDisabled()
    {
        sensorLight.enabled = false;
        isDisabled = true;
        highlight.outlineColor = Color.blue;
        lightRenderer.material = disabledMat;
        if(advanceJobOnDisable && HasStateAuthority)
        {
            gameObject.GetComponent<JobAdvance>().RPC_AdvanceJob();
        }
    }

    /// <summary>
    /// Every client plays the alarm and shows the red material. Only the state authority messages
    /// players within 15 units and involves the police. With no chase it alerts the Posession's
    /// NPCs; during a chase it moves the last-seen position only when the new spot is more than 10
    /// units away (12 away updates it, 8 away does not).
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_TriggerAlarm(Vector3 playerPosition)
    {
        if(!alarmDelay)
        {
            alarmDelay = true;
            delayTimer = 0;
            alarmSource.Play();
            WorldManager WM = WorldManager.Instance;
            PoliceManager PM = WM.policeManager;
            lightRenderer.material = redLightMat;
            if(HasStateAuthority)
            {
                WM.RPC_SendMessageToNearbyPlayers(15f, transform.position, "you were detected by motion sensor", "bad");
                if(PM.currentChaseLevel <= 0)
                {
                    WM.AlertPosessionNPCs(myPosession, playerPosition, 45f);
                }
                else
                {
                    if(Vector3.Distance(PM.lastSeenPosition, playerPosition) > 10f)
                    {
                        PM.RPC_UpdateLastPosition(playerPosition);
                    }
                }
            }
        }
    }
   
    public void DetectedPlayer(bool yesOrNo)
    {
        playerInRange = yesOrNo;
    }

    
    /// <summary>
    /// True from Start until the world is ready and all players have spawned.
    /// </summary>
    bool tryLoad;

    void Update()
    {
        if(tryLoad)
        {
            if(player == null)
            {
                playerCheckTimer += Time.deltaTime;
                // Looks for the local player every 0.25 s; the return below skips the rest of
                // Update until one is found.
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
            else
            {
                if(player.WM.isReadyToPlay() && player.WM.allPlayersSpawned())
                {
                    tryLoad = false;
                    if(HasStateAuthority)
                    {
                        foreach(GameObject i in GameObject.FindGameObjectsWithTag("PosessionScript"))
                        {
                            if(i.GetComponent<Posession>().posessionNumber == posessionNumber)
                            {
                                myPosession = i.GetComponent<Posession>();
                            }
                        }
                        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
                        // If the key exists, the sensor was marked earlier, so it is marked again
                        // on all clients without the mark sound.
                        if(ES3.KeyExists(sensorID, settings))
                        {
                            RPC_Mark(false);
                        }
                    }
                }
            }
        }
        distCheckTimer += Time.deltaTime;
        // The distance work runs once per second instead of every frame.
        if(distCheckTimer >= 1)
        {
            distCheckTimer = 0;
            if(Camera.main != null)
            {
                distToPlayer = Vector3.Distance(transform.position, Camera.main.transform.position);
                if(isMarked)
                {
                    highlight.enabled = distToPlayer < 60;
                }
                else
                {
                    highlight.enabled = false;
                }

                // Skill-based auto-marking: with distanceToDetectCamera at 8, an unmarked sensor
                // is marked once the camera comes within 8 units.
                if(!isMarked && player.skillManager.distanceToDetectCamera > 0)
                {
                    if(distToPlayer <= player.skillManager.distanceToDetectCamera)
                    {
                        RPC_Mark();
                    }
                }
            }
        }
        if(!isDisabled)
        {
            if(playerInRange)
            {
                // Only movement at 1 unit/s or faster adds detection; slower movement falls to the
                // decay branch.
                if(player.rigidVelocity >= 1)
                {
                    if(isMarked)
                    {
                        player.RPC_SetSeenBySomething(false);
                    }
                    detection += Time.deltaTime * player.rigidVelocity;
                    if(detection >= 1)
                    {
                        // Reset even while alarmDelay is active, so detection cannot bank up
                        // during the cooldown.
                        detection = 0;
                        if(!alarmDelay)
                        {
                            // Reports a point half a unit behind where the player is facing.
                            RPC_TriggerAlarm(player.transform.position - (player.transform.forward * 0.5f));
                            RPC_Mark();
                        }
                    }
                }
                else
                {
                    if(detection > 0)
                    {
                        detection -= Time.deltaTime/2f;
                    }
                }

                sensorClearTimer += Time.deltaTime;
                if (sensorClearTimer >= 0.5f)
                {
                    sensorClearTimer = 0;
                    // Every 0.5 s, range is dropped when the trigger's nearest detection is not
                    // the player or the camera is more than 10 units away.
                    if(sensor.GetNearestDetection() == null || sensor.GetNearestDetection() != player.gameObject || distToPlayer > 10)
                    {
                        playerInRange = false;
                    }
                }
            }
            else
            {
                if(detection > 0)
                {
                    detection -= Time.deltaTime/2f;
                }
            }
        }

        if(alarmDelay)
        {
            delayTimer += Time.deltaTime;
            // After 15 s the sensor returns to its normal material and can alarm again.
            if(delayTimer > 15)
            {
                delayTimer = 0;
                lightRenderer.material = normalLightMat;
                alarmDelay = false;
            }
        }

        if(isMarked && !isDisabled)
        {
            // Lit only within 60 units of the camera. The intensity climbs 5 per second, so an
            // oriIntensity of 2 is reached 0.4 s after marking.
            sensorLight.enabled = distToPlayer < 60;
            if(sensorLight.intensity != oriIntensity)
            {
                sensorLight.intensity = Mathf.MoveTowards(sensorLight.intensity, oriIntensity, Time.deltaTime * 5);
            }
        }
        else
        {
            // Unmarked or disabled sensors are forced dark every frame.
            if(sensorLight.intensity != 0 || sensorLight.enabled)
            {
                sensorLight.intensity = 0;
                sensorLight.enabled = false;
            }
        }
    }

}

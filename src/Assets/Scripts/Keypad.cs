/*
 * A networked security keypad that guards a posession's doors, windows, shutters, cameras,
 * sensors, laser alarms, smoke detector and garage door. Once the world is ready, the state
 * authority generates a random four-digit code, sets the attempt limits and links the alarm
 * devices back to this keypad. Unlocking disables every linked device, unless a working emergency
 * power unit holds the keypad until that unit fails. Running out of code or fuse attempts instead
 * blocks the keypad and raises the alarm. Update, on the authority only, watches the emergency
 * unit and runs a 10 second cooldown between separate alarm triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class Keypad : NetworkBehaviour
{
    private WorldManager WM;


    [Networked]
    public string code { get; set; }
    public string requiredSkill = "hackerSkill";


    [Networked]
    public bool codeGenerated { get; set; }

    public string posessionNr;
    private Posession myPosession;

    public string keypadName = "Front door";
    public bool isAdvancedKeypad;
    /// <summary>
    /// The number of code entries left: Start sets it to 3, and reaching 0 blocks the keypad.
    /// </summary>
    public int attemptsLeft;
    /// <summary>
    /// The number of fuse minigame tries left: 4 on advanced keypads, 6 otherwise.
    /// </summary>
    public int attemptsLeftForFuse;
    /// <summary>
    /// Set by RPC_SetAttempts to 2 for advanced keypads and 1 otherwise.
    /// </summary>
    private int copsAmount = 1;

    /// <summary>
    /// RPC_BlockedAndAlarm also sets this, so it marks the keypad as finished rather than only as
    /// successfully opened.
    /// </summary>
    public bool isUnlocked;
    public bool blockFuseMinigame;

    public EmergencyPowerUnit emergencyPowerUnit;
    public bool isOnEmergencyPower;

    public bool onUnlockAdvanceJob;

    public List<Openable> assignedDoors = new List<Openable>();
    public List<Openable> assignedDoorAlarms = new List<Openable>();
    public List<CustomWindow> assignedCustomWindows = new List<CustomWindow>();
    public List<WindowShutter> assignedShutters = new List<WindowShutter>();
    public List<SecurityCamera> assignedCameras = new List<SecurityCamera>();
    public List<LaserAlarm> assignedLaserAlarms = new List<LaserAlarm>();
    public List<MotionSensor> assignedMotionSensors = new List<MotionSensor>();
    public SmokeDetector assignedSmokeDetector;
    public GarageDoor assignedGarageDoor;

    public MeshRenderer myRenderer;
    public Material enterCodeMat;
    public Material errorMat;
    public Material unlockedMat;

    private bool alarmTriggered;

    public AudioSource alarmSource;
    public Transform alarmAlertPos;
    /// <summary>
    /// These two fields form the cooldown for RPC_TriggerAlarm; Update clears the flag once
    /// alarmDelay passes 10 seconds.
    /// </summary>
    private bool alarmTriggeredDelay;
    private float alarmDelay;

    IEnumerator Start()
    {
        if (WorldManager.Instance == null)
            yield break;
        WM = WorldManager.Instance;
        // Polls once a second until the world is ready and all players have spawned before it
        // looks up the posession or sends any RPC.
        while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
            yield return new WaitForSeconds(1f);
        // If several posession objects share the number, the last one found wins; if none match,
        // myPosession stays null.
        foreach (GameObject p in GameObject.FindGameObjectsWithTag("PosessionScript"))
        {
            if (p.GetComponent<Posession>().posessionNumber == posessionNr)
            {
                myPosession = p.GetComponent<Posession>();
            }
        }
        // Only the state authority writes the code and the attempt counts, and the RPCs carry the
        // counts and the device links to every peer.
        if (HasStateAuthority)
        {
            GenerateCode();
            RPC_SetAttempts(3, isAdvancedKeypad ? 4 : 6, isAdvancedKeypad ? 2 : 1);
            RPC_AssignKeypadToObjs();
        }
    }

    [Rpc]
    public void RPC_SetAttempts(int _attemptsLeft, int _attemptsForFuse, int _copsAmount)
    {
        attemptsLeft = _attemptsLeft;
        attemptsLeftForFuse = _attemptsForFuse;
        copsAmount = _copsAmount;
    }

    [Rpc]
    public void RPC_AssignKeypadToObjs()
    {
        foreach (Openable o in assignedDoorAlarms)
        {
            o.alarmKeypad = this;
        }

        foreach (CustomWindow w in assignedCustomWindows)
        {
            w.alarmKeypad = this;
        }

        if (assignedSmokeDetector != null)
        {
            assignedSmokeDetector.assignedKeypad = this;
        }

        foreach (WindowShutter w in assignedShutters)
        {
            w.assignedKeypad = this;
        }

        foreach (LaserAlarm l in assignedLaserAlarms)
            {
                l.assignedKeypad = this;
            }
    }

    [Rpc]
    public void RPC_Unlocked(bool ignoreEmergencyUnit = false)
    {
        // The job is advanced only on the authority, so it moves forward once rather than once per
        // receiving client.
        if(onUnlockAdvanceJob && GetComponent<JobAdvance>() && HasStateAuthority)
        {
            GetComponent<JobAdvance>().RPC_AdvanceJob();
        }

        // A working emergency unit intercepts the unlock: the keypad stays locked and the fuse
        // minigame is blocked, and Update calls this again with ignoreEmergencyUnit once the unit
        // stops working.
        if(emergencyPowerUnit != null && emergencyPowerUnit.isWorking && !ignoreEmergencyUnit)
        {
            isOnEmergencyPower = true;
            WM.RPC_SendMessageToNearbyPlayers(15f, this.transform.position, "emergency power activated", "bad",false);
            blockFuseMinigame = true;
            return;
        }



        // Layer 2 is Unity's built-in Ignore Raycast layer, which takes the keypad out of raycast
        // interaction.
        gameObject.layer = 2;
        myRenderer.material = unlockedMat;
        isUnlocked = true;

        // Device RPCs are sent only from the state authority so each one fires once, while the
        // local layer, material and flag changes above run on every receiver.
        if (HasStateAuthority)
        {
            foreach (Openable o in assignedDoors)
            {
                o.RPC_Unlocked(true, false, false);
            }

            foreach (Openable a in assignedDoorAlarms)
            {
                a.RPC_DisableAlarm();
            }

            foreach (CustomWindow c in assignedCustomWindows)
            {
                c.RPC_DisableAlarm();
            }

            foreach (WindowShutter w in assignedShutters)
            {
                w.RPC_SetDisabled();
            }

            foreach (SecurityCamera c in assignedCameras)
            {
                c.RPC_SetDisabled();
            }

            foreach(MotionSensor m in assignedMotionSensors)
            {
                m.RPC_SetDisabled();
            }

            foreach (LaserAlarm l in assignedLaserAlarms)
            {
                l.RPC_SetDisabled(false);
            }

            if (assignedGarageDoor != null)
            {
                assignedGarageDoor.RPC_ForceOpen();
            }

            if(assignedSmokeDetector != null)
            {
                assignedSmokeDetector.RPC_SetDisabled();
            }

            WM.challengesManager.RPC_AdvanceChallenge("security_keypad_hacked");
        }

        // Runs on every peer, so each client hides its own copies of the related notes.
        DisableRelatedNotes();

    }

    [Rpc]
    public void RPC_BlockedAndAlarm()
    {
        gameObject.layer = 2;
        myRenderer.material = errorMat;
        isUnlocked = true;
        blockFuseMinigame = true;

        if (HasStateAuthority)
        {
            if (onUnlockAdvanceJob && GetComponent<JobAdvance>())
            {
                GetComponent<JobAdvance>().RPC_FailJob();
            }

            // alarmTriggered keeps a second block on the same keypad from replaying the sound and
            // the alerts.
            if (!alarmTriggered)
            {
                alarmTriggered = true;
                RPC_AlarmSound();

                WM.RPC_SendMessageToNearbyPlayers(45f, transform.position, "alarm triggered", "bad", true);
                WM.AlertPosessionNPCs(myPosession, alarmAlertPos.position, 45f);
            }
        }
    }

    [Rpc]
    public void RPC_TriggerAlarm(Vector3 pos)
    {
        if (HasStateAuthority)
        {
            // Further triggers within the 10 second cooldown are dropped entirely.
            if (alarmTriggeredDelay)
            {
                return;
            }

            alarmTriggeredDelay = true;
            RPC_AlarmSound();
            alarmDelay = 0f;

            // The radius starts at 45, and each active bonus with a positive
            // decreaseSoundSensorRange subtracts that value from the multiplier; two bonuses of
            // 0.25 give m = 0.5 and a radius of 22.5.
            float radius = 45f;
            float m = 1f;
            foreach (BonusPenalty b in WM.bonusManager.allBonuses)
            {
                if (b.isActive)
                {
                    if (b.decreaseSoundSensorRange > 0f)
                    {
                        m -= b.decreaseSoundSensorRange;
                    }
                }
            }
            radius *= m;

            WM.RPC_SendMessageToNearbyPlayers(radius, transform.position, "alarm triggered", "bad", true);
            WM.AlertPosessionNPCs(myPosession, pos, radius);
        }
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_AlarmSound()
    {
        alarmSource.Play();
    }

    public void GenerateCode()
    {
        // Appends four digits from 0 to 9 as text, for example 0, 7, 3, 9 giving "0739" with the
        // leading zero kept; it adds to the current value of code rather than replacing it.
        for (int i = 0; i < 4; i++)
        {
            code = code + Random.Range(0, 10).ToString();
        }
        SetCode(code);
    }

    [Rpc]
    public void RPC_AttemptsLower()
    {
        attemptsLeft -= 1;
        // Every receiver decrements, but only the authority escalates, so the block RPC is sent
        // once.
        if (attemptsLeft <= 0 && HasStateAuthority)
        {
            RPC_BlockedAndAlarm();
        }
    }

    [Rpc]
    public void RPC_AttemptsLowerFuse()
    {
        attemptsLeftForFuse -= 1;
        if (attemptsLeftForFuse <= 0 && HasStateAuthority)
        {
            RPC_BlockedAndAlarm();
        }
    }

    public void SetCode(string codee)
    {
        code = codee;
        // codeGenerated marks that code now holds a value.
        codeGenerated = true;
    }

    public void DisableRelatedNotes()
    {
        // Scans every object tagged Note and deactivates those whose assignedKeypad is this
        // keypad.
        foreach (GameObject noteObject in GameObject.FindGameObjectsWithTag("Note"))
        {
            Note note = noteObject.GetComponent<Note>();
            if (note != null)
            {
                if (note.assignedKeypad == this)
                {
                    note.gameObject.SetActive(false);
                }
            }
        }
    }

    void Update()
    {
        if (!HasStateAuthority)
        {
            return;
        }

        // When the emergency unit stops working, the held unlock is completed with
        // ignoreEmergencyUnit set, so the unit is not checked a second time.
        if (isOnEmergencyPower && !isUnlocked && !emergencyPowerUnit.isWorking)
        {
            isOnEmergencyPower = false;
            RPC_Unlocked(true);
        }

        if (alarmTriggeredDelay)
        {
            alarmDelay += Time.deltaTime;
            if(alarmDelay > 10f)
            {
                alarmDelay = 0f;
                alarmTriggeredDelay = false;
            }
        }
    }
}

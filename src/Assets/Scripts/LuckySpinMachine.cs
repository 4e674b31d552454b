/*
 * Runs a networked prize wheel. Any peer asks the state authority to spin. The authority turns and
 * slows the wheel and pulses a ray sensor to find the segment under it. Once the speed has dropped
 * to 15 or less, it pays out XP or credits through RPCs to all peers. The use count and the day of
 * the last spin are kept in the ES3 cache, and the count resets to one whenever the saved day
 * differs from the current day. Other peers copy the networked rotation and play tick sounds
 * locally while the wheel is fast.
 */
using Fusion;
using I2.Loc;
using Micosmo.SensorToolkit;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LuckySpinMachine : NetworkBehaviour
{
    public Transform spinWheel;
    public RaySensor raySensor;

    public AudioSource sfx;
    public AudioClip clickClip;
    public List<AudioClip> winClips;

    /// <summary>
    /// Adds up frame time so the ray sensor is pulsed only after more than 0.01 seconds have
    /// passed.
    /// </summary>
    float checkSensorTimer = 0f;
    /// <summary>
    /// Degrees the wheel must turn from the last tick before another click plays; at 10, a full
    /// turn gives about 36 clicks.
    /// </summary>
    public float clickInterval = 10f;

    /// <summary>
    /// Rotation written by the state authority each spinning frame and applied by other peers in
    /// Update.
    /// </summary>
    [DrawIf("IsEditorWritable", true, CompareOperator.Equal, DrawIfMode.ReadOnly)] [SerializeField] [Networked] [Tooltip("Do not change")] public Quaternion spinWheelRot { get; set; } = default(Quaternion);
    [DrawIf("IsEditorWritable", true, CompareOperator.Equal, DrawIfMode.ReadOnly)] [SerializeField] [Networked] [Tooltip("Do not change")] public bool spinning { get; set; } = false;
    [DrawIf("IsEditorWritable", true, CompareOperator.Equal, DrawIfMode.ReadOnly)] [SerializeField] [Networked] [Tooltip("Do not change")] public float spinSpeed { get; set; } = 0f;
    [DrawIf("IsEditorWritable", true, CompareOperator.Equal, DrawIfMode.ReadOnly)] [SerializeField] [Networked] [Tooltip("Do not change")] public int remainingUses { get; set; } = 0;

    int usedOnDay = 0;
    /// <summary>
    /// Slowdown in degrees per second per second, an integer from 75 to 124 for each spin.
    /// </summary>
    float spinSpeedReduction = 0f;
    float lastClickAngle = 0;

    bool isReady = false;
    float loadTimer = 0f;

    private void Start()
    {
        // Starting at the threshold lets the first Update check readiness at once.
        loadTimer = 0.5f;
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_ActivateSpin()
    {
        // A request during a spin is ignored and does not use up a spin.
        if (spinning) return;

        if(remainingUses > 0)
        {
            remainingUses--;

            // The day is saved with the count so LoadMachine can tell whether the used spin
            // belongs to today.
            usedOnDay = WorldManager.Instance.currentDay;
            ES3Settings es3Settings = new ES3Settings(ES3.Location.Cache);
            ES3.Save("SpinMachineDay", usedOnDay, es3Settings);
            ES3.Save("SpinMachineUses", remainingUses, es3Settings);

            spinning = true;
            spinSpeedReduction = Random.Range(75, 125);
            // Integer speed from 500 to 999; with a speed of 800 and a slowdown of 100, speed
            // reaches 15 after about 7.85 seconds.
            spinSpeed = Random.Range(500, 1000);
        }
    }

    public void PlayClick()
    {
        sfx.PlayOneShot(clickClip, 0.75f);
    }

    public void PlayWinSound()
    {
        // Integer Random.Range excludes the upper bound, so every index in the list can be picked.
        sfx.PlayOneShot(winClips[Random.Range(0, winClips.Count)], 0.2f);
    }

    [Rpc]
    public void RPC_PlayClick()
    {
        PlayClick();
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_AddXP(int xp)
    {
        // Each peer grants the XP to its own local player, so every connected player receives it.
        if (WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.skillManager.ReceiveXP(xp);
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("you receive") + ": " + xp.ToString() + "XP", 3.5f, "good");
        }

        PlayWinSound();
    }

    [Rpc(sources: RpcSources.StateAuthority, targets: RpcTargets.All)]
    public void RPC_CreditsMessage(int credits)
    {
        if (WorldManager.Instance.localPlayer != null)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("you receive") + ": ₡" + credits.ToString(), 3.5f, "good");
        }

        PlayWinSound();
    }

    public void LoadMachine()
    {
        ES3Settings es3Settings = new ES3Settings(ES3.Location.Cache);
        usedOnDay = ES3.Load("SpinMachineDay", 0, es3Settings);
        // With nothing saved, this falls back to day 0 and one use.
        remainingUses = ES3.Load("SpinMachineUses", 1, es3Settings);

        // Any saved day other than today restores a single use.
        if (WorldManager.Instance.currentDay < usedOnDay || WorldManager.Instance.currentDay != usedOnDay)
        {
            usedOnDay = 0;
            remainingUses = 1;
        }

        // Only the authority runs this, and other peers receive the angle through spinWheelRot.
        spinWheel.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0, 360));
    }

    private void Update()
    {
        if(!isReady)
        {
            loadTimer += Time.deltaTime;
            if (loadTimer >= 0.5f)
            {
                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    isReady = true;

                    if (HasStateAuthority)
                    {
                        LoadMachine();
                    }
                }
            }

            // Until ready, no rotation, sensing or sound runs.
            return;
        }

        if (!HasStateAuthority)
        {
            spinWheel.transform.rotation = spinWheelRot;
        }

        if (spinning)
        {
            if (HasStateAuthority)
            {
                spinWheel.Rotate(0, 0, -spinSpeed * Time.deltaTime);

                checkSensorTimer += Time.deltaTime;

                if(checkSensorTimer > 0.01f)
                {
                    checkSensorTimer = 0;
                    // The sensor is pulsed by hand so each detection matches the wheel's current
                    // rotation.
                    raySensor.Pulse();

                    if(raySensor.Detections.Count > 0)
                    {
                        var trigger = raySensor.GetNearestDetection().GetComponent<LuckySpinWinTrigger>();

                        // A result is taken only on a pulse that hits a segment after speed has
                        // reached 15, so the wheel creeps on until one is detected.
                        if(spinSpeed <= 15)
                        {
                            spinning = false;

                            RPC_PlayClick();

                            // xpReward is checked first, so a trigger with both flags set pays
                            // only XP, and one with neither pays nothing.
                            if (trigger.xpReward)
                            {
                                RPC_AddXP(trigger.reward);
                            }
                            else if (trigger.creditReward)
                            {
                                WorldManager.Instance.RPC_AddMoney(trigger.reward);
                                RPC_CreditsMessage(trigger.reward);
                            }
                        }
                    }
                }

                // Slowing stops at 15, which leaves a slow crawl until a detection ends the spin.
                if (spinSpeed > 15)
                    spinSpeed -= Time.deltaTime * spinSpeedReduction;

                spinWheelRot = spinWheel.transform.rotation;
            }

            // Ticks play only above 45, so the final crawl is silent; each peer checks against its
            // own copy of the wheel angle.
            if(spinSpeed > 45)
            {
                float spinWheelAngle = spinWheel.localEulerAngles.z;

                // DeltaAngle handles the wrap at 360, so moving from 355 to 5 counts as 10
                // degrees.
                if (Mathf.Abs(Mathf.DeltaAngle(spinWheelAngle, lastClickAngle)) >= clickInterval)
                {
                    lastClickAngle = spinWheelAngle;
                    PlayClick();
                }
            }
        }
    }
}

public class LuckySpinWinTrigger : MonoBehaviour
{
    public bool creditReward = false;
    public bool xpReward = false;
    public int reward = 0;
}

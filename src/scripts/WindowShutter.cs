/*
 * Opens or closes a window's shutters from the networked `isActive` flag. Each peer checks every
 * 0.5 s and plays the open or close animation when the flag and the local `opened` state disagree.
 * When enabled, the shutter waits until the world is ready and all players have spawned, then
 * links itself to nearby openable windows. The state authority raises the keypad alarm when the
 * window breaks, and clears `isActive` when told to disable.
 */
using System.Collections;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class WindowShutter : NetworkBehaviour
{
    [Networked]
    public bool isActive { get; set; } = true;
    /// <summary>
    /// This is the local view of the shutter position. It starts open, so an active shutter plays
    /// its close animation on the first check.
    /// </summary>
    private bool opened = true;

    // THIS SCRIPT WILL NOT BE UPDATED AFTER THIS FAST TRACK

    // Our alarm we are assigned to
    [HideInInspector]
    public Keypad assignedKeypad;

    public RangeSensor getWindowSensor;


    // Animation
    public Animation shutterAnim;
    private float checkTimer;
    void OnEnable()
    {
        StartCoroutine(GetWindow());
        opened = true; // Make opened be opened. Only after 0.5 seconds (see shutter logic) will it become closed if needed
    }

    public IEnumerator GetWindow()
    {
        // Polls every 0.25 s until the world is ready to play and all players have spawned.
        while (!WorldManager.Instance.isReadyToPlay() || !WorldManager.Instance.allPlayersSpawned())
        {
            yield return new WaitForSeconds(0.25f);
        }

        // Get this window
        getWindowSensor.Pulse();
        if (getWindowSensor.Detections.Count > 0)
        {
            foreach (GameObject windowFound in getWindowSensor.Detections)
            {
                if (windowFound.GetComponent<Openable>())
                {
                    if (windowFound.GetComponent<Openable>().windowEnterables != null)
                    {
                        // Links itself to every detected `Openable` whose `windowEnterables` is
                        // set, so one shutter can serve several windows.
                        windowFound.GetComponent<Openable>().assignedShutter = this;
                    }
                }
            }
        }
    }

    // Called from Break of Openable (either by alarm or player)
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_AlarmOnDestroy()
    {
        // The alarm is raised only when a keypad is assigned and still locked.
        if (assignedKeypad != null && !assignedKeypad.isUnlocked)
        {
            assignedKeypad.RPC_TriggerAlarm(transform.position);
        }
    }

    void Update()
    {
        checkTimer += Time.deltaTime;
        if (checkTimer >= 0.5f)
        {
            checkTimer = 0;
            // The timer is already reset, so a check skipped during an animation is retried 0.5 s
            // later.
            if (shutterAnim.isPlaying) return;

            // An inactive shutter opens and an active one closes. The `opened` flag keeps each
            // animation from replaying on later checks.
            if (!isActive)
            {
                if (!opened)
                {
                    opened = true;
                    shutterAnim.Play("openShutters");
                }
            }
            else
            {
                if (opened)
                {
                    opened = false;
                    shutterAnim.Play("closeShutters");
                }
            }
        }
    }

    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_SetDisabled()
    {
        // The networked flag reaches every peer, whose next check opens the shutters.
        isActive = false;
    }
}

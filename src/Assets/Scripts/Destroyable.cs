/*
 * Tracks damage to a breakable object and, once its health is used up, runs its destruction on
 * every peer. RPC_DealDamage shakes the assigned doors everywhere but lowers health only on the
 * state authority, which calls RPC_Destroyed once. That RPC hides or despawns the deactivate
 * object and plays the destruction sound and event. On the host it also applies the job,
 * achievement, challenge, door, alarm and window results, and it spawns or reveals debris.
 * RPC_DisableNoDestruction opens the same doors and window without any of those results. Each path
 * ends by removing this component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using Fusion;

public class Destroyable : NetworkBehaviour
{
    public float health = 100;
    public GameObject deactivate;
    public GameObject spawnOnDestroy;
    public bool despawnOnDestroy;
    public bool dontSpawnJustActivate;
    public GameObject impactObj;

    public List<Openable> assignedDoors;

    public CustomWindow customWindow;

    public UnityEvent eventOnDestroy;

    [Header("Destroy Bonuses")]
    public string achievementOnDestroy;
    public bool advanceJobOnDestroy;
    public bool failJobOnDestroy;

    public AudioSource soundOnDestroy;

    public List<string> challengeMessagesOnDestroyed;

    /// <summary>
    /// Set before RPC_Destroyed is sent, so further hits that arrive before the component is
    /// removed cannot start destruction a second time.
    /// </summary>
    private bool destroyedTriggered;

    /// <summary>
    /// Hides the object and opens what it guarded, but skips the sound, the event, the spawns and
    /// every host bonus.
    /// </summary>
    [Rpc]
    public void RPC_DisableNoDestruction()
    {
        deactivate.SetActive(false);

        // The last unlock flag is false here, while the destroyed path passes true for the same
        // doors.
        if(assignedDoors.Count() > 0)
        {
            foreach (Openable door in assignedDoors)
            {
                door.RPC_Unlocked(true, false, false);
            }
        }

        if (customWindow != null)
            customWindow.RPC_ActivateEnterables();

        // Removes only this component; the GameObject and its children stay in the scene.
        Destroy(this);
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_Destroyed(NetworkId playerID)
    {
        if (deactivate != null)
            deactivate.SetActive(false);

        
        if (soundOnDestroy != null)
            soundOnDestroy.Play();

        if (eventOnDestroy != null)
            eventOnDestroy.Invoke();

        //GET WORLD MANAGER COMPONENT FOR BONUSES AS THEY ARE ALWAYS APPLIED BY THE HOST
        if (HasStateAuthority)
        {
            WorldManager worldManager = WorldManager.Instance;

            // When either job flag is set, this object needs a JobAdvance component, because the
            // result of GetComponent is used directly.
            if (advanceJobOnDestroy)
                gameObject.GetComponent<JobAdvance>().RPC_AdvanceJob();

            if (failJobOnDestroy)
                gameObject.GetComponent<JobAdvance>().RPC_FailJob();

            if (achievementOnDestroy != "")
                worldManager.RPC_UnlockAchievement(achievementOnDestroy);

            if (challengeMessagesOnDestroyed.Count > 0)
            {
                foreach (string s in challengeMessagesOnDestroyed)
                {
                    worldManager.challengesManager.RPC_AdvanceChallenge(s);
                }
            }

            if(assignedDoors.Count() > 0)
            {
                foreach(Openable door in assignedDoors)
                {
                    door.RPC_Unlocked(true, false, true);
                }
            }

            if(GetComponent<Openable>() && GetComponent<Openable>().alarmActive)
            {
                GetComponent<Openable>().RPC_TriggerAlarm();
            }

            if (customWindow != null)
                customWindow.RPC_ActivateEnterables();
        }

        if (soundOnDestroy != null)
            soundOnDestroy.Play();

        // Reveal mode expects spawnOnDestroy to be an object already placed in the scene. It is
        // unparented first so it stays visible when deactivate is hidden or despawned below. It
        // activates on every peer, but only the host sends the force.
        if(dontSpawnJustActivate)
        {
            spawnOnDestroy.transform.SetParent(null);
            spawnOnDestroy.SetActive(true);

            if(spawnOnDestroy.GetComponent<AddForceDestroyed>() && HasStateAuthority)
            {
                spawnOnDestroy.GetComponent<AddForceDestroyed>().RPC_AddForce(playerID);
            }
        }

        else if (spawnOnDestroy != null && HasStateAuthority)
        {
            // Only the state authority spawns, at the position, rotation and scale of deactivate,
            // so deactivate must be assigned in this mode.
            NetworkObject item = Runner.Spawn(spawnOnDestroy, deactivate.transform.position, deactivate.transform.rotation);

            item.transform.localScale = deactivate.transform.localScale;

            if (item.GetComponent<AddForceDestroyed>())
            {
                item.GetComponent<AddForceDestroyed>().RPC_AddForce(playerID);
            }
        }


        // This runs after the spawn because despawning deactivate would remove the transform that
        // the spawn above reads.
        if (deactivate != null)
        {
            if (despawnOnDestroy)
            {
                Runner.Despawn(deactivate.GetComponent<NetworkObject>());
            }
            else
                deactivate.SetActive(false);
        }

        Destroy(this);
    }

    [Rpc]
    public void RPC_DealDamage(float dmg, NetworkId playerID)
    {
        if (assignedDoors.Count() > 0)
        {
            foreach (Openable door in assignedDoors)
            {
                if(door != null)
                    door.TriggerShake(0.2f);
            }
        }

        // Clients only see the door shake; health is tracked on the state authority alone.
        if (!HasStateAuthority)
            return;

        // Example: health 100 hit by 40 three times gives 60, 20, then -20, and only the third hit
        // triggers destruction.
        health -= dmg;

        if (health <= 0 && !destroyedTriggered)
        {
            destroyedTriggered = true;
            RPC_Destroyed(playerID);
        }

        
    }
}

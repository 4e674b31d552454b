/*
 * Player RPCs for Photon Fusion, covering damage, armor, taser ragdoll, respawn, one-shot sounds,
 * pickup and melee animations, custom animations, kicking and climbing footstep sounds, plus a
 * coroutine that holds the shared-mode master client until every player has spawned. Most gameplay
 * RPCs accept calls from any peer but run only on the state authority. Camera, blur and UI effects
 * inside them are further limited to the peer with input authority. Before touching the animator,
 * the animation RPCs resolve hpc through GetMostCompleteFPPComponent if it is still null.
 */
using CommonWork;
using DoorSystemCollection;
using DunGen;
using Enviro;
using Fusion;
using Fusion.Addons.Physics;
using Fusion.Sockets;
using I2.Loc;
using Micosmo.SensorToolkit;
using RootMotion.FinalIK;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using static UnityEngine.GraphicsBuffer;
public partial class FPP_Player : NetworkBehaviour
{
    /// <summary>
    /// Returns at once while ragdolled. Otherwise it picks one of three paths: a blocked hit (sound
    /// and camera shake only), the "TIMER BAR" mod path, or a real hit that stores the damage and
    /// starts killPlayer on the state authority.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_DealDamage(float damage)
    {
        if (ragdolled)
        {
            return;
        }
        // A hit counts as blocked when a shield is held, when guarding with FasterBlock, or when
        // the block flag is already set.
        if ((ShieldImpact && (UnityEngine.Object)ShieldImpact.currentShield != (UnityEngine.Object)null) || (Guarding && FasterBlock) || block)
        {
            // The block sound plays only while Guarding on the local player, so holding a shield
            // or a plain block flag stays silent.
            if (Guarding && IsLocalPlayer && (UnityEngine.Object)ShieldImpact != (UnityEngine.Object)null && (UnityEngine.Object)ShieldImpact.audioSource != (UnityEngine.Object) null)
            {
                PlayRandomSoundFromArray(ShieldImpact.audioSource, ShieldImpact.BlockDmg, 0.8f);
            }
            if (Object.HasInputAuthority)
            {
                if ((UnityEngine.Object)WM.localPlayer.PlayerCameraGO != (UnityEngine.Object)null)
                {
                    CameraShakeInstance amplitude = CameraShaker.Instance.StartShake(WM.localPlayer.PlayerCameraGO.transform.rotation, 12f, 3f);
                    amplitude.PositionInfluence = new Vector3(0f, 0f, 0f);
                    amplitude.RotationInfluence = new Vector3(2f, 0f, 0f);
                }
                if ((UnityEngine.Object)BlockedHit != (UnityEngine.Object)null)
                {
                    CameraShakeInstance amplitude = CameraShaker.Instance.StartShake(BlockedHit.transform.rotation, 0.85f, 5.85f);
                    amplitude.PositionInfluence = new Vector3(0.1f, 0.1f, 0.1f);
                    amplitude.RotationInfluence = new Vector3(5.85f, 0f, 0f);
                }
            }
        }
        else if (mainManager.loadedMods.Contains("TIMER BAR"))
        {
            // The incoming damage value is not used here; currentDamage takes the current stamina
            // cap, the cap drops to zero, and block is set, so a second hit takes the blocked
            // path.
            currentDamage = currentMaxStamina;
            currentMaxStamina = 0f;
            block = true;
        }
        else
        {
            if (Object.HasInputAuthority)
            {
                if ((UnityEngine.Object)WM.localPlayer.PlayerCameraGO != (UnityEngine.Object)null)
                {
                    CameraShakeInstance amplitude = CameraShaker.Instance.StartShake(WM.localPlayer.PlayerCameraGO.transform.rotation, 12f, 4f);
                    amplitude.PositionInfluence = new Vector3(0f, 0f, 0f);
                    amplitude.RotationInfluence = new Vector3(4f, 0f, 0f);
                }
                WM.localPlayer.CameraShake(1f, 1.5f, 0f);
                if (ShieldImpact != (UnityEngine.Object) null && ShieldImpact.audioSource != null)
                {
                    PlayRandomSoundFromArray(ShieldImpact.audioSource, ShieldImpact.PlayerHit, 0.75f);
                }
                // Blur is clamped to 0..80 and chromatic scales linearly, so damage 22 gives blur
                // 22 and chromatic 2, while damage 120 gives blur 80 and chromatic about 10.9.
                CameraEffects.Instance.AddBlur(Mathf.Clamp(damage, 0, 80), 0);
                CameraEffects.Instance.AddChromatic((damage / 11f), 0);
                if (!NoDamageFlash)
                {
                    CameraEffects.Instance.Flash();
                }
                // myHealth is read before this call assigns currentDamage. Health at or below 35
                // adds the purple filter, and health at or below 1 also starts CloseToDying.
                if (myHealth <= 35f)
                {
                    CameraEffects.Instance.AddPurpleFilter(40, 0);
                    if (myHealth <= 1)
                    {
                        StartCoroutine(CloseToDying());
                    }
                }
            }
            // In horde mode, a hit on a player that belongs to the horde costs 500 points before
            // any wave is survived and 4000 points afterwards.
            if (WM.hordeMode && DoesItBelongToHordies())
            {
                if (WM.waveSurvived == 0)
                {
                    WorldManager.Instance.hordeUI.RPC_AddScore(-500, nickname);
                }
                else
                {
                    WorldManager.Instance.hordeUI.RPC_AddScore(-4000, nickname);
                }
                if (Object.HasInputAuthority)
                {
                    WorldManager.Instance.hordeUI.RPC_RequestHalt();
                }
                if (Object.HasStateAuthority)
                {
                    WM.ai_SpawnManager.UnassignAsDirector();
                }
            }
            // currentDamage must be set before killPlayer starts, since it is the only place this
            // hit's damage is recorded.
            currentDamage = damage;
            Rigidbody rbody = GetComponentInChildren<Rigidbody>();
            if (Object.HasStateAuthority)
            {
                rbody.WakeUp();
                StartCoroutine(killPlayer());
            }
        }
    }
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_DealDamageToArmor(float damage)
    {
        // Armor is reduced with no lower bound, so it can go negative.
        if (ragdolled) return;
        currentArmor -= damage;
    }
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_Tazed()
    {
        // Skipped while already ragdolled or ragdolling, so repeated taser hits do not start
        // overlapping ragdoll coroutines.
        if (!ragdolled && !ragdolling) StartCoroutine(EnableRagdollTime(false, 2f, 4f));
    }
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_RessurectPlayer(bool refreshHealth, bool oldRespawnPoint)
    {
        // Unity's overloaded null check catches a player object that was destroyed before the RPC
        // arrived.
        if ((UnityEngine.Object)this == (UnityEngine.Object)null)
        {
            return;
        }
        // Non-input-authority copies below y=2 are lifted 4 units and lowered again at the end, so
        // y=1 goes to 5 and back to 1.
        bool raised = transform.position.y < 2 && !Object.HasInputAuthority;
        if (raised) transform.position = new Vector3(transform.position.x, transform.position.y + 4, transform.position.z);
        if (Object.HasInputAuthority)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            StartCoroutine(slowdownPlayer(1f));
            WM.localPlayer.isRunning = false;
            foreach (Disable d in WM.localPlayer.disableUIComponents)
            {
                d.canvasGroup.alpha = 1f;
                d.canvasGroup.blocksRaycasts = true;
            }
            CameraEffects.Instance.ZeroEffect();
            WM.localPlayer.RespawnTime = 0f;
            // The ragdoll is released at the local player's controller position before any
            // teleport below.
            if (ragdolled && ragdollManager != null)
                ragdollManager.RPC_DisableRagdoll(WM.localPlayer.playerController.position);
            if (refreshHealth)
            {
                RestoreManualHealth(WM.localPlayer.manualMaxHealth, WM.localPlayer.manualMaxArmor);
            }

            // A respawn at the old point places the player 2 units above the object tagged "Truck"
            // and skips all checkpoint logic.
            if (oldRespawnPoint)
            {
                transform.position = GameObject.FindGameObjectWithTag("Truck").transform.position + new Vector3(0, 2, 0);
                return;
            }
            // Once asset checkpoints are in use, the player respawns 2 units above the checkpoint
            // for the current tier. Otherwise the player is moved to a door.
            if (WM.checkPointManager.startedUsingAssetCheckpoints) { transform.position = WM.checkPointManager.assetCheckpoints[WM.checkPointManager.currentCheckpointTier].transform.position + new Vector3(0, 2, 0); return; }
            else WM.MoveToAnyDoor();
        }
        else
        {
            if (raised) transform.position = new Vector3(transform.position.x, transform.position.y - 4, transform.position.z);
        }
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_LedgeJumpSound()
    {
       if(playerSounds != (UnityEngine.Object) null) PlayRandomSoundFromArray(playerSounds.sfxSource, playerSounds.LedgeJumpUp, 0.8f);
    }
    /// <summary>
    /// Only the state authority may send this; every peer plays the pickup clip.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_TriggerPickupAnim()
    {
        if (hpc == (UnityEngine.Object)null)
        {
            GetMostCompleteFPPComponent();
        }
        hpc.anim.SetBool("Grab", true);
        hpc.anim.Play("Picking up1");
    }
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    private void RPC_TriggerMeleeAnim(string Name)
    {
        if (hpc == (UnityEngine.Object)null)
        {
            GetMostCompleteFPPComponent();
        }
        hpc.anim.SetBool("Grab", true);
        hpc.anim.Play(Name);
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_HealSound()
    {
       if (playerSounds != (UnityEngine.Object)null) PlayRandomSoundFromArray(playerSounds.sfxSource, playerSounds.leaningHealUp, 0.5f);
    }
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    private void RPC_PickUp(NetworkId netId)
    {
        // The sound depends on WM.localPlayer. On the receiving peer it plays only if that local
        // player's current pickupable object has a parent NetworkObject with the given id.
        if (!((UnityEngine.Object)WM.localPlayer == (UnityEngine.Object)null) && !(WM.localPlayer.pickupableObject == (UnityEngine.Object)null) && !((UnityEngine.Object)WM.localPlayer.playerSounds == (UnityEngine.Object)null))
        {
            if (WM.localPlayer.pickupableObject.GetComponentInParent<NetworkObject>().Id == netId)
            {
                PlayRandomSoundFromArray(WM.localPlayer.playerSounds.sfxSource, WM.localPlayer.playerSounds.pickupItemUp, 0.25f);
            }
        }
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_PlayCustomAnimation(string animName, float animTime)
    {
        if (hpc == (UnityEngine.Object)null)
        {
            GetMostCompleteFPPComponent();
        }
        if (!((UnityEngine.Object)hpc == (UnityEngine.Object)null))
        {
            HeadPivotControl hpc1 = hpc;
            // Fist and kick state and their animator bools are cleared on every peer before
            // animName plays, and customAnimation stays true until RPC_DisableCustomAnimation.
            hpc.fistState = 0;
            hpc1.kickState = 0;
            hpc.customAnimation = true;
            hpc.anim.SetBool("Kick", false);
            hpc.anim.SetBool("FistIdle", false);
            hpc.anim.SetBool("Fist", false);
            hpc.anim.Play(animName);
        }
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_DisableCustomAnimation()
    {
        if (hpc == (UnityEngine.Object)null)
        {
            GetMostCompleteFPPComponent();
        }
        if (!((UnityEngine.Object)hpc == (UnityEngine.Object)null))
        {
            hpc.fistState = 0;
            hpc.kickState = 0;
            // Only the flags are reset here; the animator bools cleared at play time are left as
            // they are.
            hpc.customAnimation = false;
        }
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_KickMeOut()
    {
       // Sent to every peer, but only the owning client acts on it.
       if(Object.HasInputAuthority)KickPlayerOut();
    }
    [Rpc(RpcSources.All, RpcTargets.All)]
    private void RPC_SetClimbFootsteps(NetworkId id)
    {
        // Climb footstep clips are copied from the step surface registered for the given player
        // id.
        ShieldImpact.TerrainUp = SoundManager.Instance.FindStepWhichBelongsToPlayer(id).GetComponent<StepHearingSurface>().TerrainUp;
        ShieldImpact.TerrainDown = SoundManager.Instance.FindStepWhichBelongsToPlayer(id).GetComponent<StepHearingSurface>().TerrainDown;
        ShieldImpact.audioSource.volume = 0.5f;
        // The owner hears the clips as 2D sound (blend 0), and remote peers hear them as fully 3D
        // positional sound (blend 1).
        if(Object.HasInputAuthority)
        {
            ShieldImpact.audioSource.spatialBlend = 0;
        } else
        {
            ShieldImpact.audioSource.spatialBlend = 1;
        }
    }
    IEnumerator WaitForOtherPlayers()
    {
        // Runs only on the shared-mode master client in a multiplayer session with more than one
        // player; everyone else returns immediately.
        if (Runner.IsSinglePlayer || !Runner.IsSharedModeMasterClient || Runner.SessionInfo.PlayerCount <= 1)
        {
            yield break;
        }
        waitForOthers = true;
        canInteract = false;
        DisablePlayer();
        cameraObject.SetActive(true);
        CursorLockManager.Instance.LockCursor(true);
        DisableCanvas(true);
        waitForOthersCanvas.SetActive(true);
        // The Enviro time simulation is paused while waiting, and its previous setting is restored
        // once all players have spawned.
        bool wasSimulating = enviro.Time.Settings.simulate;
        if (Runner.IsSharedModeMasterClient)
        {
            enviro.Time.Settings.simulate = false;
        }
        List<FPP_Player> readyPlayers = new List<FPP_Player>();
        // Polls every 0.05 s of real time, so a zero time scale does not stall the loop, and
        // rebuilds the ready list on each pass.
        while (!WM.allPlayersSpawned())
        {
            readyPlayers.Clear();
            foreach (GameObject playerObject in WM.allPlayers)
            {
                // Each player object is checked inside its own try block, so one failing entry is
                // logged and the rest are still counted.
                try
                {
                    FPP_Player otherPlayer;
                    if (playerObject.TryGetComponent<FPP_Player>(out otherPlayer) && otherPlayer.spawnedAndReady)
                    {
                        readyPlayers.Add(otherPlayer);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
            // Shows ready players over active players, for example "(2/4)".
            waitForOthersTxt.text = string.Format("({0}/{1})", readyPlayers.Count, Runner.ActivePlayers.Count());
            yield return new WaitForSecondsRealtime(0.05f);
        }
        waitForOthers = false;
        if (Runner.IsSharedModeMasterClient)
        {
            enviro.Time.Settings.simulate = wasSimulating;
        }
        // Player, canvas and interaction come back only after the wait ends, with a 0.25 s
        // interaction delay.
        EnablePlayer(false);
        DisableCanvas(false);
        waitForOthersCanvas.SetActive(false);
        InteractDelay(0.25f);
    }
}

/*
 * Networked lock that a blowtorch wears down. Each AddDamage call adds damage scaled by frame
 * time. At 100 it fires RPC_DestroyLock, which plays a sound on every peer and, on the authority
 * only, unlocks whichever lockable component it finds first and records the challenge and the
 * stat.
 */
using Fusion;
using UnityEngine;

public class BlowtorchObject : NetworkBehaviour
{
    public float speed = 10;
    public float damage;
    public bool triggerDestroyableOnUnlock;
    public bool destroyed;
    public AudioClip unlockSound;

    public void AddDamage(float extraSpeed = 1f)
    {
        // With speed 10 and extraSpeed 1, it takes about 10 seconds of calls every frame to reach
        // 100.
        damage += Time.deltaTime * speed * extraSpeed;

        // This checks that destroyed is false. Damage is reset so the RPC is not fired again on
        // the next frame.
        if (damage >= 100f && !destroyed == true)
        {
            damage = 0f;

            RPC_DestroyLock();
        }
    }

    [Rpc]
    public void RPC_SetOff()
    {
        // Marks the object as destroyed without sound, unlock or stats, so later AddDamage calls
        // can no longer trigger RPC_DestroyLock.
        destroyed = true;
    }

    [Rpc]
    public void RPC_DestroyLock()
    {
        destroyed = true;

        // Play the destruction sound if the unlockSound is assigned and there is an AudioSource attached
        if (unlockSound != null && GetComponent<AudioSource>())
        {
            GetComponent<AudioSource>().PlayOneShot(unlockSound, 0.75f);
        }

        // Only the first matching branch runs. A Destroyable counts only when
        // triggerDestroyableOnUnlock is set, and Safe, ElectronicSafe and Openable are checked in
        // that order.
        if (HasStateAuthority)
        {
            // Check if the object has a Destroyable component and should trigger it
            if (triggerDestroyableOnUnlock && GetComponent<Destroyable>())
            {
                GetComponent<Destroyable>().RPC_Destroyed(WorldManager.Instance.localPlayer.GetComponent<NetworkObject>().Id);
            }
            else if (gameObject.GetComponent<Safe>())
            {
                gameObject.GetComponent<Safe>().RPC_SetUnlocked();
            }
            else if (gameObject.GetComponent<ElectronicSafe>())
            {
                gameObject.GetComponent<ElectronicSafe>().RPC_UnlockAndAlarm();
            }
            else if(gameObject.GetComponent<Openable>())
            {
                gameObject.GetComponent<Openable>().RPC_Unlocked();
            }

            WorldManager.Instance.challengesManager.RPC_AdvanceChallenge("used_blowtorch");
            WorldManager.Instance.RPC_AdvanceStat("blowtorch_locks");
        }
    }
}

/*
 * Networked padlock that holds a numeric code, can be broken by damage, and unlocks its assigned
 * doors when opened. Start waits for a valid network session. The state authority then generates a
 * four-digit code and sends it through RPC_SetCode. Hits reduce health, play a sound and shake the
 * lock. When health reaches zero, the authority spawns the broken version and unlocks the doors.
 */
using Fusion;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Padlock : NetworkBehaviour
{
    public string code;

    public GameObject impactObj;

    public GameObject destroyedObj;

    public float health = 200f;

    Vector3 oriPosition;
    [Header("Sound")]
    public AudioSource sfxSource;

    public List<AudioClip> impactSounds;
    [Header("Shake")]
    public float shakeSpeed = 60f;

    public float shakeAmount = 0.005f;

    public float shakeDuration;
    public bool shake;

    public List<Openable> assignedDoors;

    IEnumerator Start()
    {
        // Polled every 0.25 s, so code generation never runs before a Runner with a valid session
        // exists.
        while (Runner == null || !Runner.SessionInfo.IsValid)
        {
            yield return new WaitForSeconds(0.25f);
        }
        if (HasStateAuthority)
        {
            GenerateRandomCode();
        }
        oriPosition = transform.localPosition;
    }

    [Rpc]
    public void RPC_DealDamage(float dmg, NetworkId playerID)
    {
        health -= dmg;
        sfxSource.PlayOneShot(impactSounds[Random.Range(0, impactSounds.Count)]);
        TriggerShake();
        if (health <= 0f && base.HasStateAuthority)
        {
            AddForceDestroyed component = Runner.Spawn(destroyedObj, transform.position, transform.rotation).GetComponent<AddForceDestroyed>();
            component.RPC_AddForce(playerID);
            RPC_Unlocked();
        }
    }

    public void TriggerShake(float duration = 0.125f)
    {
        shakeDuration = duration;
        shake = true;
    }

    public void GenerateRandomCode()
    {
        for (int i = 0; i < 4; i++)
        {
            // Random.Range with ints excludes the upper bound, so each digit is 1 to 9, matching
            // the values a PadlockNumber can show.
            code += Random.Range(1, 10).ToString();
        }
        RPC_SetCode(code);
    }

    [Rpc]
    public void RPC_SetCode(string codee)
    {
        code = codee;
    }

    [Rpc]
    public void RPC_Unlocked()
    {
        foreach (Openable assignedDoor in assignedDoors)
        {
            assignedDoor.RPC_Unlocked(byPlayer: true, canRelockk: false, destroyed: false);
        }
        Runner.Despawn(base.gameObject.GetComponent<NetworkObject>());
    }

    private void Update()
    {
        if (!shake)
        {
            return;
        }
        // The same sine drives x and y, so the lock jitters along a diagonal. It snaps back to
        // oriPosition when shakeDuration runs out.
        Vector3 localPosition = new Vector3(oriPosition.x + Mathf.Sin(Time.time * shakeSpeed) * shakeAmount, oriPosition.y + Mathf.Sin(Time.time * shakeSpeed) * shakeAmount, oriPosition.z);
        base.transform.localPosition = localPosition;
        shakeDuration -= Time.deltaTime;
        if (!(shakeDuration <= 0f))
        {
            return;
        }
        shakeDuration = 0f;
        shake = false;
        base.transform.localPosition = oriPosition;
    }
}

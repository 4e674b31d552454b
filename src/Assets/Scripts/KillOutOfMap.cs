/*
 * Warns the local player, then kills them: Trigger plays a subtitle sequence once and arms a timer
 * in Update, and after more than 4.5 seconds KillPlayer deals lethal damage, queues follow-up
 * subtitles and plays a gunshot over RPC.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;
public class KillOutOfMap : NetworkBehaviour
{
    bool triggered;
    public List<VA_Sequence> sequence;
    float killTimer;

    public List<VA_Sequence> sequenceAfterRespawn;

    public AudioSource gunshotSound;
    public void Trigger()
    {
        if (triggered) return;
        triggered = true;
        WorldManager.Instance.localPlayer.subtitles.ActivateSequence(sequence, 0.5f);
    }

    public void KillPlayer()
    {
        // Disarming before the dead check lets a later Trigger start the cycle again, even when
        // the player was already dead.
        triggered = false;

        if (WorldManager.Instance.localPlayer.isDead) return;

        WorldManager.Instance.localPlayer.RPC_DealDamage(999);

        WorldManager.Instance.localPlayer.subtitles.ActivateSequence(sequenceAfterRespawn, 3);

        RPC_Sound();
    }

    [Rpc]
    public void RPC_Sound()
    {
        gunshotSound.Play();
    }


    private void Update()
    {
        if (triggered)
        {
            killTimer += Time.deltaTime;

            if (killTimer > 4.5f)
            {
                killTimer = 0;
                KillPlayer();
            }
        }
    }
}

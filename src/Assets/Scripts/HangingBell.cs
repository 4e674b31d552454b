/*
 * Rings a networked bell on each peer that receives the RPC, with a quiet or loud clip and swing
 * animation. Only the state-authority peer spawns the matching alert sensor at the bell, and only
 * when a non-NPC rang it.
 */
using UnityEngine;
using Fusion;

public class HangingBell : NetworkBehaviour
{
    public AudioSource sfx;
    public AudioClip loudBellClip;
    public AudioClip quietBellClip;
    public Animation bellAnim;
    public GameObject quietAlertSensor;
    public GameObject loudAlertSensor;

    [Rpc]
    public void RPC_RingBell(bool quiet, bool openedByNPC)
    {
        // A ring that arrives while the swing is still playing is dropped completely, so no sound
        // plays and no sensor spawns.
        if (bellAnim.isPlaying)
            return;

        if (quiet)
        {
            sfx.PlayOneShot(quietBellClip);
            bellAnim.Play("bellSlow");
        }
        else
        {
            sfx.PlayOneShot(loudBellClip);
            bellAnim.Play("bellFast");            
        }

        if (HasStateAuthority == true)
        {
            if (openedByNPC == false)
            {
                if (quiet)
                    Runner.Spawn(quietAlertSensor, transform.position, null);
                else
                    Runner.Spawn(loudAlertSensor, transform.position, null);
            }
        }
    }
}

/*
 * Plays a random footstep clip from the NPC's list on each enable, louder when run is set (0.4
 * against 0.3).
 */
using UnityEngine;

public class NPC_Footstep : MonoBehaviour
{
    public NPC npc;
    public bool run;

    private void OnEnable()
    {
        PlayFootstep();
    }

    public void PlayFootstep()
    {
        float volume = .3f;

        if(run)
            volume = .4f;

        npc.footstepSource.PlayOneShot(npc.footstepClips[Random.Range(0, npc.footstepClips.Count)], volume);
    }
}

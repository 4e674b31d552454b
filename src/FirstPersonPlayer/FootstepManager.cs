/*
 * Plays surface-dependent footstep, jump and landing clips through one AudioSource by matching the
 * player's current ground tag against a list of per-surface sound sets. Each play method scans
 * every GroundSoundType and plays a clip for each entry whose groundTag or extraTag equals that
 * tag. A surface with no matching entry stays silent, and several matching entries all play at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class FootstepManager : MonoBehaviour
{
    public List<GroundSoundType> groundTypes;

    public AudioSource footstepSource;
    public FPP_Player player;

    /// <summary>
    /// A type of 0 picks from jumpSounds and any other value picks from landSounds, both at the
    /// entry's jumpLandVolume. The chosen list must hold at least one clip, since Random.Range(0,
    /// Count) is used as the index.
    /// </summary>
    public void PlayJumpOrLandSound(int type)
    {
        for(int i = 0; i < groundTypes.Count; i++)
        {
            if(groundTypes[i].groundTag == player.currentGroundTag || groundTypes[i].extraTag == player.currentGroundTag)
            {
                //play jump or land sound
                if(type == 0)
                {
                    footstepSource.PlayOneShot(groundTypes[i].jumpSounds[Random.Range(0, groundTypes[i].jumpSounds.Count)], groundTypes[i].jumpLandVolume);
                }
                else
                {
                    footstepSource.PlayOneShot(groundTypes[i].landSounds[Random.Range(0, groundTypes[i].landSounds.Count)], groundTypes[i].jumpLandVolume);
                }
            }
        }
    }

    public void FloorSqueak(Vector3 pos, GameObject squeakObj)
    {
        // Spawns the given prefab at pos through the player's Runner instead of a local
        // Instantiate.
        player.Runner.Spawn(squeakObj, pos);
    }

    public void PlayFootstepSound()
    {
        for (int i = 0; i < groundTypes.Count; i++)
        {
            if (groundTypes[i].groundTag == player.currentGroundTag || groundTypes[i].extraTag == player.currentGroundTag)
            {
                //play step sound
                if (player.running)
                {
                    if(groundTypes[i].runSounds.Count > 0)
                    {
                        footstepSource.PlayOneShot(groundTypes[i].runSounds[Random.Range(0, groundTypes[i].runSounds.Count)], groundTypes[i].runVolume);
                    }
                    else
                    {
                        footstepSource.PlayOneShot(groundTypes[i].normalSounds[Random.Range(0, groundTypes[i].normalSounds.Count)], groundTypes[i].runVolume);
                    }
                }
                else
                {
                    float vol = groundTypes[i].walkVolume;
                    if (player.crouching)
                    {
                        vol = groundTypes[i].crouchVolume;
                    }
                    footstepSource.PlayOneShot(groundTypes[i].normalSounds[Random.Range(0, groundTypes[i].normalSounds.Count)], vol);
                }
            }
        }
    }
}

/// <summary>
/// Inspector-editable sound set for one surface. The volumes are PlayOneShot scales: for example, a
/// crouched step on a default entry plays at 0.15.
/// </summary>
[System.Serializable]
public class GroundSoundType
{
    public float crouchVolume = 0.15f;
    public float walkVolume = 0.3f;
    public float runVolume = 0.5f;
    public float jumpLandVolume = 0.2f;
    public float rangeMultiplier = 1f;

    public string groundTag;
    public string extraTag;

    public List<AudioClip> normalSounds;
    public List<AudioClip> runSounds;
    public List<AudioClip> jumpSounds;
    public List<AudioClip> landSounds;
}

/*
 * Plays one random clip from a list when enabled, optionally only on the peer that holds state
 * authority over mainObject or only on the peers that do not.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public AudioSource source;
    public List<AudioClip> clips;
    public bool randomPitch;
    public float volume = 1;

    public NetworkObject mainObject;
    public bool playOnlyForOwner;
    public bool playOnlyForOthers;

    private void OnEnable()
    {
        if (playOnlyForOwner)
        {
            if (mainObject.HasStateAuthority)
            {
                PlayTheSound();
            }
        }
        else if (playOnlyForOthers)
        {
            if (!mainObject.HasStateAuthority)
            {
                PlayTheSound();
            }
        }
        else
        {
            PlayTheSound();
        }
    }

    public void PlayTheSound()
    {
        if (randomPitch)
        {
            // The random pitch stays on the source afterwards, and with randomPitch off the source
            // keeps whatever pitch it last had. clips must not be empty.
            source.pitch = Random.Range(0.97f, 1.03f);
        }
        source.PlayOneShot(clips[Random.Range(0, clips.Count)], volume);
    }
}

/*
 * Runs a networked radio. Calling RPC_UseRadio makes the state-authority peer flip the on/off
 * flag, pick a random clip index and broadcast both through RPC_Play, so every peer plays the same
 * clip. While the radio is on, Update on the authority picks and broadcasts a new clip whenever
 * its own source stops playing.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;

public class Radio : NetworkBehaviour
{

    #region Fusion

    [Networked] public bool radioActive { get; set; }

    [Networked] public int currentMusic { get; set; }

    #endregion



    #region StartAndStop

    void Start()
    {
        
    }

    #endregion


    #region Active

    [Rpc]
    public void RPC_UseRadio()
    {
        if (HasStateAuthority == true)
        {
            radioActive = !radioActive;

            radioSource.Stop();

            // The integer overload of Random.Range excludes the maximum, so with 3 clips the index
            // is 0, 1 or 2.
            currentMusic = Random.Range(0, musicClips.Count);

            RPC_Play(radioActive, currentMusic);
        }
    }
    #endregion

    #region Play
    [Rpc]
    public void RPC_Play(bool active, int music)
    {
        if (active == true)
        {
            radioSource.Stop();
            radioSource.clip = musicClips[music];
            radioSource.Play();
        }
        else
        {
            radioSource.Stop();
        }
        // The click plays whether the radio turns on or off. PlayOneShot leaves the assigned music
        // clip in place.
        radioSource.PlayOneShot(clickClip);
    }

    #endregion



    #region UpdateLogic

    void Update()
    {
        if (Runner != null)
        {
            if (HasStateAuthority == true)
            {
                if (radioActive == true)
                {
                    // Only the authority's local source is checked, so the next track starts when
                    // that peer's playback ends.
                    if (radioSource.isPlaying == false)
                    {
                        currentMusic = Random.Range(0, musicClips.Count);

                        RPC_Play(radioActive, currentMusic);
                    }
                }
            }
        }
    }

    #endregion


    public AudioSource radioSource;
    public AudioClip clickClip;
    public List<AudioClip> musicClips;
}

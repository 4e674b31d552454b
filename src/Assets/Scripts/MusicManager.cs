/*
 * Chooses and fades the background music: police music during a chase, a random suspense track
 * while suspense is requested, and otherwise a slow fade to silence. PlaySuspense and StopMusic
 * only set the request. Update applies it every frame once the world is ready.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public List<AudioClip> suspenseMusic;
    /// <summary>
    /// Parallel to suspenseMusic and indexed by suspenseMusicIndex, so it needs at least as many
    /// entries.
    /// </summary>
    public List<float> volumesPerMusic;
    int suspenseMusicIndex;
    public AudioClip policeMusic;
    public AudioSource source;
    /// <summary>
    /// While this is set, both the police and suspense branches are skipped and the music fades
    /// out.
    /// </summary>
    GameObject customMusicSource;
    PoliceManager PM;
    WorldManager WM;
    bool playing;
    void Start()
    {
        WM = WorldManager.Instance;
        PM = WM.policeManager;
    }
    /// <summary>
    /// The playing flag is set even during a chase, so suspense resumes through Update when the
    /// chase ends. A new random track starts only if police music is loaded or nothing is playing,
    /// and it begins at volume 0 so it fades in.
    /// </summary>
    public void PlaySuspense(GameObject customMusic=null)
    {
        playing = true;
        customMusicSource = customMusic;
        if(PM.currentChaseLevel > 0)
        {
            return;
        }
        if(source.clip == policeMusic || !source.isPlaying)
        {
            suspenseMusicIndex = UnityEngine.Random.Range(0, suspenseMusic.Count);
            source.clip = suspenseMusic[suspenseMusicIndex];
            source.volume = 0;
            source.Play();
        }
    }

    public void StopMusic()
    {
        customMusicSource = null;
        playing = false;
    }

    void Update()
    {
        if(WM == null || PM == null)
        {
            return;
        }
        else
        {
            if(!WM.isReadyToPlay())
            {
                return;
            }
        }

        if(PM.currentChaseLevel > 0 && customMusicSource == null)
        {
            if(source.clip != policeMusic || !source.isPlaying)
            {
                source.volume = 0;
                source.clip = policeMusic;
                source.Play();
            }
            // Eases toward 0.15, a third of the remaining gap per second.
            source.volume = Mathf.Lerp(source.volume, 0.15f, Time.deltaTime/3f);
        }
        else if(playing && !WM.localPlayer.isDead && customMusicSource == null)
        {
            if(source.clip == policeMusic || !source.isPlaying)
            {
                PlaySuspense();
            }
            source.volume = Mathf.Lerp(source.volume, volumesPerMusic[suspenseMusicIndex], Time.deltaTime/5f);
        }
        else
        {
            // Falls 0.05 per second: a volume of 0.15 reaches 0 in 3 s, and 1 takes 20 s. The
            // source stops only once it is silent.
            source.volume = Mathf.MoveTowards(source.volume, 0, Time.deltaTime/20f);
            if(source.volume <= 0 && source.isPlaying)
            {
                source.Stop();
            }
        }
    }
}

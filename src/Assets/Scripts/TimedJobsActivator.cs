/*
 * Lets a player start a timed job. If no job is running and jobsLeft is above zero, it asks the
 * state authority to begin one, updates the icon, and plays a pickup sound on every peer, followed
 * a second later by a random voice line. Otherwise it shows a local "no timed jobs" message.
 */
using Fusion;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimedJobsActivator : NetworkBehaviour
{
    private TimedJobsManager manager;
    private WorldManager WM;
    public AudioSource sfx;
    public AudioSource voice;
    public AudioClip pickUpClip;
    public List<AudioClip> voices;
    public int minLevelRequired = 3;
    public GameObject iconObj;
    private void Start()
    {
        manager = TimedJobsManager.Instance;
        WM = WorldManager.Instance;
    }
    public void ActivateTimedJob()
    {
        if (manager.timedJobActive == false)
        {
            if (manager.jobsLeft >0)
            {
                manager.RPC_BeginJob();
                RPC_CheckIcon();
                // The caller picks the random index and sends it in the RPC, so every peer plays
                // the same clip.
                RPC_PlayVoice(Random.Range(0, voices.Count));
            }
            else
            {
                WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("no timed jobs available", true, 0, true, false, null, null, true), 4f, "bad");                
            }
        }
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_CheckIcon()
    {
        iconObj.SetActive(manager.jobsLeft > 0);
    }

    [Rpc(RpcSources.All, RpcTargets.All)]
    public void RPC_PlayVoice(int rand)
    {
        StartCoroutine(Voice(rand));
    }

    public IEnumerator Voice(int randVoice)
    {
        sfx.PlayOneShot(pickUpClip);
        yield return new WaitForSeconds(1f);
        voice.PlayOneShot(voices[randVoice]);
    }
}

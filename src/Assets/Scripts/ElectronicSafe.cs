/*
 * Runs a networked safe that opens with a numeric code. Once the world and all players are ready,
 * the state authority sets the attempt counts and generates the code. It then briefly enables the
 * item trigger and switches the whole safe off if nothing is detected inside. Wrong entries and
 * fuse failures count down through RPCs on every peer, which raise the block flags the minigame
 * reads; running out of fuse attempts sounds the alarm. Unlocking hides the notes tied to this
 * safe and removes this component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class ElectronicSafe : NetworkBehaviour
{
    WorldManager WM;
    //for item to unlock this, its "required skill" must have this keyword - ex: skillToUse: "hackerSkill2"
    public string requiredSkill = "hackerSkill2";
    /// <summary>
    /// Networked digit string of at most 18 characters; GenerateCode fills it with 4 or 5 digits.
    /// </summary>
    [Networked, Capacity(18)] public string code { get; set;}
    [Networked] bool codeGenerated { get; set;}

    public GameObject mainObj;
    public TriggerSensor itemTrigger;
    public string posessionNr;
    Posession myPosession;
    /// <summary>
    /// Set over RPC from Start to 3 code tries and 4 fuse tries; each RPC lowers its own counter by
    /// one per failure.
    /// </summary>
    public int attemptsLeft;
    public int attemptsLeftForFuse;

    public AudioSource alarmSource;

    public Transform alarmAlertPos;

    /// <summary>
    /// Raised when the matching counter reaches zero; the minigame hides its keys and shows red
    /// while blockCodeMinigame is set.
    /// </summary>
    public bool blockFuseMinigame;
    public bool blockCodeMinigame;

    /// <summary>
    /// Without a WorldManager the coroutine ends at once, so no code, attempts or trigger check are
    /// set up by this peer.
    /// </summary>
    IEnumerator Start()
    {
        //Wait for world manager ready to play and all players spawned
        if (WorldManager.Instance != null)
        {
            WM = WorldManager.Instance;
        }
        else { yield break; }
        // Polls once a second rather than every frame until both readiness checks pass.
        while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
        {
            yield return new WaitForSeconds(1f);
        }

        //find the posession script
        GameObject[] possessionScripts = GameObject.FindGameObjectsWithTag("PosessionScript");
        // If several possession objects share the number, the last one found is kept; with none,
        // myPosession stays null for the alarm's NPC alert.
        foreach (GameObject obj in possessionScripts)
        {
            if (obj.GetComponent<Posession>().posessionNumber == posessionNr)
            {
                myPosession = obj.GetComponent<Posession>();
            }
        }

        //only do this once (the host)
        if (HasStateAuthority == true) 
        {
            // Inside the state-authority branch, so only that peer sets attempts, creates the code
            // and checks the contents.
            RPC_SetAttempts(3,4);
            GenerateCode();
            yield return new WaitForSeconds(2.5f);
            // The trigger is enabled 2.5 s after the code, and detections are read 1 s later.
            itemTrigger.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            CheckForItems();
        }
    }

    [Rpc]
    public void RPC_SetAttempts(int _attemptsLeft, int _attemptsForFuse)
    {
        attemptsLeft = _attemptsLeft;
        attemptsLeftForFuse = _attemptsForFuse;
    }

    public void CheckForItems()
    {
        
        // Items present: the trigger has done its job and is switched off. Empty: the safe and its
        // notes are disabled on every peer.
        if (itemTrigger.Detections.Count > 0) //if there are items, deactivate trigger
        {
            itemTrigger.gameObject.SetActive(false);
        }
        else //otherwise deactivate the safe
        {
            RPC_DeactivateSafe();
        }
    }

    [Rpc]
    public void RPC_DeactivateSafe()
    {
        Debug.Log("No items in safe - deactivating it");
        DisableRelatedNotes();
        mainObj.SetActive(false);
    }

    public void GenerateCode()
    {
        // The integer Range excludes its upper bound, so the code is 4 or 5 digits, for example
        // "0731".
        int codeLength = UnityEngine.Random.Range(4, 6);
        for (int i = 0; i < codeLength; i++)
        {
            code += UnityEngine.Random.Range(0, 10).ToString();
        }
        SetCode(code);
    }

    public void SetCode(string codee)
    {
        code = codee;
        codeGenerated = true;
    }

    [Rpc]
    public void RPC_AttemptsLower()
    {
        attemptsLeft -= 1;
        if(attemptsLeft <= 0)
        {
            blockCodeMinigame = true;
            
        }
    }

    [Rpc]
    public void RPC_AttemptsLowerFuse()
    {
        attemptsLeftForFuse -= 1;
        if (attemptsLeftForFuse <= 0)
        {
            blockFuseMinigame = true;
            // Every peer lowers its own counter, but only the state authority starts the alarm
            // RPC, so it is sent once.
            if(HasStateAuthority == true)
            {
                RPC_Alarm();
            }
        }
    }

    /// <summary>
    /// Any peer may call this, but it runs on the state authority, which then fires the alarm and
    /// unlock RPCs.
    /// </summary>
    [Rpc(sources: RpcSources.All, targets: RpcTargets.StateAuthority)]
    public void RPC_UnlockAndAlarm()
    {
        RPC_Alarm();
        RPC_Unlocked();
    }

	[Rpc]
	public void RPC_Alarm()
	{
        alarmSource.Play();
		// Every peer plays the sound; only the state authority messages players within 30 units
		// and alerts the possession's NPCs within 45.
		if(HasStateAuthority == true)
		{
			WM.RPC_SendMessageToNearbyPlayers(30f, this.transform.position, "alarm triggered", "bad", true);
            //Alert NPCs in the area
            WM.AlertPosessionNPCs(myPosession, alarmAlertPos.position, 45f);
		}
	}

    [Rpc]
    public void RPC_Unlocked()
    {
        DisableRelatedNotes();
        // Destroys only this component, not mainObj.
        Destroy(this);
    }

    /// <summary>
    /// Scans every object tagged Note and hides those whose assignedElectronicSafe is this safe.
    /// </summary>
    public void DisableRelatedNotes()
    {
        GameObject[] notes = GameObject.FindGameObjectsWithTag("Note");
        foreach (GameObject obj in notes)
        {
            Note script = obj.GetComponent<Note>();
            if (script != null)
            {
                if (script.assignedElectronicSafe == this)
                {
                    script.gameObject.SetActive(false);
                }
            }
        }
    }
}

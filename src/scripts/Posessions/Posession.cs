/*
 * Holds the networked state of one property that players can visit: its NPCs, its security level,
 * the intel unlocked for it, the loot found there and its jobs. Start links the NPCs whose number
 * matches this property, and every message is forwarded to each job. LoadPrefs must run before
 * IncreaseSecurity or CheckLootAndJobs, because it sets the WorldManager reference they use.
 * Persistent state goes through Easy Save's cache location, with keys built from posessionNumber.
 * The reset methods clear job flags at three different scopes, and the unlock RPCs write the
 * networked flags only on the state authority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Posession : NetworkBehaviour
{
    /// <summary>
    /// Serves as the prefix of every save key and as the value an NPC must carry to be linked to
    /// this possession.
    /// </summary>
    public string posessionNumber = "010";
    public string possesionName = "Dave's";
    public bool translateName = false;
    public Sprite posessionImage;

    public bool unavailable;

    public Transform playerRespawnPosition;

    public string savePrefBehaviours = "010_behaviours";
    public string savePrefHints = "010_hints";

    [Networked] public bool isLoaded { get; set; }
        
    /// <summary>
    /// Limits IncreaseSecurity to one step per session. This flag is neither networked nor saved.
    /// </summary>
    [HideInInspector]public bool securityIncreasedThisSession;

    [Networked] public int currentSecurityLevel { get; set; }
    public int maxSecurityLevel;
    /// <summary>
    /// Stores the quota tier at which security was last raised. LoadPrefs drops security back to 0
    /// once the current tier is different.
    /// </summary>
    public int quotaTierSecurity;

    [Networked] public bool unlockedNPCBehaviours { get; set; }
    public string unlockedBehavioursInfo;
    [Networked] public bool unlockedHints { get; set; }

    public List<NPC> npcs;
    public int amountOfNPCs = 2;

    public List<PosessionHint> hints;

    public List<string> camerasToMark;

    public string whereLocated = "Rural St.";

    public int unlockCostBehaviours = 100;
    public int unlockCostHints = 50;

    [Networked] public int foundLootAmount { get; set; }
    [Networked] public int foundVIPLootAmount { get; set; }
    [Networked] public int stolenCarsAmount { get; set; }
    [Networked] public bool rewardsClaimed { get; set; }
    public int cashRewardForComplete = 500;
    public int xpRewardForComplete = 25;

    /// <summary>
    /// Holds item save keys. CheckLootAndJobs counts how many of them appear in the world's
    /// picked-item list.
    /// </summary>
    public List<string> lootPrefs;
    public List<string> vipLootPrefs;
    public List<string> carPrefs;

    public List<JobInstance> jobs;


    /// <summary>
    /// Assigned in LoadPrefs rather than in Start.
    /// </summary>
    WorldManager WM;
    void Start()
    {
        TryGetNPCs();
    }

    /// <summary>
    /// Passes each message to every job, and each job decides from its own lists whether to fail or
    /// advance.
    /// </summary>
    public void ReceiveMessage(string message)
    {
        
        if (jobs.Count > 0)
        {
            foreach (JobInstance ji in jobs)
            {
                ji.ReceiveMessage(message);
            }
        }
    }

    public void IncreaseSecurity()
    {
        // The level is clamped at maxSecurityLevel. For example, with a maximum of 1, a second
        // raise in a later session leaves the level at 1.
        if (!securityIncreasedThisSession)
        {
            securityIncreasedThisSession = true;
            currentSecurityLevel++;

            if (currentSecurityLevel > maxSecurityLevel)
            {
                currentSecurityLevel = maxSecurityLevel;
            }

            quotaTierSecurity = WM.quotaManager.currentTier;
        }
    }


    /// <summary>
    /// Adds each NPC-tagged object whose number matches this possession and gives it a
    /// back-reference. The list is not cleared first, so a repeated call adds the same NPCs again.
    /// </summary>
    public void TryGetNPCs()
    {
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag("NPC"))
        {            
            if (obj.GetComponent<NPC>().possesionNumber == posessionNumber)
            {
                npcs.Add(obj.GetComponent<NPC>());
                obj.GetComponent<NPC>().assignedPosession = this;
            }
            
        }
    }

    /// <summary>
    /// Clears the accepted and failed flags and restores days, but leaves completed jobs completed.
    /// </summary>
    public void ResetAcceptedJobs()
    {
        if (jobs.Count > 0)
        {
            for (int i = 0; i < jobs.Count; i++)
            {
                jobs[i].isAccepted = false;
                jobs[i].isFailed = false;
                jobs[i].daysRemaining = jobs[i].daysToComplete;                
            }
        }
    }

    /// <summary>
    /// Resets only jobs that do not pay money, so money jobs keep their completed state.
    /// </summary>
    public void ResetNonCashJobs()
    {
        if (jobs.Count > 0)
        {
            for (int i = 0; i < jobs.Count; i++)
            {
                if (!jobs[i].rewardIsMoney)
                {
                    jobs[i].isCompleted = false;
                    jobs[i].isAccepted = false;
                    jobs[i].isFailed = false;
                    jobs[i].daysRemaining = jobs[i].daysToComplete;
                }
            }
        }
    }


    /// <summary>
    /// Clears every job and the claimed flag, but leaves unlocks and security unchanged.
    /// </summary>
    public void ResetEverything()
    {
        if (jobs.Count > 0)
        {
            for (int i = 0; i < jobs.Count; i++)
            {
                jobs[i].isCompleted = false;
                jobs[i].isAccepted = false;
                jobs[i].isFailed = false;
                jobs[i].daysRemaining = jobs[i].daysToComplete;
            }
        }

        rewardsClaimed = false;
    }

    /// <summary>
    /// Writes 0 only to the saved security value. The networked currentSecurityLevel keeps its
    /// value until the next LoadPrefs.
    /// </summary>
    public void ResetSecurityLevel()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        ES3.Save(posessionNumber + "_security", 0, settings);
    }

    public void SavePrefs()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        ES3.Save(savePrefBehaviours, unlockedNPCBehaviours, settings);

        ES3.Save(savePrefHints, unlockedHints, settings);

        ES3.Save(posessionNumber + "_security", currentSecurityLevel, settings);
        ES3.Save(posessionNumber + "_securityQuota", quotaTierSecurity, settings);
        ES3.Save(posessionNumber + "_rewardsClaimed", rewardsClaimed, settings);
        
        if (jobs.Count > 0)
        {
            for (int i = 0; i < jobs.Count; i++)
            {
                // Job state is keyed by list index, as in "010_job0_completed", so reordering the
                // jobs list changes which saved state each job receives.
                ES3.Save(posessionNumber + "_job" + i.ToString() + "_completed", jobs[i].isCompleted, settings);
                ES3.Save(posessionNumber + "_job" + i.ToString() + "_accepted", jobs[i].isAccepted, settings);
                ES3.Save(posessionNumber + "_job" + i.ToString() + "_daysLeft", jobs[i].daysRemaining, settings);
                ES3.Save(posessionNumber + "_job" + i.ToString() + "_failed", jobs[i].isFailed, settings);
            }
        }        
    }

    public void LoadPrefs()
    {
        WM = WorldManager.Instance;

        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        unlockedNPCBehaviours = ES3.Load(savePrefBehaviours, false, settings);

        unlockedHints = ES3.Load(savePrefHints, false, settings);

        currentSecurityLevel = ES3.Load(posessionNumber + "_security", 0, settings);
        quotaTierSecurity = ES3.Load(posessionNumber + "_securityQuota", 0, settings);
        rewardsClaimed = ES3.Load(posessionNumber + "_rewardsClaimed", false, settings);

        // A saved security increase lasts only within the quota tier in which it was made. For
        // example, a saved tier of 2 with a current tier of 3 resets security to 0.
        if (quotaTierSecurity != WM.quotaManager.currentTier)
        {
            currentSecurityLevel = 0;
        }

        if (jobs.Count > 0)
        {
            for (int i = 0; i < jobs.Count; i++)
            {
                jobs[i].isCompleted = ES3.Load(posessionNumber + "_job" + i.ToString() + "_completed", false, settings);
                jobs[i].isAccepted = ES3.Load(posessionNumber + "_job" + i.ToString() + "_accepted", false, settings);
                // A job with no saved day count starts with its full daysToComplete.
                jobs[i].daysRemaining = ES3.Load(posessionNumber + "_job" + i.ToString() + "_daysLeft", jobs[i].daysToComplete, settings);
                jobs[i].isFailed = ES3.Load(posessionNumber + "_job" + i.ToString() + "_failed", false, settings);
            }
        }

        // Set last, so isLoaded becomes true only after every value above has been read.
        isLoaded = true;
    }

    [Rpc]
    public void RPC_UnlockRoutines()
    {

        // Every peer receives this RPC, but only the state authority writes the networked flag.
        if (HasStateAuthority)
        {
            unlockedNPCBehaviours = true;
        }


    }

    [Rpc]
    public void RPC_UnlockHints()
    {

        if (HasStateAuthority)
        {
            unlockedHints = true;
        }

        // The camera marking below runs on every peer that receives the RPC, not only on the state
        // authority.
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        if (camerasToMark.Count > 0)
        {
            GameObject[] cameras = GameObject.FindGameObjectsWithTag("SecurityCamera");

            foreach (string c in camerasToMark)
            {
                // Saves 1 under each camera ID, then marks every scene camera whose cameraID
                // matches that ID.
                ES3.Save(c, 1, settings);

                if (cameras.Length > 0)
                {
                    foreach (GameObject cam in cameras)
                    {
                        // Objects tagged SecurityCamera that have no SecurityCamera component are
                        // skipped.
                        if (cam.GetComponent<SecurityCamera>() && cam.GetComponent<SecurityCamera>().cameraID == c)
                        {
                            cam.GetComponent<SecurityCamera>().RPC_Mark(false);
                        }
                    }
                }
            }
        }

    }

    public void CheckLootAndJobs()
    {
        if (HasStateAuthority)
        {
            // The counts are rebuilt from zero on each call, so they reflect the current picked
            // list rather than a running total.
            foundLootAmount = 0;
            foundVIPLootAmount = 0;
            stolenCarsAmount = 0;

            foreach (string pref in lootPrefs)
            {
                if (WM.pickedItemPrefsToReset.Contains(pref))
                {
                    foundLootAmount++;
                }
            }

            foreach (string pref in vipLootPrefs)
            {
                if (WM.pickedItemPrefsToReset.Contains(pref))
                {
                    foundVIPLootAmount++;
                }
            }

            foreach (string pref in carPrefs)
            {
                if (WM.pickedItemPrefsToReset.Contains(pref))
                {
                    stolenCarsAmount++;
                }
            }


        }
    }



    
}

/*
 * Drives the tutorial as an ordered list of steps. LoadTutorial restores the step index and that
 * step's task flags; after that, once the world is ready, Update runs CheckCurrentJob and
 * CheckWhatsLocked every half second. CheckCurrentJob applies the current step's side effects
 * (locks, frozen time, NPC setup, voice lines, the end-of-tutorial countdown) and then calls
 * CheckJob. CheckJob re-evaluates each task against world state and moves to the next step when
 * all tasks are done.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class TutorialJobs : MonoBehaviour
{
    private WorldManager WM;
    public List<TutorialJob> tutorialJobs;

    [Header("References")]
    public Computer computer;
    public Pinboard pinboard;
    public WebsiteButton storeButton;
    public WebsiteButton jobsButton;
    public WebsiteButton itemRequestsButton;
    public WebsiteButton tipsButton;
    public WebsiteButton furnitureButton;
    public SaveTruckItems truckItems;

    /// <summary>
    /// Index into tutorialJobs; every per-step lookup here uses it directly.
    /// </summary>
    public int currentActiveJob = 0;
    public bool tutorialActive;

    public bool loaded;

    public bool returnToMenuTimer;
    public float returnTime;

    /// <summary>
    /// Copies the current step's block flags to the pinboard and the website buttons. Each button's
    /// CheckIfLocked is called after its flag changes so the new state takes effect. Does nothing
    /// while no tutorial is active.
    /// </summary>
    public void CheckWhatsLocked()
    {
        if (!tutorialActive)
        { return; }

        pinboard.blockUsage = tutorialJobs[currentActiveJob].blockPinboard;

        storeButton.lockedByTutorial = tutorialJobs[currentActiveJob].blockStore;
        storeButton.CheckIfLocked();

        jobsButton.lockedByTutorial = tutorialJobs[currentActiveJob].blockJobs;
        jobsButton.CheckIfLocked();

        itemRequestsButton.lockedByTutorial = tutorialJobs[currentActiveJob].blockItemRequests;
        itemRequestsButton.CheckIfLocked();

        tipsButton.lockedByTutorial = tutorialJobs[currentActiveJob].blockTips;
        tipsButton.CheckIfLocked();

        furnitureButton.lockedByTutorial = tutorialJobs[currentActiveJob].blockFurniture;
        furnitureButton.CheckIfLocked();
    }
    /// <summary>
    /// Clears every lock that CheckWhatsLocked can set, without checking tutorialActive.
    /// </summary>
    public void EndTutorialUnlock()
    {
        pinboard.blockUsage = false;

        storeButton.lockedByTutorial = false;
        storeButton.CheckIfLocked();

        jobsButton.lockedByTutorial = false;
        jobsButton.CheckIfLocked();

        itemRequestsButton.lockedByTutorial = false;
        itemRequestsButton.CheckIfLocked();

        tipsButton.lockedByTutorial = false;
        tipsButton.CheckIfLocked();

        furnitureButton.lockedByTutorial = false;
        furnitureButton.CheckIfLocked();
    }

    private float checkJobTimer;

    /// <summary>
    /// A task counts as done if any of its enabled conditions holds. Most conditions only ever set
    /// taskCompleted to true, so the flag stays set after the condition lapses. The item check
    /// alone also writes false, so dropping the item reopens the task.
    /// </summary>
    public void CheckJob(int nr, bool advanceIfAllComplete = false)
    {
        int completingTasks = 0;

        foreach (TutorialTask task in tutorialJobs[nr].tasks)
        {
            // check whats done
            if (task.checkIfHasItem)
            {
                // The item counts if it is in any inventory slot of the local player, or if an
                // object detected by the truck sensor has it as its assigned item.
                bool seenInTruck = false;
                if (truckItems.sensor.Detections.Count > 0)
                {
                    foreach (GameObject detected in truckItems.sensor.Detections)
                    {
                        if (detected.GetComponent<Pickupable>())
                        {
                            if (detected.GetComponent<Pickupable>().assignedItem == task.requiredItem)
                            {
                                seenInTruck = true;
                            }
                        }
                    }
                }

                if (WM.localPlayer.inventory.CheckIfHasInAnySlot(task.requiredItem) || seenInTruck)
                {
                    task.taskCompleted = true;
                }
                else
                {
                    task.taskCompleted = false;
                }
            }
            if (task.completeIfLoadedMap && WM.loadedMapName == task.mapName)
            {
                task.taskCompleted = true;
            }
            if (task.completeIfQuotaTier && WM.quotaManager.currentTier >= task.requiredTier)
            {
                task.taskCompleted = true;
            }
            if (task.completeIfLockOpened)
            {
                if (task.lockToOpen == null || !task.lockToOpen.isLocked)
                {
                    task.taskCompleted = true;
                }
            }
            if (task.completeIfUsingPinboard && pinboard.pinboardActive)
            {
                task.taskCompleted = true;
            }

            if (task.completeIfUsingComputer && computer.computerActive)
            {
                task.taskCompleted = true;
            }
            if (task.completeIfNotUsingComputer && !computer.computerActive)
            {
                task.taskCompleted = true;
            }
            // Done when an active computer page has the GameObject name given in
            // websiteObjectName.
            if (task.completeIfActiveComputerWebsite && computer.computerActive)
            {
                foreach (GameObject obj in computer.pages)
                {
                    if (obj.activeInHierarchy && obj.transform.name == task.websiteObjectName)
                    {
                        task.taskCompleted = true;
                    }
                }
            }
            if (task.completeIfSkillLearned && WM.localPlayer.skillManager.CheckIfSkillLearned(task.skillID))
            {
                task.taskCompleted = true;
            }
            if (task.completeIfQuotaAbove && WM.quotaManager.currentQuota >= task.requiredQuota)
            {
                task.taskCompleted = true;
            }
            if (task.completeIfJobAccepted)
            {
                foreach (JobInstance job in task.jobToAccept)
                {
                    if (job.isAccepted)
                    {
                        task.taskCompleted = true;
                    }
                }
            }

            if (task.taskCompleted)
            {
                completingTasks++;
            }
        }

        // Advances only when asked, when every task is complete, and when nr is not the last step.
        // Example: with 5 steps, nr 2 and 3 of 3 tasks done moves currentActiveJob to 3; at nr 4
        // nothing changes.
        if (advanceIfAllComplete && completingTasks >= tutorialJobs[nr].tasks.Count && nr < tutorialJobs.Count - 1)
        {
            AdvanceJob();
        }
    }

    public void AdvanceJob()
    {
        currentActiveJob++;
    }

    /// <summary>
    /// Editor helper. It numbers every step's voice lines from 1, in order across all steps,
    /// replaces each line's toSay with its key and writes the old text to VA.txt. Example: a first
    /// line "Hello" becomes "va1", and the file gets "va1:Hello" followed by a line holding one
    /// space.
    /// </summary>
    [com.cyborgAssets.inspectorButtonPro.ProButton]
    public void GetVA()
    {
        int num = 1;
        List<string> list = new List<string>();
        for (int i = 0; i < this.tutorialJobs.Count; i++)
        {
            if (this.tutorialJobs[i].voiceSequences.Count > 0)
            {
                foreach (VA_Sequence va_Sequence in this.tutorialJobs[i].voiceSequences)
                {
                    list.Add("va" + num.ToString() + ":" + va_Sequence.toSay);
                    va_Sequence.toSay = "va" + num.ToString();
                    num++;
                }
            }
        }
        StreamWriter streamWriter = File.CreateText("VA.txt");
        foreach (string value in list)
        {
            streamWriter.WriteLine(value);
            streamWriter.WriteLine(" ");
        }
        streamWriter.Close();
    }

    public void CheckCurrentJob()
    {
        // The previous step is re-evaluated without advancing. If any of its tasks is still open,
        // the tutorial steps back to it, and the rest of this method then applies that earlier
        // step's settings.
        if (tutorialJobs[currentActiveJob].goBackToPreviousJobIfNotCompleted)
        {
            CheckJob(currentActiveJob - 1);
            bool goPrev = false;
            foreach (var item in tutorialJobs[currentActiveJob - 1].tasks)
            {
                if (!item.taskCompleted)
                {
                    goPrev = true;
                }
            }
            if (goPrev)
            {
                currentActiveJob = currentActiveJob - 1;
            }
        }
        if (tutorialJobs[currentActiveJob].blockPinboard)
        {
            // While the current step blocks the pinboard, a running return countdown on it is
            // cancelled.
            if (pinboard.cooldownToReturn)
            {
                pinboard.RPC_ReturnCountdown(false);
            }
        }
        if (tutorialJobs[currentActiveJob].stopTime)
        {
            // Runs only while time is still simulated, so the clock is frozen and set to setTime
            // once rather than on every check.
            if (WM.enviro.Time.Settings.simulate)
            {
                WM.enviro.Time.Settings.simulate = false;
                WM.enviro.Time.SetTimeOfDay(tutorialJobs[currentActiveJob].setTime);
            }
        }

        if (tutorialJobs[currentActiveJob].endOfTutorial)
        {
            // returnToMenuTimer stops this from repeating. The completion flag is saved to the
            // world rewards file and the achievement is unlocked once, and Update loads the main
            // menu after 20.4 s.
            if (!returnToMenuTimer)
            {
                ES3.Save("TutorialCompleted", true, BackupManager.WORLD_REWARDS_FILE_NAME);
                SteamAchievementManager.UnlockAchievement("COMPLETE_TUTORIAL");
                returnToMenuTimer = true;
                returnTime = 20.4f;
            }
        }

        if (tutorialJobs[currentActiveJob].blockShopItems)
        {
            foreach (ShopButton button in tutorialJobs[currentActiveJob].shopItemsToBlock)
            {
                button.BlockFromUse(true);
            }
        }

        if (tutorialJobs[currentActiveJob].setBehaviourToNPC)
        {
            if (tutorialJobs[currentActiveJob].npc != null)
            {
                if (tutorialJobs[currentActiveJob].behaviour != null)
                {
                    try
                    {
                        // Replaces the NPC's behaviour in the slot indexed by the current hour.
                        // Any exception from this assignment is ignored, and the remaining NPC
                        // setup still runs.
                        tutorialJobs[currentActiveJob].npc.randomizedBehaviours[WM.enviro.Time.hours] = tutorialJobs[currentActiveJob].behaviour;
                    }
                    catch { }
                }
                // An inactive NPC is switched on and given a new behaviour only after the slot
                // above has been set.
                if (!tutorialJobs[currentActiveJob].npc.gameObject.activeInHierarchy)
                {
                    tutorialJobs[currentActiveJob].npc.gameObject.SetActive(true);
                    tutorialJobs[currentActiveJob].npc.SetNewBehaviour();
                }
                if (tutorialJobs[currentActiveJob].setThatNPCToDeaf)
                {
                    tutorialJobs[currentActiveJob].npc.isDeaf = true;
                }
            }
        }

        // playedVA makes a step's voice lines play only once; it is saved and restored, so a
        // reload does not replay them.
        if (tutorialJobs[currentActiveJob].voiceSequences.Count > 0 && !tutorialJobs[currentActiveJob].playedVA)
        {
            tutorialJobs[currentActiveJob].playedVA = true;
            WM.localPlayer.subtitles.ActivateSequence(tutorialJobs[currentActiveJob].voiceSequences, tutorialJobs[currentActiveJob].playDelay);
        }

        CheckJob(currentActiveJob, true);
    }

    public void SaveTutorial()
    {
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        if (tutorialActive)
        {
            ES3.Save("CurrentTutorialJob", currentActiveJob, settings);

            ES3.Save("VA_Played", tutorialJobs[currentActiveJob].playedVA, settings);

            for (int i = 0; i < tutorialJobs[currentActiveJob].tasks.Count; i++)
            {
                // Only the current step's tasks are stored, under keys such as TaskJob3_completed1
                // for step 3, task 1.
                ES3.Save("TaskJob" + currentActiveJob.ToString() + "_completed" + i.ToString(), tutorialJobs[currentActiveJob].tasks[i].taskCompleted, settings);
            }
        }
    }

    public void LoadTutorial()
    {
        // Must run before Update does any work, since it sets WM and loaded, and CheckJob and
        // CheckCurrentJob rely on WM.
        this.WM = WorldManager.Instance;
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

        // The tutorial turns on only when the saved TutorialActive value is true; a missing key
        // defaults to false.
        if (ES3.Load("TutorialActive", false, settings))
        {
            tutorialActive = true;

            currentActiveJob = ES3.Load("CurrentTutorialJob", 0, settings);

            tutorialJobs[currentActiveJob].playedVA = ES3.Load("VA_Played", false, settings);

            for (int i = 0; i < tutorialJobs[currentActiveJob].tasks.Count; i++)
            {
                tutorialJobs[currentActiveJob].tasks[i].taskCompleted = ES3.Load("TaskJob" + currentActiveJob.ToString() + "_completed" + i.ToString(), false, settings);
            }
        }
        else
        {
            tutorialActive = false;
        }

        // Starting at 0.24 makes the first check come after about 0.26 s instead of a full 0.5 s.
        checkJobTimer = 0.24f;
        loaded = true;
    }

    private void Update()
    {
        if (!loaded || !tutorialActive)
        {
            return;
        }

        if (returnToMenuTimer)
        {
            returnTime -= Time.deltaTime;
            if (returnTime <= 0)
            {
                returnToMenuTimer = false;
                NetworkManager.Instance.overwriteReason = "";
                WM.RPC_TriggerLoad("MainMenu");
            }
        }

        checkJobTimer += Time.deltaTime;
        if (checkJobTimer > 0.5f)
        {
            checkJobTimer = 0;
            // The timer has already been reset here, so while the world is not ready the check is
            // retried every half second.
            if(WM == null || !WM.isReadyToPlay())
            {
                return;
            }
            CheckCurrentJob();
            CheckWhatsLocked();
        }
    }
}

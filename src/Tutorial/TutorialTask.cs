/*
 * Condition flags for one tutorial task, with their parameters. TutorialJobs.CheckJob marks
 * taskCompleted when any enabled condition holds, and TutorialTrigger can set it directly.
 */
using System.Collections.Generic;

[System.Serializable]
public class TutorialTask
{
    public string taskDesc;
    public bool checkIfHasItem;
    public Item requiredItem;
    public bool completeIfLoadedMap;
    public string mapName;
    public bool completeIfSkillLearned;
    public string skillID;
    public bool completeIfJobAccepted;
    public List<JobInstance> jobToAccept;
    public bool completeIfQuotaTier;
    public int requiredTier = 2;
    public bool completeIfUsingPinboard;
    public bool completeIfUsingComputer;
    public bool completeIfNotUsingComputer;
    public bool completeIfActiveComputerWebsite;
    public string websiteObjectName;
    public bool completeIfQuotaAbove;
    public int requiredQuota;
    public bool completeIfLockOpened;
    public Openable lockToOpen;
    public bool taskCompleted;
}

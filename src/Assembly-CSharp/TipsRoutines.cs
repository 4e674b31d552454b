/*
 * Drives a computer-screen panel that lists locations, shows one selected Posession's progress,
 * and builds its tip, person and job entries. Enabling the panel refreshes the cached Posession
 * list and the local player. A location page is shown by name, and picking a Posession number
 * switches to the selected page. That page fills the progress texts, decides whether completion
 * rewards can be claimed, and rebuilds the entry lists by cloning template objects under their own
 * parents. Claiming rewards sends the rewards through WorldManager RPCs and marks the Posession so
 * the claim panel is not offered again.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TipsRoutines : MonoBehaviour
{
    public Computer computerScript;
    public GameObject locationsPage;
    public GameObject selectedPage;
    public List<GameObject> locationPages;
    public TextMeshProUGUI locationNameTxt;
    /// <summary>
    /// Name of the location page last opened; ClickX falls back to the label text while this is
    /// still null.
    /// </summary>
    private string currentLocationPageName;
    public TextMeshProUGUI creditsTxt;
    public AudioClip moneyClip;
    public List<Posession> locationScripts;
    [HideInInspector]
    public FPP_Player player;
    /// <summary>
    /// Set by SelectPosession and cleared in OnDisable; every progress and spawn method reads it,
    /// so they need a selection first.
    /// </summary>
    public Posession currentPosession;
    public TextMeshProUGUI foundLootTxt;
    public TextMeshProUGUI foundVIPLootTxt;
    public TextMeshProUGUI stolenCarsTxt;
    public TextMeshProUGUI completedJobsTxt;
    public List<GameObject> vipLootUI;
    public List<GameObject> carsUI;
    public List<GameObject> jobsUI;
    public Color32 completedTxtColor;
    public GameObject claimRewards;
    public GameObject claimButton;
    public GameObject rewardsClaimed;
    public TextMeshProUGUI cashRewardTxt;
    public TextMeshProUGUI xpRewardTxt;
    public RefreshLayoutUI refreshLayout;
    public TextMeshProUGUI selectedPosessionTxt;
    public Image selectedPosessionImage;

    public TipInstance tipInstance;
    public List<TipInstance> spawnedTips;

    public PersonInfoUI personInfo;
    public List<PersonInfoUI> spawnedPersonInfos;

    public JobInfoUI jobInfo;
    public List<JobInfoUI> spawnedJobInfos;

    private void OnEnable()
    {
        GetLocationScripts();
        Refresh();
    }

    /// <summary>
    /// Rebuilds the list only when the scene has more tagged objects than are cached. For example,
    /// with 3 cached and 5 found the list is cleared and refilled with 5; with 5 cached and 5 found
    /// nothing changes.
    /// </summary>
    public void GetLocationScripts()
    {
        GameObject[] locationScriptsArray = GameObject.FindGameObjectsWithTag("PosessionScript");
        if (locationScripts.Count >= locationScriptsArray.Length)
        {
            return;
        }

        locationScripts.Clear();
        foreach (GameObject script in locationScriptsArray)
        {
            locationScripts.Add(script.GetComponent<Posession>());
        }
    }

    public void Refresh()
    {
        // The player is picked up once and kept, because Update reads it every frame for the
        // credits text.
        if (player == null && WorldManager.Instance.localPlayer != null)
        {
            player = WorldManager.Instance.localPlayer;
        }

        foreach (PersonInfoUI personInfo in spawnedPersonInfos)
        {
            personInfo.RefreshInfo();
        }
    }

    public void ClickX()
    {
        // Closes the selected page back to its location page; if no Posession page is open, the
        // computer is sent to page 0 instead.
        if (selectedPage.activeInHierarchy)
        {
            ActivateLocationPage(currentLocationPageName ?? locationNameTxt.text);
        }
        else
        {
            computerScript.ActivatePage(0);
        }
    }

    public void ActivateLocationPage(string pageName)
    {
        currentLocationPageName = pageName;
        // Exactly the page whose object name equals pageName ends up active, and all others are
        // hidden; if none match, every location page is hidden.
        foreach (GameObject page in locationPages)
        {
            if (page.transform.name == pageName)
            {
                page.SetActive(true);
            }
            else
            {
                page.SetActive(false);
            }
        }
        selectedPage.SetActive(false);
        locationsPage.SetActive(true);

        string translation = null;
        // The page name doubles as the localization term, and the raw name is shown when no
        // translation exists.
        bool hasTranslation = LocalizationManager.TryGetTranslation(pageName, out translation);
        string newName = pageName;
        if (hasTranslation)
        {
            newName = translation;
        }
        locationNameTxt.text = newName;
    }

    public void SelectPosession(string nr)
    {
        selectedPage.SetActive(true);
        locationsPage.SetActive(false);

        // Takes the first Posession whose number matches; if none match, currentPosession keeps
        // whatever it held before.
        foreach (Posession script in locationScripts)
        {
            if (script.posessionNumber == nr)
            {
                currentPosession = script;
                break;
            }
        }

        if (currentPosession.translateName)
        {
            selectedPosessionTxt.text = currentPosession.posessionNumber + " - " + LocalizationManager.GetTranslation(currentPosession.possesionName);
        }
        else
        {
            selectedPosessionTxt.text = currentPosession.posessionNumber + " - " + currentPosession.possesionName;
        }
        selectedPosessionImage.sprite = currentPosession.posessionImage;

        // CheckFoundLoot runs first because it also updates the claim panel. The layout refresh
        // comes last so it measures the freshly spawned entries.
        CheckFoundLoot();
        SpawnPersonInfo();
        SpawnTips();
        SpawnJobs();

        refreshLayout.Refresh();
    }

    /// <summary>
    /// Both panels are hidden first, so a Posession that is neither claimed nor complete shows
    /// neither of them.
    /// </summary>
    public void CheckIfCompleted()
    {
        claimRewards.SetActive(false);
        rewardsClaimed.SetActive(false);

        if (currentPosession.rewardsClaimed)
        {
            rewardsClaimed.SetActive(true);
            claimRewards.SetActive(false);
        }
        else
        {
            // Counts down from one step for each of the four goals. A goal is met when all VIP
            // loot is found, all cars are stolen, at least 75% of regular loot is found, and all
            // jobs are done. An empty VIP, car or job list counts as met, since 0 >= 0.
            int completedCount = 4;
            int jobCompletedCount = 0;
            foreach (JobInstance job in currentPosession.jobs)
            {
                if (job.isCompleted)
                {
                    jobCompletedCount++;
                }
            }

            if (currentPosession.foundVIPLootAmount >= currentPosession.vipLootPrefs.Count)
            {
                completedCount--;
            }
            if (currentPosession.stolenCarsAmount >= currentPosession.carPrefs.Count)
            {
                completedCount--;
            }
            // For example, 6 found of 8 loot prefabs gives 6/8*100 = 75, which meets the goal; 5
            // of 8 gives 62.5, which does not.
            if (((float)currentPosession.foundLootAmount / (float)currentPosession.lootPrefs.Count) * 100f >= 75f)
            {
                completedCount--;
            }
            if (jobCompletedCount >= currentPosession.jobs.Count)
            {
                completedCount--;
            }
            if (completedCount <= 0)
            {
                rewardsClaimed.SetActive(false);
                claimRewards.SetActive(true);
                // The rewards are shown to everyone, but the claim button is shown only to the
                // client holding state authority over the Posession.
                claimButton.SetActive(currentPosession.HasStateAuthority);
                cashRewardTxt.text = "$" + currentPosession.cashRewardForComplete.ToString();
                xpRewardTxt.text = currentPosession.xpRewardForComplete.ToString() + "XP";
            }
        }
    }

    public void ClaimRewards()
    {
        WorldManager WM = WorldManager.Instance;
        WM.RPC_UnlockAchievement("COMPLETE_RESIDENCE");
        WM.quotaManager.RPC_AddValue(currentPosession.cashRewardForComplete);
        WM.RPC_AddXP(currentPosession.xpRewardForComplete);
        // The flag is set before CheckIfCompleted so the panel switches to the claimed state in
        // the same call.
        currentPosession.rewardsClaimed = true;
        CheckIfCompleted();
        Refresh();
        WM.gameModes.CheckVictoryByLocations();
        computerScript.GetComponentInChildren<PlayerStats>().RefreshCompletedPosessions();
        player.sfxSource.PlayOneShot(moneyClip, 0.5f);
    }

    public void CheckFoundLoot()
    {
        // Percentage of regular loot found; it is reused below for the same 75% threshold as
        // CheckIfCompleted.
        float progress = (float)currentPosession.foundLootAmount;
        progress /= currentPosession.lootPrefs.Count;
        progress *= 100f;

        foundLootTxt.text = LocalizationManager.GetTranslation("loot") + ": " + currentPosession.foundLootAmount + "/" + currentPosession.lootPrefs.Count;
        foundVIPLootTxt.text = "VIP " + LocalizationManager.GetTranslation("loot") + ": " + currentPosession.foundVIPLootAmount + "/" + currentPosession.vipLootPrefs.Count;
        stolenCarsTxt.text = LocalizationManager.GetTranslation("stolen cars") + ": " + currentPosession.stolenCarsAmount + "/" + currentPosession.carPrefs.Count;

        // The VIP, job and car rows are hidden whole when this Posession has no prefabs or jobs of
        // that kind.
        if (currentPosession.vipLootPrefs.Count > 0)
        {
            foreach (GameObject obj in vipLootUI)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject obj in vipLootUI)
            {
                obj.SetActive(false);
            }
        }

        int jobCompletedCount = 0;
        foreach (JobInstance job in currentPosession.jobs)
        {
            if (job.isCompleted)
            {
                jobCompletedCount++;
            }
        }
        completedJobsTxt.text = LocalizationManager.GetTranslation("completed jobs") + ": " + jobCompletedCount + "/" + currentPosession.jobs.Count;

        if (currentPosession.jobs.Count > 0)
        {
            foreach (GameObject obj in jobsUI)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject obj in jobsUI)
            {
                obj.SetActive(false);
            }
        }

        if (currentPosession.carPrefs.Count > 0)
        {
            foreach (GameObject obj in carsUI)
            {
                obj.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject obj in carsUI)
            {
                obj.SetActive(false);
            }
        }

        // Each line turns completedTxtColor once its goal is met and stays white otherwise, so the
        // colors match the goals counted in CheckIfCompleted.
        if (currentPosession.foundVIPLootAmount >= currentPosession.vipLootPrefs.Count)
        {
            foundVIPLootTxt.color = completedTxtColor;
        }
        else
        {
            foundVIPLootTxt.color = Color.white;
        }

        if (currentPosession.stolenCarsAmount >= currentPosession.carPrefs.Count)
        {
            stolenCarsTxt.color = completedTxtColor;
        }
        else
        {
            stolenCarsTxt.color = Color.white;
        }

        if(progress >= 75f)
        {
            foundLootTxt.color = completedTxtColor;
        }
        else
        {
            foundLootTxt.color = Color.white;
        }

        if (jobCompletedCount >= currentPosession.jobs.Count)
        {
            completedJobsTxt.color = completedTxtColor;
        }
        else
        {
            completedJobsTxt.color = Color.white;
        }

        CheckIfCompleted();
    }

    /// <summary>
    /// The previous entries are destroyed before new ones are cloned from the personInfo template
    /// into the same parent. When the Posession has no NPC objects, it spawns amountOfNPCs entries
    /// with no NPC assigned; otherwise it spawns one entry per NPC, in list order.
    /// </summary>
    public void SpawnPersonInfo()
    {
        if(spawnedPersonInfos.Count > 0)
        {
            foreach(PersonInfoUI personInfo in spawnedPersonInfos)
            {
                Destroy(personInfo.gameObject);
            }
            spawnedPersonInfos.Clear();
        }

        if(currentPosession.npcs.Count <= 0)
        {
            for (int i = 0; i < currentPosession.amountOfNPCs; i++)
            {
                GameObject obj = Instantiate(personInfo.gameObject, personInfo.transform.parent);
                spawnedPersonInfos.Add(obj.GetComponent<PersonInfoUI>());

                obj.SetActive(true);
            }
        }
        else
        {
            for (int i = 0; i < currentPosession.npcs.Count; i++)
            {
                GameObject obj = Instantiate(personInfo.gameObject, personInfo.transform.parent);
                obj.GetComponent<PersonInfoUI>().AssignNPC(currentPosession.npcs[i]);
                spawnedPersonInfos.Add(obj.GetComponent<PersonInfoUI>());
                obj.SetActive(true);
            }
        }
    }

    public void SpawnTips()
    {
        // Entries destroyed elsewhere show up as null here, so they are skipped before the list is
        // cleared.
        if (spawnedTips.Count > 0)
        {
            foreach (TipInstance instance in spawnedTips)
            {
                if (instance != null)
                {
                    Destroy(instance.gameObject);
                }
            }
            spawnedTips.Clear();
        }

        // The first entry is always the routine tip, priced at the Posession's behaviour unlock
        // cost.
        TipInstance instance1 = Instantiate(tipInstance, tipInstance.transform.parent);
        instance1.assignedPosession = currentPosession;
        instance1.isRoutine = true;
        instance1.buyCost = currentPosession.unlockCostBehaviours;

        instance1.Refresh();
        instance1.gameObject.SetActive(true);
        spawnedTips.Add(instance1);

        // Once hints are unlocked, each hint gets its own entry, indexed by its position in the
        // list. Before that, a single locked hint entry carries the hint unlock cost.
        if (currentPosession.unlockedHints)
        {
            for (int i = 0; i < currentPosession.hints.Count; i++)
            {
                TipInstance instance2 = Instantiate(tipInstance, tipInstance.transform.parent);
                instance2.assignedPosession = currentPosession;
                instance2.isHint = true;
                instance2.hintIndex = i;
                instance2.Refresh();
                instance2.gameObject.SetActive(true);
                spawnedTips.Add(instance2);
            }
        }
        else
        {
            TipInstance instance2 = Instantiate(tipInstance, tipInstance.transform.parent);
            instance2.assignedPosession = currentPosession;
            instance2.isHint = true;
            instance2.buyCost = currentPosession.unlockCostHints;
            instance2.Refresh();
            instance2.gameObject.SetActive(true);
            spawnedTips.Add(instance2);
        }
    }

    public void SpawnJobs()
    {
        foreach (JobInfoUI info in spawnedJobInfos)
        {
            if (info != null)
            {
                Destroy(info.gameObject);
            }
        }
        spawnedJobInfos.Clear();

        // One entry per job, in the job list's order. If the reward is neither money nor a random
        // item, the template's reward text is left as it was.
        foreach (JobInstance job in currentPosession.jobs)
        {
            JobInfoUI info = Instantiate(jobInfo, jobInfo.transform.parent);
            info.mainScript = this;
            info.AssignJob(job);

            if (job.rewardIsMoney)
            {
                info.rewardTxt.text = "$" + job.GetMoneyReward().ToString();
            }
            else if (job.rewardIsRandomItem)
            {
                info.rewardTxt.text = LocalizationManager.GetTranslation(job.randomItem.itemName);
            }
            info.levelReqTxt.text = LocalizationManager.GetTranslation("required level") + ": " + job.levelReq.ToString();
            info.retryCostTxt.text = "₡" + job.retryCost.ToString();
            // The retry cost is shown only for failed jobs. The accept button disappears once a
            // job is accepted or completed.
            info.retryCostTxt.gameObject.SetActive(job.isFailed);
            info.acceptButton.SetActive(!job.isAccepted && !job.isCompleted);

            info.gameObject.SetActive(true);
            spawnedJobInfos.Add(info);
        }
    }

    /// <summary>
    /// Reopening the panel always starts from the location list with no Posession selected.
    /// </summary>
    private void OnDisable()
    {
        this.selectedPage.SetActive(false);
        this.currentPosession = null;
    }

    private void Update()
    {
        // Shows the shared money with the ₡ prefix, read each frame through the player cached in
        // Refresh.
        this.creditsTxt.text = "₡" + this.player.WM.sharedMoney.ToString();
    }
}

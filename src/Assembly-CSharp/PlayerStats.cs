/*
 * Fills a stats screen for the local player once the world is ready. Start waits until the world
 * manager reports it is ready and all players have spawned, then calls DisplayStats, which writes
 * level, experience, money, playtime, quota, debt and victory texts. Update polls every half
 * second for the local player, which DisplayStats needs; until that is found DisplayStats writes
 * nothing. Each Spawn method destroys its earlier clones and then copies a template UI element for
 * every learned skill, unlocked ability, active bonus or unlocked reward. The layouts are
 * refreshed afterwards so the new children get arranged.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Set by Update from the world manager. It stays null until the local player exists, and most
    /// methods here read through it.
    /// </summary>
    FPP_Player player;
    /// <summary>
    /// Collects frame time so the player lookup runs at most once every 0.5 seconds instead of
    /// every frame.
    /// </summary>
    float getPlayerTimer;
    WorldManager WM;
    public List<RefreshLayoutUI> layouts;
    [Header("Player primary stats")]
    public TextMeshProUGUI nickTxt;
    public TextMeshProUGUI levelTxt;
    public TextMeshProUGUI xpTxt;
    public TextMeshProUGUI moneyTxt;
    public TextMeshProUGUI skillPointsTxt;
    public TextMeshProUGUI timePlayedTxt;

    [Header("Quota")]
    public TextMeshProUGUI gameModeTxt;
    public TextMeshProUGUI quotaTxt;
    public TextMeshProUGUI cutTxt;
    public TextMeshProUGUI remainingDebtTxt;
    /// <summary>
    /// Hidden when the current game mode has no victory conditions.
    /// </summary>
    public List<GameObject> gameWonTimesObj;
    public TextMeshProUGUI gameWonTimesTxt;
    /// <summary>
    /// Shown only when the game mode has a time limit and debt.
    /// </summary>
    public List<GameObject> daysObj;
    public TextMeshProUGUI daysTxt;
    /// <summary>
    /// Shown only when the mode is won by completing all locations.
    /// </summary>
    public List<GameObject> completedLocationsObj;
    public TextMeshProUGUI completedLocationsTxt;

    [Header("Competitions")]
    public TextMeshProUGUI competitionVictoriesTxt;

    [Header("Skills")]
    public SkillUI skill;
    public TextMeshProUGUI skillsCountTxt;
    /// <summary>
    /// Clones made by the last SpawnSkills call, destroyed on the next call so entries never stack.
    /// </summary>
    public List<GameObject> skillPageSpawns;

    [Header("Abilities")]
    public SkillUI ability;
    public TextMeshProUGUI abilitiesCountTxt;
    public List<GameObject> abilityPageSpawns;

    [Header("Bonuses")]
    public BonusUI bonus;
    public TextMeshProUGUI bonusesCountTxt;
    public List<GameObject> bonusSpawns;

    [Header("World rewards")]
    public SkillUI reward;
    public TextMeshProUGUI rewardsCountTxt;
    public List<GameObject> rewardSpawns;

    /// <summary>
    /// Filled on the first RefreshCompletedPosessions call and reused after that, so objects tagged
    /// later are not counted.
    /// </summary>
    GameObject[] posessions;
    /// <summary>
    /// Makes the saved victory count load from disk once per component lifetime rather than on
    /// every refresh.
    /// </summary>
    bool gotVictories;
    int victories;
    // Start is called before the first frame update
    IEnumerator Start()
    {
        WM = WorldManager.Instance;

        // Checked every half second. DisplayStats runs once here, and only if Update has already
        // found the player.
        while (!WM.isReadyToPlay() || !WM.allPlayersSpawned())
        {
            yield return new WaitForSeconds(0.5f);
        }

        DisplayStats();
    }

    public void DisplayStats()
    {
        // Without a player every counter below would fail, so nothing is written until a later
        // call.
        if (player == null)
        {
            return;
        }

        if (!gotVictories)
        {
            gotVictories = true;
            // The key joins "Victories " with the mode name, so each game mode keeps its own
            // count. If the key is absent, 0 is loaded.
            victories = ES3.Load("Victories " + WM.gameModes.GetGameMode().modeName, BackupManager.WORLD_REWARDS_FILE_NAME, 0);
        }


        // Each of the four loops counts only the entries whose flag is set, to show alongside the
        // list total.
        int skillsLearned = 0;
        foreach (Skill skill in player.skillManager.skills)
        {
            if (skill.isLearned)
            {
                skillsLearned++;
            }
        }

        int abilitiesLearned = 0;
        foreach (SpecialAbility ability in player.abilitiesManager.abilities)
        {
            if (ability.isUnlocked)
            {
                abilitiesLearned++;
            }
        }

        int achievedBonuses = 0;
        foreach (BonusPenalty bonus in WM.bonusManager.allBonuses)
        {
            if (bonus.isActive)
            {
                achievedBonuses++;
            }
        }

        int completedRewards = 0;
        foreach (VictoryReward vic in WM.victoryManager.rewards)
        {
            if (vic.isUnlocked)
            {
                completedRewards++;
            }
        }

        // For example, 3 learned skills out of 10 gives "(3/10)".
        skillsCountTxt.text = "(" + skillsLearned.ToString() + "/" + player.skillManager.skills.Count + ")";
        abilitiesCountTxt.text = "(" + abilitiesLearned.ToString() + "/" + player.abilitiesManager.abilities.Count + ")";
        bonusesCountTxt.text = "(" + achievedBonuses.ToString() + "/" + WM.bonusManager.allBonuses.Count + ")";
        rewardsCountTxt.text = "(" + completedRewards.ToString() + "/" + WM.victoryManager.rewards.Count + ")";

        nickTxt.text = WM.localPlayer.nickname;
        levelTxt.text = I2.Loc.LocalizationManager.GetTranslation("player level") + ": " + player.skillManager.currentLevel;
        xpTxt.text = I2.Loc.LocalizationManager.GetTranslation("experience") + ": " + player.skillManager.currentExperience + "/" + player.skillManager.nextLevelExperience;
        skillPointsTxt.text = I2.Loc.LocalizationManager.GetTranslation("skill points") + ": " + player.skillManager.skillPoints;
        moneyTxt.text = I2.Loc.LocalizationManager.GetTranslation("team money") + ": ₡" + WM.sharedMoney;
        // Total playtime in seconds is shown as hours:minutes through FloatToTime.
        timePlayedTxt.text = I2.Loc.LocalizationManager.GetTranslation("playtime") + ": " + FloatToTime(player.WM.totalPlaytime);
        competitionVictoriesTxt.text = I2.Loc.LocalizationManager.GetTranslation("competition victories") + ": " + player.WM.competitionVictories;

        if ((bool)WM.gameModes.GetGameMode().noVictoryConditions)
        {
            foreach (GameObject wonTimesObj in gameWonTimesObj)
            {
                wonTimesObj.SetActive(false);
            }
        }
        else
        {
            gameWonTimesTxt.text = I2.Loc.LocalizationManager.GetTranslation("victories") + ": " + victories;
        }

        QuotaManager quota = WM.quotaManager;
        gameModeTxt.text = I2.Loc.LocalizationManager.GetTranslation(WM.gameModes.GetGameMode().modeName);
        quotaTxt.text = "$" + quota.currentQuota + "/" + quota.requiredQuota;
        cutTxt.text = I2.Loc.LocalizationManager.GetTranslation("your cut") + " " + Mathf.RoundToInt(quota.yourCut) + "%";
        foreach (GameObject dayObj in daysObj)
        {
            dayObj.SetActive(!WM.gameModes.GetGameMode().noTimeLimitAndDebt);
        }
        daysTxt.text = I2.Loc.LocalizationManager.GetTranslation("days left") + " " + quota.daysRemaining;
        // The "#,0" format drops decimals and groups thousands with the French culture's
        // separator, giving space-style grouping whatever the player's locale.
        string amount = quota.remainingDebt.ToString("#,0", new System.Globalization.CultureInfo("fr-FR"));

        remainingDebtTxt.text = I2.Loc.LocalizationManager.GetTranslation("remaining debt") + ": $" + amount + "";

        // The lists are rebuilt before the layouts refresh, so the layouts can arrange the newly
        // spawned children.
        RefreshCompletedPosessions();
        SpawnSkills();
        SpawnAbilities();
        SpawnBonuses();
        SpawnWorldRewards();

        foreach (RefreshLayoutUI layout in layouts)
        {
            layout.Refresh();
        }

        quota.RefreshCut();
    }

    public void RefreshCompletedPosessions()
    {
        if (posessions == null)
        {
            // Unity's tag search returns only active objects, so locations that are inactive at
            // the first call are never counted.
            posessions = GameObject.FindGameObjectsWithTag("PosessionScript");
        }


        foreach (GameObject tag in completedLocationsObj)
        {
            tag.SetActive(WM.gameModes.GetGameMode().victoryIfAllLocationsCompleted);
        }

        int completed = 0;

        foreach (GameObject ps in posessions)
        {
            // Every tagged object must carry a Posession component. A location counts as completed
            // once its rewards are claimed.
            if (ps.GetComponent<Posession>().rewardsClaimed)
            {
                completed += 1;
            }
        }

        // For example, 2 claimed out of 5 tagged objects gives "completed locations: 2/5".
        completedLocationsTxt.text = I2.Loc.LocalizationManager.GetTranslation("completed locations") + ": " + completed + "/" + posessions.Length.ToString();
    }

    /// <summary>
    /// Hours are not wrapped and minutes are taken mod 60. For example, 3725 s gives hours 1 and
    /// minutes 62 % 60 = 2, so "1:02"; 90000 s gives "25:00".
    /// </summary>
    public static string FloatToTime(float seconds)
    {
        var minutes = (int)(seconds / 60) % 60;
        int hours = (int)(seconds / 3600);

        return string.Format("{0}:{1:00}", hours, minutes);
    }

    public void SpawnBonuses()
    {
        // Old clones are destroyed and the list cleared first, so calling DisplayStats again
        // replaces entries instead of duplicating them.
        if (bonusSpawns.Count > 0)
        {
            foreach (GameObject obj in bonusSpawns)
            {
                Destroy(obj.gameObject);
            }
            bonusSpawns.Clear();
        }

        // The bonus list is reached through the player's world manager, so this needs the player
        // to be set, unlike SpawnWorldRewards.
        for (int i = 0; i < player.WM.bonusManager.allBonuses.Count; i++)
        {
            if (player.WM.bonusManager.allBonuses[i].isActive)
            {
                GameObject spawned = Instantiate(bonus.gameObject, bonus.transform.parent);
                spawned.transform.localScale = bonus.transform.localScale;

                // The clone's BonusUI gets its bonus before the clone is activated.
                spawned.GetComponent<BonusUI>().AssignBonus(player.WM.bonusManager.allBonuses[i]);
                spawned.SetActive(true);

                bonusSpawns.Add(spawned.gameObject);
            }
        }
    }

    public void SpawnSkills()
    {
        if (skillPageSpawns.Count > 0)
        {
            foreach (GameObject obj in skillPageSpawns)
            {
                Destroy(obj.gameObject);
            }
            skillPageSpawns.Clear();
        }

        // Skills are walked by index in list order, so clones appear in the same order as the
        // skill list.
        for (int i = 0; i < player.skillManager.skills.Count; i++)
        {
            if (player.skillManager.skills[i].isLearned)
            {
                GameObject spawned = Instantiate(skill.gameObject, skill.transform.parent);
                spawned.transform.localScale = skill.transform.localScale;

                spawned.GetComponent<SkillUI>().SetSkill(player.skillManager.skills[i]);
                spawned.SetActive(true);

                skillPageSpawns.Add(spawned.gameObject);
            }
        }
    }

    public void SpawnAbilities()
    {
        if (abilityPageSpawns.Count > 0)
        {
            foreach (GameObject obj in abilityPageSpawns)
            {
                Destroy(obj.gameObject);
            }
            abilityPageSpawns.Clear();
        }

        // Ability clones come from the ability template and go under its parent.
        for (int i = 0; i < player.abilitiesManager.abilities.Count; i++)
        {
            if (player.abilitiesManager.abilities[i].isUnlocked)
            {
                GameObject spawned = Instantiate(ability.gameObject, ability.transform.parent);
                spawned.transform.localScale = skill.transform.localScale;

                spawned.GetComponent<SkillUI>().SetAbility(player.abilitiesManager.abilities[i]);
                spawned.SetActive(true);

                abilityPageSpawns.Add(spawned.gameObject);
            }
        }
    }

    public void SpawnWorldRewards()
    {
        if (rewardSpawns.Count > 0)
        {
            foreach (GameObject obj in rewardSpawns)
            {
                Destroy(obj.gameObject);
            }
            rewardSpawns.Clear();
        }

        // Reads rewards straight from the cached world manager, so this method does not depend on
        // the player reference.
        for (int i = 0; i < WM.victoryManager.rewards.Count; i++)
        {
            if (WM.victoryManager.rewards[i].isUnlocked)
            {
                GameObject spawned = Instantiate(reward.gameObject, reward.transform.parent);
                spawned.transform.localScale = reward.transform.localScale;

                // World rewards reuse the SkillUI component through its reward setter.
                spawned.GetComponent<SkillUI>().SetWorldReward(WM.victoryManager.rewards[i]);
                spawned.SetActive(true);

                rewardSpawns.Add(spawned.gameObject);
            }
        }
    }

    private void Update()
    {
        if (player == null)
        {
            // The lookup stops once a player is found. If the player later becomes null, polling
            // starts again.
            getPlayerTimer += Time.deltaTime;
            if (getPlayerTimer >= 0.5f)
            {
                getPlayerTimer = 0;
                // This may still return null, in which case the timer simply runs again.
                player = WorldManager.Instance.localPlayer;
            }
        }
    }
}

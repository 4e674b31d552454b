/*
 * Runs the end-of-run screen for both a victory and a game over, on host and clients. Activate
 * sets up visuals, music and the per-mode victory count; on the state-authority peer it also fixes
 * the world XP target (startXP plus gainedWorldXP) and sets calculateWorldXPGain so Update
 * animates currentWorldXP toward it. Each level-up in Update can pause that animation and call
 * SpawnRewards to offer up to three locked rewards; SelectReward saves the pick and resumes the
 * animation. Once the target is reached, the continue button and the GlobalRankText stats appear,
 * while other peers show stats straight away. Reward state lives in the isUnlocked flags that
 * LoadRewards fills from the rewards save file.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using SecureVariables;

public class VictoryManager : Fusion.NetworkBehaviour
{
    WorldManager WM;

    public GameObject canvasObject;

    public GameObject clientObj, hostObj;
    public GameObject continueButton;
    public TextMeshProUGUI continueTxt;

    public AudioMixer mainSoundMixer;

    public AudioSource musicSource;
    public AudioClip gameOverMusic;
    public AudioClip victoryMusic;
    /// <summary>
    /// Set in Activate to the opposite of victory; while the canvas is active, Update eases the
    /// music volume toward zero.
    /// </summary>
    private bool fadeOutMusic;

    public GameObject selectRewardObj, rewardsObj;
    public List<VictoryReward> rewards;
    public List<VictoryRewardUI> spawnedUIs;

    public VictoryRewardUI victoryRewardUI;

    public RefreshLayoutUI refreshLayout;

    public GameObject worldLevelObj;
    public List<TextMeshProUGUI> globalScoreTexts;
    public List<TextMeshProUGUI> titleTxts;
    public List<Image> headerBGs;
    public Color32 winCol, loseCol, headerWinCol, headerLoseCol;
    public TextMeshProUGUI worldLevelTxt;
    public TextMeshProUGUI worldXPTxt;
    public Image worldXPBar;

    public GameObject victoryPP, deadPP;
    public GameObject victoryBG, deadBG;

    /// <summary>
    /// Counts time once the XP animation has reached its target; after more than one second the
    /// stats are shown and it resets to zero.
    /// </summary>
    float delayShowStats;

    /// <summary>
    /// Stagger state for the reward cards: Update plays one card's Animation each time the timer
    /// passes 0.35 s, advancing currentActivatedReward until every spawned card has played.
    /// </summary>
    bool activateRewardsOneByOne;
    int currentActivatedReward;
    float activateRewardsTimer;
    bool allRewardsUnlocked;

    public bool isActive;

    float timeSinceActivated;

    /// <summary>
    /// currentWorldXP captured in Activate; the animation target is startXP plus gainedWorldXP.
    /// </summary>
    float startXP;
    bool calculateWorldXPGain;

    bool isVictory;

    /// <summary>
    /// Replays the clip already assigned to this object's AudioSource; the button handlers in this
    /// class call it after acting.
    /// </summary>
    public void PlayClick()
    {
        AudioSource source = gameObject.GetComponent<AudioSource>();

        source.PlayOneShot(source.clip);
    }

    private void Start()
    {
        WM = WorldManager.Instance;
    }

    /// <summary>
    /// Handles the player's pick from the spawned cards: saves it, removes every card and switches
    /// back to the world-level view.
    /// </summary>
    public void SelectReward(VictoryRewardUI rewardUI)
    {
        SetRewardUnlocked(rewardUI.assignedReward);

        foreach (VictoryRewardUI obj in spawnedUIs)
        {
            UnityEngine.GameObject.Destroy(obj.gameObject);
        }

        spawnedUIs.Clear();

        rewardsObj.SetActive(false);

        worldLevelObj.SetActive(true);
        selectRewardObj.SetActive(false);

        // Resumes the XP animation that Update paused on level-up.
        calculateWorldXPGain = true;

        refreshLayout.Refresh();

        CheckRewardsUnlocked();

        // Cleared after spawnedUIs is emptied so Update stops indexing into the emptied list.
        activateRewardsOneByOne = false;

        PlayClick();
    }

    /// <summary>
    /// Marks every entry sharing the pref key as unlocked and writes true under that key to the
    /// rewards file, which LoadRewards reads back.
    /// </summary>
    public void SetRewardUnlocked(VictoryReward reward)
    {
        foreach(VictoryReward wReward in rewards)
        {
            if (wReward.rewardPref == reward.rewardPref)
            {
                wReward.isUnlocked = true;
            }
        }

        ES3.Save(reward.rewardPref, true, BackupManager.WORLD_REWARDS_FILE_NAME);
    }

    /// <summary>
    /// True only if some entry with this key is unlocked; an unknown key gives false.
    /// </summary>
    public bool CheckIfRewardUnlocked(string rewardPref)
    {
        bool unlocked = false;
        foreach (VictoryReward wReward in rewards)
        {
            if (wReward.rewardPref == rewardPref)
            {
                if(wReward.isUnlocked)
                {
                    unlocked = true;
                    break;
                }
            }
        }

        return unlocked;
    }

    public void QuitClient()
    {
        WM.localPlayer.SavePlayer(false);

        WM.localPlayer.QuitGame();

        PlayClick();
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Zeroes gainedWorldXP so the next run's gain starts from nothing, resets players over RPC
    /// with the victory flag, then loads the PlayerHideout scene.
    /// </summary>
    public void Continue()
    {
        PlayClick();
        canvasObject.SetActive(false);

        WM.gainedWorldXP = 0;

        WM.RPC_ResetPlayer(isVictory);

        WM.RPC_TriggerLoad("PlayerHideout", false);
    }

    /// <summary>
    /// Fusion RPC entry for a victory: disables the local player and other canvases, shows the
    /// lobby camera, then opens this screen and frees the cursor.
    /// </summary>
    [Fusion.Rpc]
    public void RPC_ActivateVictory()
    {
        WM.localPlayer.DeactivateComputerAndPinboard();
        WM.localPlayer.DisablePlayer();
        WM.DisableCanvases();
        WM.lobbyCamera.SetActive(true);

        WM.localPlayer.ShowOrHideCharacter(true);

        Activate(true);

        CursorLockManager.Instance.LockCursor(false);
    }

    /// <summary>
    /// The default of false means a game over.
    /// </summary>
    public void Activate(bool victory = false)
    {
        isActive = true;

        // -80 dB on the SFX group effectively silences game sounds behind the screen.
        mainSoundMixer.SetFloat("SFXVol", -80);

        canvasObject.SetActive(true);

        timeSinceActivated = 0f;

        CheckRewardsUnlocked();

        UICursorManager.Instance.ActivateUICursor();

        // On a game over the current music fades out instead of switching tracks.
        fadeOutMusic = !victory;
        if(victory)
            PlayVictoryMusic();

        deadPP.SetActive(!victory);
        victoryPP.SetActive(victory);

        victoryBG.SetActive(victory);
        deadBG.SetActive(!victory);

        isVictory = victory;

        if(isVictory)
        {
            // Per-mode counter stored under "Victories " plus the mode name, read with 0 as
            // default, so the first win saves 1.
            int timesVictorious = ES3.Load<int>("Victories " + WM.gameModes.GetGameMode().modeName, BackupManager.WORLD_REWARDS_FILE_NAME, 0);
            ES3.Save<int>("Victories " + WM.gameModes.GetGameMode().modeName, timesVictorious + 1, BackupManager.WORLD_REWARDS_FILE_NAME);

            SteamAchievementManager.UnlockAchievement(WM.gameModes.GetGameMode().achievementOnVictory);
        }

        continueTxt.text = LocalizationManager.GetTranslation("play again");

        foreach (Image img in headerBGs)
        {
            Color32 col = headerLoseCol;
            if (victory)
            {
                col = headerWinCol;
            }

            img.color = col;
        }

        foreach (TextMeshProUGUI rtxt in titleTxts)
        {
            if (victory)
            {
                rtxt.text = LocalizationManager.GetTranslation("victory");
                rtxt.color = winCol;
            } else
            {
                rtxt.text = LocalizationManager.GetTranslation("game over");
                rtxt.color = loseCol;
            }
        }



        // Only the state-authority peer drives the world XP. A positive gain is doubled on
        // victory, e.g. 40 becomes 80, and NaN or negative gains become 0 before they form the
        // target.
        if (Object.HasStateAuthority)
        {
            if(isVictory)
            {
                if(WM.gainedWorldXP > 0)
                {
                    WM.gainedWorldXP *= 2f;
                }

                // Achievement for winning with the police called three times or fewer.
                if(WM.policeCalledTimes <= 3)
                {
                    WM.RPC_UnlockAchievement("MAX_3_POLICE");
                }
            }

            if(float.IsNaN(WM.gainedWorldXP) || WM.gainedWorldXP < 0)
            {
                WM.gainedWorldXP = 0f;
            }

            hostObj.SetActive(true);
            clientObj.SetActive(false);

            startXP = WM.currentWorldXP;

            calculateWorldXPGain = true;
        } else
        {
            // Non-authority peers show stats after the default one-second wait.
            StartCoroutine(GlobalRankText());

            clientObj.SetActive(true);
            hostObj.SetActive(false);
        }

        WM.CheckAudioListener();
    }

    /// <summary>
    /// Sets allRewardsUnlocked when the unlocked count reaches the list size, which also holds for
    /// an empty list (0 &gt;= 0). Achievements are granted only by the shared-mode master client or
    /// in single player.
    /// </summary>
    public void CheckRewardsUnlocked()
    {
        int unlocks = 0;
        foreach(VictoryReward reward in rewards)
        {
            if(reward.isUnlocked)
            {
                unlocks++;
            }
        }

        if(unlocks >= rewards.Count)
        {
            allRewardsUnlocked = true;
        } else
        {
            allRewardsUnlocked = false;
        }

        if(Runner.IsSharedModeMasterClient || Runner.IsSinglePlayer)
        {
            if(unlocks >= 10)
            {
                SteamAchievementManager.UnlockAchievement("UNLOCK_10_REWARDS");
            }

            if (unlocks >= 20)
            {
                SteamAchievementManager.UnlockAchievement("UNLOCK_20_REWARDS");
            }
        }
    }

    /// <summary>
    /// Candidates are locked rewards whose minWorldLevel is at most the current level and whose
    /// prerequisite key is empty or already unlocked.
    /// </summary>
    public void SpawnRewards()
    {
        List<VictoryReward> viableRewards = new List<VictoryReward>();

        foreach(VictoryReward reward in rewards)
        {
            if(!reward.isUnlocked && reward.minWorldLevel <= WM.worldLevel)
            {
                if(reward.requiredRewardToUnlock == "" || CheckIfRewardUnlocked(reward.requiredRewardToUnlock))
                {
                    viableRewards.Add(reward);
                }
            }
        }

        // Shuffles by sorting on fresh Guids, so the first three taken are a random pick; five
        // candidates yield three cards.
        viableRewards = viableRewards.OrderBy(i => Guid.NewGuid()).ToList();

        int rewardsToGive = viableRewards.Count;

        if (rewardsToGive > 3)
        {
            rewardsToGive = 3;
        }

        // With no candidate, the XP animation is resumed at once so levelling does not stall on an
        // empty offer.
        if (rewardsToGive == 0)
        {
            calculateWorldXPGain = true;
            return;
        }

        for (int i = 0; i < rewardsToGive; i++)
        {
            // Each card is a clone of the template, placed under the template's own parent.
            VictoryRewardUI ui = Instantiate(victoryRewardUI, victoryRewardUI.transform.parent);
            ui.AssignReward(viableRewards[i]);
            ui.gameObject.SetActive(true);
            spawnedUIs.Add(ui);
        }

        activateRewardsOneByOne = true;
        currentActivatedReward = 0;
        // Starting above the 0.35 s threshold lets the first card play on the next authority
        // frame.
        activateRewardsTimer = 0.5f;

        worldLevelObj.SetActive(false);
        selectRewardObj.SetActive(true);
        rewardsObj.SetActive(true);

        refreshLayout.Refresh();
    }

    /// <summary>
    /// A game mode with allWorldRewardsUnlocked marks everything unlocked; otherwise each flag is
    /// the saved bool under its pref key, false if absent.
    /// </summary>
    public void LoadRewards()
    {
        ES3Settings _settings = new ES3Settings(BackupManager.WORLD_REWARDS_FILE_NAME);

        foreach (VictoryReward reward in rewards)
        {
            if(WM.gameModes.GetGameMode().allWorldRewardsUnlocked || ES3.Load<bool>(reward.rewardPref, false, _settings))
            {
                reward.isUnlocked = true;
            } else
            {
                reward.isUnlocked = false;
            }
        }
    }

    /// <summary>
    /// True shows the score texts and continue button and hides the world-level view; false does
    /// the reverse.
    /// </summary>
    public void SetContinueButton(bool tru)
    {
        foreach(TextMeshProUGUI globalScore in globalScoreTexts)
        {
            globalScore.gameObject.SetActive(tru);
        }

        worldLevelObj.SetActive(!tru);

        continueButton.SetActive(tru);
    }

    public void PlayGameOverMusic()
    {
        musicSource.Stop();
        musicSource.clip = gameOverMusic;
        musicSource.Play();
    }

    public void PlayVictoryMusic()
    {
        musicSource.Stop();
        musicSource.clip = victoryMusic;
        musicSource.Play();
    }

    /// <summary>
    /// Score = (max(0, maxTimeScore - gameTime * multiplyScoredGameTimeBy) + credits) *
    /// scoreMultiplier, rounded. E.g. maxTimeScore 10000, factor 2, 1800 s, 500 credits, multiplier
    /// 1.5: (10000 - 3600 + 500) * 1.5 = 10350.
    /// </summary>
    public IEnumerator GlobalRankText(float startWait = 1f)
    {
        yield return new WaitForSeconds(startWait);

        SecureFloat rawScore = 0;
        float gameTime = WM.totalPlaytime; //Host is the only one running totalPlaytime script
        int totalCredits = WM.totalCreditsMade;

        float gameTimeScore = WM.gameModes.GetGameMode().maxTimeScore - (gameTime * WM.gameModes.GetGameMode().multiplyScoredGameTimeBy);

        if(gameTimeScore < 0)
        {
            gameTimeScore = 0;
        }

        rawScore = (gameTimeScore + totalCredits) * WM.gameModes.GetGameMode().scoreMultiplier;

        SecureInt totalScore = Mathf.RoundToInt(rawScore);


        int rewardsUnlocked = 0;
        foreach (VictoryReward reward in rewards)
        {
            if (reward.isUnlocked)
                rewardsUnlocked++;
        }

        string statsText = "";

        if(isVictory)
        {
            foreach (TextMeshProUGUI txt in globalScoreTexts)
            {
                txt.text = LocalizationManager.GetTranslation("checking global score...");
                txt.GetComponent<FadeCanvasGroup>().SetAlpha();
            }

            refreshLayout.RefreshImmediately();

            // Only victories upload the score and wait for the leaderboard's reply.
            SteamLeaderboard leaderboardManager = SteamManager.Instance.GetComponent<SteamLeaderboard>();

            statsText += LocalizationManager.GetTranslation("total score") + ": " + totalScore + "\n";

            leaderboardManager.UploadScore((int)totalScore, WM.gameModes.GetGameMode().leaderboard);

            // Polls once per second, giving up after seven checks if no rank and score arrive.
            float maxWaitForLeaderboard = 7f; //Max 7 secs

            // Wait until leaderboard request has been done
            while (leaderboardManager.receivedRankAndScore == false && maxWaitForLeaderboard > 0)
            {
                maxWaitForLeaderboard -= 1f;
                yield return new WaitForSeconds(1f);
            }

            if (leaderboardManager.receivedRankAndScore)
            {
                string extraTxt = LocalizationManager.GetTranslation("best score") + ": " + leaderboardManager.receivedScore;
                // A score equal to the received best also gets the new-record tag.
                if ((int)(totalScore) >= leaderboardManager.receivedScore)
                {
                    extraTxt += "<color=#24d140><size=80%> [" + LocalizationManager.GetTranslation("new record") + "] </size></color>";
                }

                extraTxt += "\n" + LocalizationManager.GetTranslation("global rank") + ": #" + leaderboardManager.globalRank;

                statsText += extraTxt + "\n";
            }
        }

        

        statsText += LocalizationManager.GetTranslation("game time") + ": " + FloatToTime(gameTime) + "\n";
        statsText += LocalizationManager.GetTranslation("total credits aquired") + ": ₡" + totalCredits + "\n";

        // The host lists reward progress; clients show the waiting text instead.
        if (Object.HasStateAuthority)
        {
            statsText += LocalizationManager.GetTranslation("rewards unlocked") + ": " + rewardsUnlocked + "/" + rewards.Count;
        } else
        {
            statsText += LocalizationManager.GetTranslation("waiting for host"); 
        }
        

        foreach (TextMeshProUGUI txt in globalScoreTexts)
        {
            txt.text = statsText;
            txt.GetComponent<FadeCanvasGroup>().SetAlpha();
        }

        refreshLayout.RefreshImmediately();
    }

    /// <summary>
    /// Formats as hours:minutes, dropping seconds; e.g. 3725 s gives 62 minutes, mod 60 = 2, and 1
    /// hour, so "1:02".
    /// </summary>
    public static string FloatToTime(float seconds)
    {
        int minutes = (int)(seconds / 60) % 60;
        int hours = (int)(seconds / 3600);

        return string.Format("{0}:{1:00}", hours, minutes);
    }

    /// <summary>
    /// The first block runs on every peer: fading music and hiding the screen when a scene load
    /// starts. The rest runs only on the state-authority peer with the canvas active.
    /// </summary>
    private void Update()
    {
        if (canvasObject.activeInHierarchy)
        {
            if (fadeOutMusic)
            {
                musicSource.volume = Mathf.Lerp(musicSource.volume, 0f, Time.deltaTime / 3f);
            }

            if(WM.loadingScene)
            {
                canvasObject.SetActive(false);
            }
        }

        if (!canvasObject.activeInHierarchy || !Object.HasStateAuthority)
            return;

        worldXPTxt.text = LocalizationManager.GetTranslation("points") + ": " + Mathf.RoundToInt(WM.currentWorldXP) + "/" + Mathf.RoundToInt(WM.nextWorldLevelXP);
        // Fill is progress within the current level, e.g. prev 100, next 250, current 175 gives
        // 0.5.
        worldXPBar.fillAmount = (WM.currentWorldXP - WM.prevWorldXP) / (WM.nextWorldLevelXP - WM.prevWorldXP);

        worldLevelTxt.text = "Lvl " + WM.worldLevel;

        timeSinceActivated += Time.deltaTime;

        if (activateRewardsOneByOne)
        {
            activateRewardsTimer += Time.deltaTime;

            if(activateRewardsTimer > 0.35f)
            {
                spawnedUIs[currentActivatedReward].GetComponent<Animation>().Play();

                activateRewardsTimer = 0f;
                currentActivatedReward++;

                if (currentActivatedReward >= spawnedUIs.Count)
                {
                    activateRewardsOneByOne = false;
                }
            }
        }

        // Speed scales with the level size: nextWorldLevelXP 500 gives a multiplier of 5, so 150
        // XP per second, never below 30. Movement waits 1.5 s after activation.
        if(calculateWorldXPGain)
        {
            //Calulcate to reach exact worldlevelxp count instead of going over the amount

            float multiplier = WM.nextWorldLevelXP / 100f;
            if(multiplier < 1f)
            {
                multiplier = 1f;
            }

            if(timeSinceActivated > 1.5f)
            {
                WM.currentWorldXP = Mathf.MoveTowards(WM.currentWorldXP, startXP + WM.gainedWorldXP, Time.deltaTime * 30f * multiplier);
            }

            // Rounded values are compared so float drift still triggers the level-up. The next
            // threshold grows by 50 times the new level, e.g. level 4 with next 300 gives 500.
            if(Mathf.RoundToInt(WM.currentWorldXP) >= Mathf.RoundToInt(WM.nextWorldLevelXP))
            {
                WM.worldLevel++;

                WM.prevWorldXP = WM.nextWorldLevelXP;

                WM.nextWorldLevelXP += 50 * WM.worldLevel;

                WM.nextWorldLevelXP = Mathf.RoundToInt(WM.nextWorldLevelXP);

                //Probability check

                bool probabilitCheck = false;
                int rewardsWithHigherLvls = 0;
                int rewardsLocked = 0;

                // The check is true when every locked reward needs a higher level than the new
                // one, including when none are locked; then no offer is made and the animation
                // continues.
                foreach (VictoryReward reward in rewards)
                {
                    if (!reward.isUnlocked)
                        rewardsLocked++;

                    if (!reward.isUnlocked && reward.minWorldLevel > WM.worldLevel)
                    {
                        rewardsWithHigherLvls++;
                    }
                }

                //Check for max lvl unlocks
                if (rewardsWithHigherLvls >= rewardsLocked)
                    probabilitCheck = true;

                // Pauses the animation and shows the offer; SelectReward, or an empty
                // SpawnRewards, resumes it.
                if(!allRewardsUnlocked && !probabilitCheck)
                {
                    calculateWorldXPGain = false;
                    SpawnRewards();
                    return;
                }
            } else
            {
                // Once XP reaches its rounded target, more than one second of accumulated time
                // must pass before the stats appear.
                if(Mathf.RoundToInt(WM.currentWorldXP) == Mathf.RoundToInt(startXP + WM.gainedWorldXP))
                {
                    delayShowStats += Time.deltaTime;

                    if(delayShowStats > 1f)
                    {
                        delayShowStats = 0f;

                        calculateWorldXPGain = false;

                        SetContinueButton(true);

                        // No initial wait here because the one-second delay has already elapsed.
                        StartCoroutine(GlobalRankText(0f));
                    }
                }
            }
        }
    }
}

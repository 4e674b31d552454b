/*
 * Runs a networked competition scoreboard. The state authority starts a competition through
 * RPC_ActivateCompetition: it binds each player to a score slot by index, shows the competition
 * page on every client, tags loot in local inventories and announces the goal. Score changes reach
 * the state authority as RPC_AddScore, which clamps totals at zero and calls CheckVictory; that
 * broadcasts RPC_CompetitionVictory for the first slot at or above the goal. Each client then
 * rewards or notifies its local player and shows the end UI. Update polls once a second until the
 * world is ready, then redraws scores once a second while a competition runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using I2.Loc;
using UnityEngine;
using TMPro;

/// <summary>
/// Serializable message record: the text, how many seconds to show it (4 by default) and a type
/// string such as "normal".
/// </summary>
[System.Serializable]
public class QueuedMessage
{
    public string message;

	public float showTime = 4f;

	public string type = "normal";
}

public class PVP_Scoreboard : NetworkBehaviour
{
    /// <summary>
    /// Pages that RPC_ActivatePage toggles by matching each GameObject's name against the requested
    /// page name.
    /// </summary>
    public List<GameObject> pagesUI;

    [Header("COMPETITION MODE")]
    public TextMeshProUGUI competitionScoreTxt;
    public TextMeshProUGUI competitionRewardTxt;
    public GameObject competitionInfoUI;
    public GameObject competitionEndUI;

    public AudioClip competitionStartClip;
	public AudioClip competitionWinClip;
	public AudioClip competitionEndClip;

    /// <summary>
    /// Button supplying the score goal and reward settings; it is set on activation and read by
    /// victory handling and score refresh.
    /// </summary>
    [Networked]
    public PVP_ModeButton competitionModeButton { get; set; }

    /// <summary>
    /// Slots are indexed by position in WorldManager.allPlayers, so this list needs at least as
    /// many entries as there are players.
    /// </summary>
    public List<PVP_PlayerScore> competitionPlayerScores;

    [Networked]
    public bool competitionActive { get; set; }

    /// <summary>
    /// Seconds since the last score redraw; RPC_ActivatePage sets it to 1 so the next Update
    /// redraws at once.
    /// </summary>
    float refreshScoresTimer;

    [Header("OTHERS")]
    public Color32 scoreCol;
    public Color32 scoreReductionCol;
    public Color32 xpRewardCol;
    public Color32 itemRewardCol;
    public Color32 votedOutlineCol;
    public AudioSource sfx;
    public AudioClip click;

    /// <summary>
    /// tryLoad drives the once-a-second readiness poll in Update; ready stays true after it
    /// succeeds and enables score refreshing.
    /// </summary>
    bool tryLoad;
    float loadTimer;
    bool ready;

    private static PVP_Scoreboard _instance;
    void Awake()
    {
        // Singleton reference; if several instances awake, the last one wins.
        _instance = this;
    }

    public static PVP_Scoreboard Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        tryLoad = true;
    }

    /// <summary>
    /// Returns -1 when the player holds no slot, so callers can tell "not competing" apart from a
    /// score of zero.
    /// </summary>
    public int GetMyScore(FPP_Player _player)
    {
        foreach (PVP_PlayerScore score in competitionPlayerScores)
        {
            if (score.assignedPlayer && score.assignedPlayer == _player)
                return score.playerScore;
        }

        return -1;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_AddScore(NetworkId playerId, int score)
    {
        // Score reports that arrive outside a competition are dropped.
        if (competitionActive)
        {
            NetworkObject _obj = Runner.FindObject(playerId);

            if (_obj != null)
            {
                foreach (PVP_PlayerScore scoreData in competitionPlayerScores)
                {
                    // Every slot bound to this player is updated. For example, a score of 3 with
                    // an addition of -5 gives -2, which is clamped to 0.
                    if (scoreData.assignedPlayer == _obj.GetComponent<FPP_Player>())
                    {
                        scoreData.playerScore += score;

                        if (scoreData.playerScore < 0)
                            scoreData.playerScore = 0;
                    }
                }

                // Runs whenever the player object is found, even if no slot matched.
                CheckVictory();
            }
        }
    }

    /// <summary>
    /// Returns false within 15 units of the computer or of any drop-off box, otherwise true. The
    /// test is strict, so 14.9 units gives false and 15 gives true.
    /// </summary>
    public bool checkIfLootDroppedFar(Vector3 pos)
    {
        GameObject computer = GameObject.FindGameObjectWithTag("Computer");

        if(computer != null && Vector3.Distance(computer.transform.position, pos) < 15)
        {
            return false;
        }

        GameObject[] dropOffBoxes = GameObject.FindGameObjectsWithTag("DropOffBox");

        if(dropOffBoxes != null && dropOffBoxes.Length > 0)
        {
            foreach(GameObject box in dropOffBoxes)
            {
                if(Vector3.Distance(box.transform.position, pos) < 15)
                {
                    return false;
                }
            }
        }

        return true;
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_ActivateCompetition(PVP_ModeButton button)
    {
        if (competitionActive)
            return;

        // Hours 0 through 6 inclusive are rejected, so 6:59 is blocked and 7:00 is allowed. The
        // message goes to the local player on the state authority, where this RPC runs.
        if (WorldManager.Instance.enviro.Time.hours >= 0 && WorldManager.Instance.enviro.Time.hours <= 6)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("competitions before midnight"), 4.5f, "bad");
            return;
        }

        if (WorldManager.Instance.allPlayers.Count < 2)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("at least 2 players required"), 4.5f, "bad");
            return;
        }

        // Both networked values are set before the follow-up RPCs so remote handlers see the
        // button and active flag.
        competitionModeButton = button;
        competitionActive = true;

        if (HasStateAuthority)
        {
            for (int i = 0; i < WorldManager.Instance.allPlayers.Count; i++)
            {
                // Slot i gets player i and a score reset to 0; slots beyond the player count keep
                // their previous binding.
                AssignPlayerToCompetition(i, WorldManager.Instance.allPlayers[i].GetComponent<FPP_Player>());
            }
        }

        RPC_ActivatePage("CompetitionPage");
        RPC_AddFlagsToInventoryItems();
        RPC_CompetitionStartMessage(competitionModeButton.scoreGoal);
    }

    /// <summary>
    /// Appends " blockScore" to each custom property of loot items in the local inventory, turning
    /// "abc" into "abc blockScore". The Contains check keeps repeat calls from adding it twice.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_AddFlagsToInventoryItems()
    {
        if (WorldManager.Instance.localPlayer != null)
        {
            foreach (ItemSlot slot in WorldManager.Instance.localPlayer.inventory.itemSlots)
            {
                if (slot.assignedItem != null && slot.assignedItem.isLoot)
                {
                    List<string> newProperties = new List<string>();

                    for (int i = 0; i < slot.customPropertyPerItem.Count; i++)
                    {
                        string flag = slot.customPropertyPerItem[i];

                        if (!flag.Contains("blockScore"))
                        {
                            flag = flag + " blockScore";
                        }

                        newProperties.Add(flag);
                    }

                    slot.customPropertyPerItem = newProperties;
                }

            }
        }
    }

    /// <summary>
    /// Breaks after the first qualifying slot in list order, so one check broadcasts at most one
    /// victory.
    /// </summary>
    public void CheckVictory()
    {
        foreach (PVP_PlayerScore scoreData in competitionPlayerScores)
        {
            if(scoreData.assignedPlayer != null && scoreData.playerScore >= competitionModeButton.scoreGoal)
            {
                RPC_CompetitionVictory(scoreData.assignedPlayer.GetComponent<NetworkObject>().Id);
                break;
            }
        }
    }

    [Rpc]
    public void RPC_CompetitionVictory(NetworkId playerId)
    {
        NetworkObject _obj = Runner.FindObject(playerId);
        FPP_Player winnerPlayer = null;

        if (_obj != null)
        {
            winnerPlayer = _obj.GetComponent<FPP_Player>();
        }

        if (WorldManager.Instance.localPlayer && winnerPlayer != null)
        {
            string msgType = "normal";

            // The winner is matched by nickname, so any client whose player shares the winner's
            // nickname takes the winner branch.
            if (WorldManager.Instance.localPlayer.nickname == winnerPlayer.nickname)
            {
                msgType = "good";
                WorldManager.Instance.localPlayer.sfxSource.PlayOneShot(competitionWinClip, 0.5f);
                WorldManager.Instance.competitionVictories += 1;

                if (competitionModeButton.rewardIsXP)
                    WorldManager.Instance.localPlayer.skillManager.ReceiveXP(competitionModeButton.xpReward);
                else if (competitionModeButton.rewardIsItem)
                {
                    Transform dropPos = WorldManager.Instance.localPlayer.inventory.dropPosition;
                    // Integer Random.Range excludes its upper bound, so any index from 0 to
                    // Count-1 can be picked.
                    Pickupable dropItem = competitionModeButton.itemRewards[UnityEngine.Random.Range(0, competitionModeButton.itemRewards.Count)];
                    Runner.Spawn(dropItem, dropPos.position + dropPos.forward * 0.5f, dropPos.rotation);
                }
            }
            else
            {
                WorldManager.Instance.localPlayer.sfxSource.PlayOneShot(competitionEndClip, 0.5f);
            }

            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("competition ended") + " " + winnerPlayer.nickname, 5.0f, msgType);
        }

        // These steps run on every receiving client, even one without a local player or when the
        // winner object was not found.
        competitionActive = false;
        competitionInfoUI.SetActive(false);
        competitionEndUI.SetActive(true);
        RefreshCompetitionScores();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_CompetitionStartMessage(int scoreGoal)
    {
        if (WorldManager.Instance.localPlayer)
        {
            WorldManager.Instance.localPlayer.ShowMessage(LocalizationManager.GetTranslation("competition started") + " " + scoreGoal.ToString(), 5f, "normal");
            WorldManager.Instance.localPlayer.sfxSource.PlayOneShot(competitionStartClip, 0.5f);
        }
    }

    [Rpc]
    public void RPC_ActivatePage(string pageName)
	{
        // Exactly one page stays visible when the name matches; if none matches, all pages are
        // hidden.
        foreach (GameObject g in pagesUI)
        {

            if (g.name == pageName)
                g.SetActive(true);
            else
                g.SetActive(false);
        }

        PlayClick();
        refreshScoresTimer = 1f;
    }

    public void AssignPlayerToCompetition(int index, FPP_Player _player)
    {
        competitionPlayerScores[index].assignedPlayer = _player;
        competitionPlayerScores[index].playerScore = 0;
    }

    public void PlayClick()
    {
        sfx.PlayOneShot(click, 0.5f);
    }

    public void RefreshCompetitionScores()
    {
        // ToHtmlStringRGBA yields eight hex digits, forming a TextMeshPro rich-text color tag
        // around the goal.
        competitionScoreTxt.text = LocalizationManager.GetTranslation("score") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(scoreCol) + ">" + competitionModeButton.scoreGoal.ToString() + "</color>"; // SCORE
        
        if(competitionModeButton.rewardIsXP)
            competitionRewardTxt.text = LocalizationManager.GetTranslation("reward:") + " <color=#"+ ColorUtility.ToHtmlStringRGBA(xpRewardCol) + ">" + competitionModeButton.xpReward.ToString() + "XP</color>"; // reward:
        else if (competitionModeButton.rewardIsItem)
            competitionRewardTxt.text = LocalizationManager.GetTranslation("reward:") + " <color=#" + ColorUtility.ToHtmlStringRGBA(itemRewardCol) + ">" + LocalizationManager.GetTranslation(competitionModeButton.itemDesc) + "</color>"; // reward:

        // OrderByDescending is stable, so tied scores keep their list order. Places are 1-based,
        // and sibling order puts the UI rows in rank order.
        var list = competitionPlayerScores.OrderByDescending(s => s.playerScore).ToList();

        for (int i = 0; i < list.Count; i++)
        {
            var gameObj = list[i].gameObject;

            list[i].placeInScoreboard = i + 1;
            gameObj.transform.SetSiblingIndex(i);
        }

        // Rows refresh only after every place is assigned, so each row reads its final rank.
        foreach (PVP_PlayerScore score in competitionPlayerScores)
        {
            score.Refresh();
        }
    }

    private void Update()
    {
        if (tryLoad)
        {
            loadTimer += Time.deltaTime;
            // Readiness is checked once per second rather than every frame.
            if (loadTimer >= 1)
            {
                loadTimer = 0;

                if (WorldManager.Instance.isReadyToPlay() && WorldManager.Instance.allPlayersSpawned())
                {
                    tryLoad = false;
                    ready = true;

                    if (HasStateAuthority)
                    {
                        // Reads a cached ES3 flag; when the tutorial is active the scoreboard
                        // object is deactivated, which also stops this Update.
                        ES3Settings settings = new ES3Settings(ES3.Location.Cache);

                        if (ES3.Load<bool>("TutorialActive", false, settings))
                            this.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (ready)
            {
                refreshScoresTimer += Time.deltaTime;

                // Redraws happen at most once a second and only during an active competition,
                // though the timer keeps running.
                if (refreshScoresTimer >= 1)
                {
                    refreshScoresTimer = 0;

                    if (competitionActive)
                        RefreshCompetitionScores();
                }
            }
        }
    }
}

/*
 * Describes one selectable PvP competition mode. At Start it writes a localized summary of the
 * score goal, the optional time limit and the reward into its text, coloured with the scoreboard's
 * colours. A click passes this button to the scoreboard's RPC, which starts the competition with
 * these settings.
 */
using Fusion;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PVP_ModeButton : NetworkBehaviour
{
    public PVP_Scoreboard scoreboard;
    public int scoreGoal;
    public int timeLimit;
    public bool rewardIsXP;
    public int xpReward;
    public bool rewardIsItem;
    public string itemDesc;
    public List<Pickupable> itemRewards;
    public TextMeshProUGUI infoTxt;

    void Start()
    {
        // ToHtmlStringRGBA returns eight hex digits without a leading '#', so the tag adds it.
        infoTxt.text = LocalizationManager.GetTranslation("score") + ": <color=#" + ColorUtility.ToHtmlStringRGBA(scoreboard.scoreCol) + ">" + scoreGoal.ToString() + "</color>";
        if (timeLimit > 0)
        {
            // The limit is shown as whole minutes, e.g. 5 becomes "5:00", and values of 0 or less
            // add no line.
            infoTxt.text += "\n" + LocalizationManager.GetTranslation("time limit") + ": " + timeLimit.ToString() + ":00";
        }
        // When both flags are set, the XP reward is shown, and when neither is set, there is no
        // reward line.
        if (rewardIsXP)
        {
            infoTxt.text += "\n" + LocalizationManager.GetTranslation("reward:") + " <color=#" + ColorUtility.ToHtmlStringRGBA(scoreboard.xpRewardCol) + ">" + xpReward.ToString() + "XP</color>";
        }
        else if (rewardIsItem)
        {
            infoTxt.text += "\n" + LocalizationManager.GetTranslation("reward:") + " <color=#" + ColorUtility.ToHtmlStringRGBA(scoreboard.itemRewardCol) + ">" + LocalizationManager.GetTranslation(itemDesc) + "</color>";
        }
    }

    public void Click()
    {
        scoreboard.RPC_ActivateCompetition(this);
    }
}

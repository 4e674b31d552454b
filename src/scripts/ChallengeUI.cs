/*
 * Shows one Challenge as a row. AssignChallenge stores it, builds the coloured reward text and
 * calls RefreshCompletion, which writes the description, the progress and the status icon. Update
 * fades the row in once the world is ready and, every 0.25 seconds, redraws it when progress has
 * changed or once after the challenge fails. The claim object appears only on the board's state
 * authority. ClaimReward updates the challenge, grants its rewards through the world manager and
 * rebuilds the board, which replaces this row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class ChallengeUI : MonoBehaviour
{
    public ChallengeBoard mainScript;
    public Challenge assignedChallenge;
    public TextMeshProUGUI challengeTxt;
    public CanvasGroup myGroup;
    /// <summary>
    /// Progress value from the last redraw, compared in Update to detect changes.
    /// </summary>
    int currentCompletion;
    /// <summary>
    /// Credits reward stored as a float and rounded both when displayed and when paid.
    /// </summary>
    float prize;
    /// <summary>
    /// Ensures a failed challenge triggers only one extra redraw.
    /// </summary>
    bool refreshedFail = false;
    public GameObject claimRewardObj;
    public TextMeshProUGUI rewardTxt;
    public Color32 moneyRewardColor;
    public Color32 xpRewardColor;
    public Color32 itemRewardColor;
    // Start is called before the first frame update
    void Start()
    {
        myGroup.alpha = 0;
    }
    public void ClaimReward()
    {
        // One-shot challenges are marked claimed, so the board's filter drops them on rebuild.
        // Always-active ones are set back to not completed and not failed.
        if (!assignedChallenge.alwaysActive)
        {
            assignedChallenge.rewardClaimed = true;
        }
        else
        {
            assignedChallenge.rewardClaimed = false;
            assignedChallenge.isFailed = false;
            assignedChallenge.isCompleted = false;
        }
        if(assignedChallenge.xpReward > 0)
        {
            mainScript.WM.RPC_AddXP(assignedChallenge.xpReward);
        }
        if (assignedChallenge.creditsReward > 0)
        {
            mainScript.WM.RPC_AddMoney(Mathf.RoundToInt(prize));
        }
        if (assignedChallenge.itemReward != null)
        {
            // The item goes straight into the local player's inventory rather than through an RPC.
            mainScript.WM.localPlayer.inventory.AddItem(assignedChallenge.itemReward, 0f, "");
        }
        mainScript.sfx.PlayOneShot(mainScript.claimRewardClip, 0.75f);
        // The rebuild destroys this row, but Unity defers Destroy until the end of the frame, so
        // the stat call below still runs.
        mainScript.SpawnChallenges();
        mainScript.WM.RPC_AdvanceStat("challenge");
    }
    public void AssignChallenge(Challenge challenge)
    {
        assignedChallenge = challenge;
        List<string> rewardsList = new List<string>();
        rewardTxt.text = "";
        prize = assignedChallenge.creditsReward;
        if (assignedChallenge.creditsReward > 0)
        {
            // Example: a credits reward of 50 becomes the currency symbol followed by 50, wrapped
            // in a colour tag built from the RGBA hex of moneyRewardColor.
            rewardsList.Add("<color=#" + ColorUtility.ToHtmlStringRGBA(moneyRewardColor) + ">" + "\u20A1" + Mathf.RoundToInt(prize) + "</color>");
        }
        if (assignedChallenge.xpReward > 0)
        {
            rewardsList.Add("<color=#" + ColorUtility.ToHtmlStringRGBA(xpRewardColor) + ">" + assignedChallenge.xpReward + "XP</color>");
        }
        if (assignedChallenge.itemReward != null)
        {
            rewardsList.Add("<color=#" + ColorUtility.ToHtmlStringRGBA(itemRewardColor) + ">" + I2.Loc.LocalizationManager.GetTranslation(assignedChallenge.itemReward.itemName) + "</color>");
        }
        // Joins the parts with "; ", so two rewards read "A; B" and a single reward has no
        // separator.
        for (int i = 0; i < rewardsList.Count; i++)
        {
            rewardTxt.text += rewardsList[i];
            if (i + 1 < rewardsList.Count)
            {
                rewardTxt.text += "; ";
            }
        }
        RefreshCompletion();
    }
    public void RefreshCompletion()
    {
        currentCompletion = assignedChallenge.currentComplete;
        challengeTxt.text = I2.Loc.LocalizationManager.GetTranslation(assignedChallenge.challengeDesc);
        if (!assignedChallenge.isCompleted && !assignedChallenge.isFailed)
        {
            // Progress such as " (3/5)" appears only while the challenge is neither completed nor
            // failed.
            challengeTxt.text += " (" + assignedChallenge.currentComplete + "/" + assignedChallenge.requiredComplete + ")";
        }
        // Completed rows get sprite 0 from the text's sprite asset, and failed rows get sprite 1.
        if (assignedChallenge.isCompleted)
        {
            challengeTxt.text += " <sprite=0>";
        }
        else if (assignedChallenge.isFailed)
        {
            challengeTxt.text += " <sprite=1>";
        }
        // A failed challenge hides its reward text.
        rewardTxt.gameObject.SetActive(!assignedChallenge.isFailed);
        if (assignedChallenge.isCompleted && !assignedChallenge.rewardClaimed && mainScript.HasStateAuthority)
        {
            claimRewardObj.SetActive(true);
        }
        else
        {
            claimRewardObj.SetActive(false);
        }
    }
    float refreshTimer = 0;
    // Update is called once per frame
    void Update()
    {
        if (!mainScript.WM.isReadyToPlay())
        {
            return;
        }
        // Lerping by deltaTime * 10 each frame moves alpha toward 1 without ever quite reaching
        // it.
        myGroup.alpha = Mathf.Lerp(myGroup.alpha, 1, Time.deltaTime * 10f);
        if (assignedChallenge != null)
        {
            refreshTimer += Time.deltaTime;
            if (refreshTimer > 0.25f)
            {
                refreshTimer = 0;
                // Only a change in progress causes a redraw here; of the status changes, only
                // failure is caught, by the check below.
                if(currentCompletion != assignedChallenge.currentComplete)
                {
                    RefreshCompletion();
                }
                if (assignedChallenge.isFailed)
                {
                    if (!refreshedFail)
                    {
                        refreshedFail = true;
                        RefreshCompletion();
                    }
                }
            }
        }
       
    }

}

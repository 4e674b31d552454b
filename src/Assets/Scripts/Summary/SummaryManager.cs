/*
 * Scores a heist run and shows the end-of-run summary on every client. Once all players have
 * spawned, the state authority sorts every pickupable item outside the truck sensor into three
 * lists. When the run ends, ActivateSummary counts the list entries that have since gone null as
 * stolen and derives a rating, bonus cash and bonus XP from those counts. It then broadcasts the
 * numbers through RPC_Summary, which builds the UI on each peer; on the authority it also starts a
 * countdown that loads the hideout. AllDead is a separate local screen for a failed run.
 */
using Fusion;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SummaryManager : NetworkBehaviour
{
    WorldManager WM;
    public GameObject canvasObj;
    public Animation summaryAnim;
    public Animation allDeadAnim;
    public GameObject summaryPostProcess;
    public GameObject deathPostProcess;
    public SaveTruckItems truckItems;

    public List<Pickupable> loot;
    public List<Pickupable> vipLoot;
    public List<Pickupable> goldenCards;

    public TextMeshProUGUI lootTxt;
    public TextMeshProUGUI vipLootTxt;
    public TextMeshProUGUI goldenCardsTxt;
    public TextMeshProUGUI bonusCashTxt;
    public TextMeshProUGUI bonusXPTxt;
    public TextMeshProUGUI someoneAlertedTxt;
    public TextMeshProUGUI policeAlertedTxt;
    public TextMeshProUGUI hospitalBillTxt;
    public Color32 goodCol;
    public Color32 badCol;

    public GameObject levelUpImg;
    public List<Image> stars;

    public GameObject bonusObj;

    /// <summary>
    /// Seconds the summary stays up on the authority before the hideout loads; RPC_Summary resets
    /// it to 7.
    /// </summary>
    float homeTimer = 7;

    /// <summary>
    /// Set in Start so Update catalogs the loot once, five seconds after the world is ready.
    /// </summary>
    bool tryGetLoot;
    float getLootTimer;

    bool delayLoadHome;

    bool isActive;

    static SummaryManager _instance;
    /// <summary>
    /// Singleton without duplicate checks: the last instance to run Awake becomes Instance.
    /// </summary>
    void Awake()
    {
        _instance = this;
    }
    public static SummaryManager Instance
    {
        get { return _instance; }
    }

    void Start()
    {
        WM = WorldManager.Instance;
        tryGetLoot = true;
    }

    /// <summary>
    /// Expects GetLoot to have filled the lists, which only happens on the state authority, so the
    /// counts here come from that peer's lists.
    /// </summary>
    public void ActivateSummary()
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("NPC");

        foreach (GameObject g in players)
        {
            if (g.GetComponent<NPC>())
                g.GetComponent<NPC>().isBlind = true;
        }

        PoliceManager p = WM.policeManager;

        int stolenLoot = 0;
        int stolenVIPLoot = 0;
        int stolenGoldenCards = 0;

        int ratingCur = 0;
        int ratingMax = 0;

        foreach (Pickupable item in loot)
        {
            // Unity reports a destroyed object as null, so an entry that no longer exists counts
            // as stolen.
            if (item == null)
            {
                ratingCur++;
                stolenLoot++;
            }
            ratingMax++;
        }
        
        // Golden cards weigh 10 rating points and VIP items weigh 5, against 1 for ordinary loot.
        foreach (Pickupable item in goldenCards)
        {
            if (item == null)
            {
                stolenGoldenCards++;
                ratingCur += 10;
            }
            ratingMax += 10;
        }

        foreach (Pickupable item in vipLoot)
        {
            if (item == null)
            {
                stolenVIPLoot++;
                ratingCur += 5;
            }
            ratingMax += 5;
        }

        // The divisor shrinks for a quiet run: 0.75 with both alerts, 0.55 with one, 0.35 with
        // none. A smaller divisor raises the rating.
        float ratingMulti = 0.75f;

        if(!p.anyoneAlertedInThisRun)
        {
            ratingMulti -= 0.2f;
        }
        if (!p.policeAlertedInThisRun)
        {
            ratingMulti -= 0.2f;
        }

        // Example: 4 of 10 loot stolen plus 1 of 1 golden card gives 14/20. With no alerts that
        // becomes 14/(20*0.35) = 2, so the rating can exceed 1.
        float ratingFinal = ratingCur;
        if (ratingMax > 0)
            ratingFinal /= ratingMax * ratingMulti;
        // The value computed here is passed to RPC_Summary as bonusXP. Continuing the example:
        // 2*75 + 5*1 = 155, and a police alert cuts it to 116.25.
        float bonusSecondsOLD = (ratingFinal * 75) + (5 * stolenVIPLoot) + (5 * stolenGoldenCards);

        if (p.policeAlertedInThisRun)
            bonusSecondsOLD *= 0.75f;

        float bonusMoney = 0;

        // Continuing the example: round(2*300) = 600, plus 100 for the card, gives 700. Any alert
        // halves this to 350, and the summaryReward unlock doubles it.
        float moneyBonus = ratingFinal * 300;
        bonusMoney += Mathf.RoundToInt(moneyBonus);

        bonusMoney += (100 * stolenVIPLoot) + (100 * stolenGoldenCards);

        if (p.anyoneAlertedInThisRun)
            bonusMoney *= 0.5f;

        if (WM.victoryManager.CheckIfRewardUnlocked("summaryReward"))
        {
            bonusMoney *= 2;
            bonusSecondsOLD *= 2;
        }

        // World XP uses the raw rating, so it is not touched by the alert penalties or the reward
        // doubling applied above.
        WM.gainedWorldXP += Mathf.RoundToInt(ratingFinal * 200);
        WM.sharedMoneySecured += Mathf.RoundToInt(bonusMoney);

        RPC_Summary(stolenLoot, loot.Count, stolenVIPLoot, vipLoot.Count, stolenGoldenCards, goldenCards.Count, ratingCur, ratingMax, Mathf.RoundToInt(bonusSecondsOLD),
            Mathf.RoundToInt(bonusMoney), p.anyoneAlertedInThisRun, p.policeAlertedInThisRun, ratingMulti);
    }

    /// <summary>
    /// A local path with no RPC and no delayed load. It freezes the player and shows the hospital
    /// bill with the death animation slowed to 0.85 speed.
    /// </summary>
    public void AllDead()
    {
        WM.summaryActive = true;
        isActive = true;

        if (WM.localPlayer.droneManager.droneActive)
        {
            WM.localPlayer.droneManager.DeactivateDrone();
        }

        WM.localPlayer.DisablePlayer();
        WM.DisableCanvases();

        deathPostProcess.SetActive(true);

        CursorLockManager.Instance.LockCursor(true);

        hospitalBillTxt.text = "₡" + WM.hospitalBill.ToString();

        canvasObj.SetActive(true);

        allDeadAnim[allDeadAnim.clip.name].speed = 0.85f;
        allDeadAnim.Play();
    }

    /// <summary>
    /// Runs on every peer with the authority's numbers. Each peer applies bonusXP to its own local
    /// player's skills.
    /// </summary>
    [Rpc]
    public void RPC_Summary(int stolenLoot, int lootMax, int vipLoot, int vipLootMax, int goldenCards, int goldenCardsMax, int rating, int ratingTotal, int bonusXP, 
        int bonusCash, bool anyoneAlerted, bool policeAlerted, float extraRatingMulti)
    {
        WM.summaryActive = true;

        if (WM.localPlayer.droneManager.droneActive)
        {
            WM.localPlayer.droneManager.DeactivateDrone();
        }

        foreach (GameObject g in WM.allPlayers)
        {
            if(g != null)
                g.GetComponent<FPP_Player>().playerHighlight.enabled = false;
        }

        WM.localPlayer.DeactivateComputerAndPinboard();
        WM.localPlayer.DisablePlayer();
        WM.DisableCanvases();

        WM.localPlayer.ShowOrHideCharacter(true);

        summaryPostProcess.SetActive(true);

        // The level-up badge shows only if ReceiveXP raised the current level.
        int xpStart = WM.localPlayer.skillManager.currentLevel;
        WM.localPlayer.skillManager.ReceiveXP(bonusXP);

        if (WM.localPlayer.skillManager.currentLevel > xpStart)
        {
            levelUpImg.SetActive(true);
        }
        else
        {
            levelUpImg.SetActive(false);
        }

        WM.lobbyCamera.SetActive(true);
        // Parks the lobby camera at the current spawn point's leave pose, so the summary is seen
        // from there.
        WM.lobbyCamera.transform.position = WM.spawnPoints[WM.spawnPointIndex].lobbyCamPosOnLeave.position;
        WM.lobbyCamera.transform.rotation = WM.spawnPoints[WM.spawnPointIndex].lobbyCamPosOnLeave.rotation;
        WM.CheckAudioListener(false);

        CursorLockManager.Instance.LockCursor(true);

        lootTxt.text = stolenLoot.ToString() + "/" + lootMax.ToString();

        // A zero maximum shows "-" instead of "0/0".
        if(vipLootMax > 0)
            vipLootTxt.text = vipLoot.ToString() + "/" + vipLootMax.ToString();
        else
            vipLootTxt.text = "-";

        if (goldenCardsMax > 0)
            goldenCardsTxt.text = goldenCards.ToString() + "/" + goldenCardsMax.ToString();
        else
            goldenCardsTxt.text = "-";

        bonusXPTxt.text = bonusXP.ToString() + "XP";
        bonusCashTxt.text = "₡" + bonusCash.ToString();

        if (anyoneAlerted)
        {
            someoneAlertedTxt.text = LocalizationManager.GetTranslation("yes");
            someoneAlertedTxt.color = badCol;
        }
        else
        {
            someoneAlertedTxt.text = LocalizationManager.GetTranslation("no");
            someoneAlertedTxt.color = goodCol;
        }

        if (policeAlerted)
        {
            policeAlertedTxt.text = LocalizationManager.GetTranslation("yes");
            policeAlertedTxt.color = badCol;
        }
        else
        {
            policeAlertedTxt.text = LocalizationManager.GetTranslation("no");
            policeAlertedTxt.color = goodCol;
        }

        // The bonus panel is hidden only when both the cash and the XP bonus are zero.
        if (bonusCash == 0 && bonusXP == 0)
        {
            bonusObj.SetActive(false);
        }
        else
        {
            bonusObj.SetActive(true);
        }

        float ratingFinal = rating;
        ratingFinal /= ratingTotal * extraRatingMulti;

        // Lights one star for each 0.2 step below the rating, capped at the star count. For
        // example, a rating of 0.5 tests 0, 0.2 and 0.4 and lights 3 stars.
        int starLoc = 0;
        for (float i = 0.0f; i < ratingFinal; i += 0.2f)
        {
            if(starLoc < stars.Count)
            {
                stars[starLoc].enabled = true;
                starLoc++;
            }
        }

        canvasObj.SetActive(true);
        summaryAnim.Play();

        isActive = true;

        // Only the authority counts down and triggers the scene load, so the load happens once for
        // everyone.
        if (HasStateAuthority)
        {
            homeTimer = 7;
            delayLoadHome = true;
        }
    }

    /// <summary>
    /// Items the truck sensor already detects at this moment are left out, so only items outside
    /// the truck are tracked. The flags are checked in order, so an item flagged both golden and
    /// VIP goes to goldenCards. Every object tagged Pickupable is expected to carry a Pickupable
    /// component.
    /// </summary>
    public void GetLoot()
    {
        GameObject[] allItems = GameObject.FindGameObjectsWithTag("Pickupable");
        List<Pickupable> truckLoot = new List<Pickupable>();
        truckItems.sensor.GetDetectedComponents(truckLoot);

        foreach (GameObject g in allItems)
        {
            if (!truckLoot.Contains(g.GetComponent<Pickupable>()))
            {
                if (g.GetComponent<Pickupable>().assignedItem.isGoldenCard)
                {
                    goldenCards.Add(g.GetComponent<Pickupable>());
                }
                else if (g.GetComponent<Pickupable>().assignedItem.isVIPItem)
                {
                    vipLoot.Add(g.GetComponent<Pickupable>());
                }
                else if (g.GetComponent<Pickupable>().assignedItem.isLoot)
                {
                    loot.Add(g.GetComponent<Pickupable>());
                }
            }
        }
    }

    void Update()
    {
        // Hides the summary once a scene load begins.
        if (WM.loadingScene && isActive)
        {
            isActive = false;
            canvasObj.SetActive(false);
        }

        if(tryGetLoot)
        {
            if (WM.isReadyToPlay() && WM.allPlayersSpawned())
            {
                getLootTimer += Time.deltaTime;
                if (getLootTimer >= 5)
                {
                    // The flag is cleared on every peer, but only the authority catalogs the loot.
                    tryGetLoot = false;

                    if (HasStateAuthority)
                    {
                        getLootTimer = 0;
                        GetLoot();
                    }
                }
            }
        }

        if (delayLoadHome)
        {
            homeTimer -= Time.deltaTime;
            if (homeTimer <= 0)
            {
                homeTimer = 0;
                delayLoadHome = false;
                // Advances world time before the load RPC moves all players to the hideout.
                WM.AdvanceTime();
                WM.RPC_TriggerLoad("PlayerHideout");
            }
        }
    }
}

/*
 * Shows one furniture entry in the store list with its translated name, price and image, and locks
 * or unlocks its button by a single requirement. Start fills the labels, and OnEnable rechecks the
 * lock each time the entry is shown, so progress is read fresh. Only the first set flag counts, in
 * the order DLC, hideout expansion, stolen items, VIP items, jobs, item lists, challenges,
 * furniture count, jewelry, gold bars, victory, credits, level. Select passes the furniture to the
 * website page.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using I2.Loc;

public class FurnitureButton : MonoBehaviour
{
    public FurnitureWebsite website;
    public Furniture furniture;

    public TextMeshProUGUI nameTxt;
    public TextMeshProUGUI priceTxt;
    public Image image;

    private Button button;
    public GameObject unlockedObj;
    public GameObject lockedObj;
    public TextMeshProUGUI lockedInfoTxt;

    /// <summary>
    /// Target shared by every counted requirement: the credit total for reqTotalCreditsMade and the
    /// level for reqLevel.
    /// </summary>
    public int reqAmountCompleted = 1;
    public bool reqStolenItems;
    public bool reqVIPStolenItems;
    public bool reqJobsCompleted;
    public bool reqChallengesCompleted;
    public bool reqItemListsCompleted;
    public bool reqInspectedJewelry;
    public bool reqSmeltedGoldBars;
    public bool reqGameWon;
    public bool reqTotalCreditsMade;
    public bool reqLevel;
    public bool reqHideoutExpansion;
    public bool reqAmountOfFurniture;

    public bool reqDLC;
    /// <summary>
    /// Steam app id checked when reqDLC is set.
    /// </summary>
    public uint dlcAppId;

    private void Start()
    {
        AssignFurniture();
    }

    private void OnEnable()
    {
        CheckIfUnlocked();
    }

    public bool CheckIfOwnsDLC(uint dlcAppId)
    {
        if (!SteamManager.Initialized)
        {
            return false; // Steamworks is not initialized, assume no DLC installed
        }

        return Steamworks.SteamApps.BIsDlcInstalled(new Steamworks.AppId_t(dlcAppId));
    }

    public void AssignFurniture()
    {
        nameTxt.text = LocalizationManager.GetTranslation(furniture.furnitureName);
        priceTxt.text = "₡" + furniture.cost.ToString();
        image.sprite = furniture.storeImage;
    }

    public void CheckIfUnlocked()
    {
        // Fetched here rather than in Start because OnEnable, which calls this, runs before Start.
        if (button == null)
        {
            button = this.gameObject.GetComponent<Button>();
        }

        WorldManager WM = WorldManager.Instance;

        // Stays false when no requirement flag is set, so the entry is unlocked.
        bool isLocked = false;

        if (reqDLC)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("dlc required");

            if (!CheckIfOwnsDLC(dlcAppId))
            {
                isLocked = true;
            }
        }

        else if (reqHideoutExpansion)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("hideout expansion required");

            // GameObject.Find returns null for inactive objects, so both a missing and a disabled
            // expansion lock the entry.
            GameObject expandedHideout = GameObject.Find("EXPANDED HIDEOUT");

            if (expandedHideout == null || expandedHideout.activeInHierarchy == false)
            {
                isLocked = true;
            }
        }

        else if (reqStolenItems)
        {
            // The label shows current/target. For example, 3 stolen items with reqAmountCompleted
            // 5 reads ": 3/5", and the entry stays locked until the count reaches 5.
            lockedInfoTxt.text = LocalizationManager.GetTranslation("steal items") + ": " + WM.stolenItems.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.stolenItems < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqVIPStolenItems)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("steal vip item") + ": " + WM.stolenVIPItems.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.stolenVIPItems < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqJobsCompleted)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("complete jobs") + ": " + WM.jobsCompleted.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.jobsCompleted < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqItemListsCompleted)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("complete item requests") + ": " + WM.itemListsCompleted.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.itemListsCompleted < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqChallengesCompleted)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("complete challenges") + ": " + WM.challengesCompleted.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.challengesCompleted < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqAmountOfFurniture)
        {
            // FindGameObjectsWithTag returns only active objects tagged Furniture.
            GameObject[] amountOfFurniture = GameObject.FindGameObjectsWithTag("Furniture");

            lockedInfoTxt.text = LocalizationManager.GetTranslation("furniture in hideout") + ": " + amountOfFurniture.Length.ToString() + "/" + reqAmountCompleted.ToString();

            if (amountOfFurniture.Length < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqInspectedJewelry)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("inspect jewelry") + ": " + WM.inspectedJewelry.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.inspectedJewelry < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqSmeltedGoldBars)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("smelt jewelry into gold bars") + ": " + WM.smeltedGoldBars.ToString() + "/" + reqAmountCompleted.ToString();
            if (WM.smeltedGoldBars < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        else if (reqGameWon)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("win the game at least once");

            // Locked only when the current game mode has a victory condition, is not won by
            // completing all locations, and the save file records no victory for it. ES3.Load
            // yields 0 when the key is absent.
            if (WM.gameModes.GetGameMode().noVictoryConditions != true && WM.gameModes.GetGameMode().victoryIfAllLocationsCompleted != true && ES3.Load("Victories " + WM.gameModes.GetGameMode().modeName, BackupManager.WORLD_REWARDS_FILE_NAME, 0) < 1)
            {
                isLocked = true;
            }
        }

        else if (reqTotalCreditsMade)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("total credits aquired") + ": ₡" + WM.totalCreditsMade.ToString() + "/" + reqAmountCompleted.ToString();

            // Unlike the other counters, a recorded victory in the current mode unlocks this even
            // below the credit target.
            if (WM.totalCreditsMade < reqAmountCompleted && ES3.Load("Victories " + WM.gameModes.GetGameMode().modeName, BackupManager.WORLD_REWARDS_FILE_NAME, 0) < 1)
            {
                isLocked = true;
            }
        }

        else if (reqLevel)
        {
            lockedInfoTxt.text = LocalizationManager.GetTranslation("reach level") + ": " + WM.localPlayer.currentLevel.ToString() + "/" + reqAmountCompleted.ToString();

            if (WM.localPlayer.currentLevel < reqAmountCompleted)
            {
                isLocked = true;
            }
        }

        // The info text is set above even when unlocked, and it shows only while lockedObj is
        // active.
        if (isLocked)
        {
            button.interactable = false;
            lockedObj.SetActive(true);
            unlockedObj.SetActive(false);
        }
        else
        {
            button.interactable = true;
            lockedObj.SetActive(false);
            unlockedObj.SetActive(true);
        }
    }

    public void Select()
    {
        website.SelectFurniture(furniture);
    }
}

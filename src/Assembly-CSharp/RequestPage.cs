/*
 * Runs the computer's item-request page: each enable returns to the main view and refreshes the
 * balance, the tab counters and the title. CheckReset acts only for the state authority and prices
 * a reset of the saved requests against shared money. ResetRequests writes 0 to each request key
 * in the ES3 cache.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RequestPage : MonoBehaviour
{
    public Computer computer;
    public List<GameObject> allCategories;
    public List<ItemRequestUI> allRequests;
    public List<RequestCategoryButton> categoryButtons;
    public RefreshLayoutUI refreshLayout;
    public Transform itemSpawnPos;
    public TextMeshProUGUI balanceTxt, categoryNameTxt;
    public AudioClip cashClip;
    public GameObject mainPage, resetPage, resetReqsPageButton;
    public Button resetButton;
    public TextMeshProUGUI resetCostTxt;

    private float resetCost;

    private void OnEnable()
    {
        mainPage.SetActive(true);
        resetPage.SetActive(false);

        RefreshBalance();
        RefreshCategoryButtons();
        RefreshCategoryName();
    }

    public void RefreshCategoryName()
    {
        foreach(GameObject cat in allCategories)
        {
            if (cat.activeInHierarchy)
            {
                // The first active category in list order supplies the title, and its object name
                // is used as the translation key.
                categoryNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(cat.name);
                return;
            }
        }
    }

    public void CheckReset()
    {
        // Players without state authority never see the reset button; for the authority it may
        // still be hidden below.
        resetReqsPageButton.SetActive(WorldManager.Instance.HasStateAuthority);

        if (WorldManager.Instance.HasStateAuthority)
        {
            ES3Settings overallSettings = new ES3Settings(ES3.Location.Cache);
            resetCost = 0;
            bool isActive = false;
            foreach (ItemRequestUI req in allRequests)
            {
                // Only requests with a saved key add to the cost: a cash-and-XP request adds its
                // cash reward, and any other request adds a flat 50.
                if (ES3.KeyExists(req.pref, overallSettings))
                {
                    isActive = true;
                    if (req.rewardIsMoneyAndXP)
                    {
                        resetCost += req.quotaCashReward;
                    }
                    else
                    {
                        resetCost += 50;
                    }
                }
            }

            if (!isActive)
            {
                resetReqsPageButton.SetActive(false);
            }
            // The button also needs a stored true under CanResetRequests.
            if (!ES3.KeyExists("CanResetRequests", overallSettings) || !ES3.Load<bool>("CanResetRequests", overallSettings))
            {
                resetReqsPageButton.SetActive(false);
            }

            // Example: one request worth 300 cash plus one non-cash request gives 350, and 350
            // times 0.25 is 87.5, which Mathf.RoundToInt rounds to the even neighbour, 88.
            resetCost *= .25f;
            resetCost = Mathf.RoundToInt(resetCost);

            resetCostTxt.text = "(₡" + resetCost.ToString() + ")";

            // When shared money is short, the button stays visible but cannot be pressed.
            resetButton.interactable = WorldManager.Instance.sharedMoney >= resetCost;
        }
    }

    public void ResetRequests()
    {
        ES3Settings overallSettings = new ES3Settings(ES3.Location.Cache);

        foreach (ItemRequestUI req in allRequests)
        {
            // A saved 0 is read as not completed by RequestCategoryButton.Refresh, which only
            // counts a 1 as done.
            ES3.Save(req.pref, 0, overallSettings);
        }
    }

    public void RefreshBalance()
    {
        balanceTxt.text = "₡" + WorldManager.Instance.sharedMoney.ToString();
    }

    public void RefreshLayout()
    {
        refreshLayout.Refresh();
    }

    public void RefreshActiveCategory()
    {
        foreach (GameObject cat in allCategories)
        {
            if (cat.activeInHierarchy)
            {
                foreach(ItemRequestUI req in cat.GetComponentsInChildren<ItemRequestUI>())
                {
                    req.Refresh();
                }
            }
        }

        refreshLayout.Refresh();
        RefreshBalance();
    }

    [com.cyborgAssets.inspectorButtonPro.ProButton]
    public void GetAllRequests()
    {
    }

    public void RefreshCategoryButtons()
    {
        foreach (RequestCategoryButton req in categoryButtons)
        {
            req.Refresh();
        }
    }
}

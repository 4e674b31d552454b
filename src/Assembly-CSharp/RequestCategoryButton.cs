/*
 * Acts as a tab for one request category: selecting it shows only its categoryObj among the page's
 * categories, then refreshes the page title and layout. Refresh fills an "x/y" completed label and
 * a checkmark from the requests list, which an inspector button gathers from the category's
 * children.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RequestCategoryButton : MonoBehaviour
{
    public RequestPage mainScript;
    public List<ItemRequestUI> requests;
    public GameObject categoryObj;
    public TextMeshProUGUI completedAmountTxt;
    public GameObject checkmarkObj;

    public void SelectCategory()
    {
        foreach (GameObject obj in mainScript.allCategories)
        {
            if (obj != categoryObj)
            {
                obj.SetActive(false);
            }
            else
            {
                obj.SetActive(true);
            }
        }

        mainScript.RefreshCategoryName();
        mainScript.RefreshLayout();
    }

    public void Refresh()
    {
        ES3Settings overallSettings = new ES3Settings(ES3.Location.Cache);

        int completed = 0;
        foreach (ItemRequestUI req in requests)
        {
            // A request counts as done if its saved cache key reads 1 (a missing key loads as 0)
            // or its own isCompleted flag is set.
            if (ES3.Load(req.pref, 0, overallSettings) == 1 || req.isCompleted)
            {
                completed += 1;
            }
        }

        completedAmountTxt.text = completed.ToString() + "/" + requests.Count.ToString();

        // An empty list shows 0/0 and still turns the checkmark on, since 0 >= 0.
        if (completed >= requests.Count)
        {
            checkmarkObj.SetActive(true);
        }
        else
        {
            checkmarkObj.SetActive(false);
        }
    }

    [com.cyborgAssets.inspectorButtonPro.ProButton]
    public void GetItemRequests()
    {
        requests.Clear();

        if (categoryObj != null)
        {
            foreach (ItemRequestUI scr in categoryObj.GetComponentsInChildren<ItemRequestUI>(true))
            {

                requests.Add(scr);
            }
        }
    }
}

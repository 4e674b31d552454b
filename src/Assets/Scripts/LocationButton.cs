/*
 * A pinboard button for one location that can be locked behind a credit cost. When enabled, it
 * waits until the pinboard has a player, clears the lock if the unlock key is in the ES3 cache,
 * then draws itself from the WorldManager entry with the same name. Clicking either buys the
 * unlock with shared money or selects the location and opens the confirm page.
 */
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocationButton : MonoBehaviour
{
    public string locationName;
    public bool isLocked;
    public string unlockID;
    public int unlockCost = 1000;
    public AudioClip buyClip;

    public GameObject normalObj;
    public GameObject lockedObj;
    public TextMeshProUGUI lockedInfoTxt;
    public Image policeAlertImg;
    public TextMeshProUGUI locationNameTxt;
    public Image locationImg;

    public Pinboard pinboard;
    private WorldManager WM;

    private void OnEnable()
    {
        StartCoroutine(TryLoadButton());
    }

    public IEnumerator TryLoadButton()
    {
        // Refresh reads pinboard.player.WM, so nothing is drawn until the pinboard has a player
        // assigned.
        while (pinboard.player == null)
        {
            yield return new WaitForEndOfFrame();
        }

        var settings = new ES3Settings(ES3.Location.Cache);
        if (isLocked)
        {
            // Only the key's existence matters; Clicked saves 1 under it when the location is
            // bought.
            if (ES3.KeyExists(unlockID, settings))
            {
                isLocked = false;
            }
        }

        Refresh();
    }

    public void Refresh()
    {
        WM = pinboard.player.WM;

        int locationIndex = 0;
        // The last matching name wins; if no name matches, index 0 is used and the first location
        // is shown.
        for (int i = 0; i < WM.locations.Count; i++)
        {
            if(WM.locations[i].locationName == locationName)
            {
                locationIndex = i;
            }
        }

        if(WM.locations[locationIndex].translateLocationName)
        {
            locationNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(WM.locations[locationIndex].locationName);
        }
        else
        {
            locationNameTxt.text = WM.locations[locationIndex].locationName;
        }
        
        locationImg.sprite = WM.locations[locationIndex].locationImages[0];
        locationImg.rectTransform.sizeDelta = WM.locations[locationIndex].imageSize;

        var settings = new ES3Settings(ES3.Location.Cache);
        // The alert shows only when the location's security key exists and holds true.
        if (ES3.KeyExists(WM.locations[locationIndex].securityPref, settings) && ES3.Load<bool>(WM.locations[locationIndex].securityPref, settings) == true)
        {
            policeAlertImg.enabled = true;
        }
        else
        {
            policeAlertImg.enabled = false;
        }

        if (isLocked)
        {
            normalObj.SetActive(false);
            lockedObj.SetActive(true);
            lockedInfoTxt.text = I2.Loc.LocalizationManager.GetTranslation("pay to unlock") + ": ₡" + unlockCost;
        }
        else
        {
            normalObj.SetActive(true);
            lockedObj.SetActive(false);
        }
    }

    public void Clicked()
    {
        if (isLocked)
        {
            if (WM.sharedMoney >= unlockCost)
            {
                // The cost is deducted through the world manager's RPC before the unlock is saved
                // to the cache.
                WM.RPC_AddMoney(-unlockCost);
                WM.localPlayer.sfxSource.PlayOneShot(buyClip, 0.5f);

                //Set as unlocked
                var settings = new ES3Settings(ES3.Location.Cache);
                ES3.Save<int>(unlockID, 1, settings);
                isLocked = false;

                normalObj.SetActive(true);
                lockedObj.SetActive(false);
                pinboard.RefreshCredits();
            }
            else
            {
                WM.localPlayer.ShowMessage(I2.Loc.LocalizationManager.GetTranslation("not enough credits"), 3, "bad");
            }
        }
        else
        {
            pinboard.SelectLocation(locationName);
            pinboard.ActivatePage("Location Info And Confirm");
        }
    }

    void Update()
    {
        
    }
}

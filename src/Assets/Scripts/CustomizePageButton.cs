/*
 * Locks or unlocks a customization page button each time it is enabled: host-only buttons lock for
 * clients first, then level-gated buttons lock below the required level.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CustomizePageButton : MonoBehaviour
{
    public GameObject unlockedObj;
    public GameObject lockedObj;
    public TextMeshProUGUI lockedTxt;

    public bool lockForClients;

    public bool reqLevel;
    public int reqAmount;

    private void OnEnable()
    {
        if (lockForClients && !WorldManager.Instance.HasStateAuthority)
        {
            SetLock(true, LocalizationManager.GetTranslation("available for host"));
            return;
        }
        else if(reqLevel && WorldManager.Instance.localPlayer.skillManager.currentLevel < reqAmount)
        {
            // The reason shows progress, e.g. level 4 with 10 required reads "4/10".
            SetLock(true, LocalizationManager.GetTranslation("required level") + ": " +
                WorldManager.Instance.localPlayer.skillManager.currentLevel.ToString() + "/" + reqAmount.ToString());
            return;
        }

        SetLock(false, "");
    }

    public void SetLock(bool locked, string reason)
    {
        unlockedObj.SetActive(!locked);
        lockedObj.SetActive(locked);
        GetComponent<Button>().interactable = !locked;

        // An empty reason leaves the previous locked text unchanged.
        if(reason != "")
        {
            lockedTxt.text = reason;
        }
    }
}

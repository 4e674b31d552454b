/*
 * Locks or unlocks a button by toggling its interactable state and swapping normal and locked
 * visuals. On the first enable a coroutine polls every quarter second until the world has a local
 * player, and then applies the lock rules. Once that check has run, later enables skip it.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class WebsiteButton : MonoBehaviour
{
    public Button button;
    public GameObject normalObj;
    public GameObject lockedObj;
    public bool lockForClients;
    public bool lockIfNotInHideout;
    public bool lockWithoutDLC;
    public uint dlcAppId;
    public bool justLock;
    public bool lockedByTutorial;
    public bool lockWithoutPref;
    public string requiredPref;

    private WorldManager WM;
    bool checkedd;

    private void OnEnable()
    {
        if (!checkedd)
        {
            StartCoroutine(Check());
        }
    }

    public IEnumerator Check()
    {
        if(WM == null)
        {
            WM = WorldManager.Instance;
        }

        while (WM.localPlayer == null)
        {
            yield return new WaitForSeconds(0.25f);
        }

        CheckIfLocked();

        checkedd = true;
    }

    /// <summary>
    /// The rules are tried in order and the first match locks the button; it is unlocked only when
    /// no rule applies, and lockedByTutorial and justLock lock it unconditionally.
    /// </summary>
    public void CheckIfLocked()
    {
        if (lockedByTutorial)
        {
            SetLock(true);
            return;
        }
        if (lockIfNotInHideout && WM.loadedMapName != "PlayerHideout")
        {
            SetLock(true);
            return;
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so an unset preference also locks.
        if (lockWithoutPref && PlayerPrefs.GetInt(requiredPref) == 0)
        {
            SetLock(true);
            return;
        }
        // Only the state-authority side keeps client-locked buttons usable.
        if (lockForClients && !WM.HasStateAuthority)
        {
            SetLock(true);
            return;
        }
        if (lockWithoutDLC && !CheckIfOwnsDLC(dlcAppId))
        {
            SetLock(true);
            return;
        }
        if (justLock)
        {
            SetLock(true);
            return;
        }

        SetLock(false);
    }

    public bool CheckIfOwnsDLC(uint dlcAppId)
    {
        // When Steam is not initialized the DLC counts as not owned, so lockWithoutDLC locks the
        // button.
        if (!SteamManager.Initialized)
        {
            return false;
        }
        return SteamApps.BIsDlcInstalled(new AppId_t(dlcAppId));
    }

    /// <summary>
    /// Passing true disables the button and shows the locked visuals; false does the reverse.
    /// </summary>
    public void SetLock(bool tru)
    {
        this.button.interactable = !tru;
        this.normalObj.SetActive(!tru);
        this.lockedObj.SetActive(tru);
    }

    private void Update()
    {

    }
}

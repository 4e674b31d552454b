/*
 * Shows at most one radial menu at a time and swaps the cursor lock to match. Pressing the ability
 * button opens menu 0 when the player can interact and is neither paused nor chatting. Releasing
 * it closes every menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadialMenuManager : MonoBehaviour
{
    public List<UltimateRadialMenu> radialMenus;
    public FPP_Player player;
    public bool anyMenuActive;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Waits one frame end before hiding menus at once.
        yield return new WaitForEndOfFrame();
        foreach(UltimateRadialMenu menu in radialMenus)
        {
            menu.DisableImmediate();
        }
    }

    public void ActivateMenu(int nr)
    {
        // Closing all menus first locks the cursor, so the unlock must follow it to leave the
        // cursor free.
        DisableMenus();
        radialMenus[nr].Enable();
        CursorLockManager.Instance.LockCursor(false);
        anyMenuActive = true;
    }

    public void DisableMenus()    
    {
        foreach(UltimateRadialMenu menu in radialMenus)
        {
            menu.Disable();
        }
        
        CursorLockManager.Instance.LockCursor(true);
        anyMenuActive = false;
    }

    public void Clicked()
    {
        DisableMenus();
        if(player.WM.gameSettings.usingController == true)
            player.mouseLook.SetLookDelay(0.25f);
    }

    // Update is called once per frame
    void Update()
    {
        if(player.CheckIfCanInteract() == true && player.pauseActive == false && player.chatActive == false)
        {
            if(player.rewiredPlayer.GetButtonDown("abilityMenu"))
                ActivateMenu(0);
        }
        else if(player.rewiredPlayer.GetButtonUp("abilityMenu") && anyMenuActive == true)
        {
            DisableMenus();
        }
    }
}

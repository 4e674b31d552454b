/*
 * Shows one player row in the pause menu. AssignPlayer fills in the nickname, level and kick
 * label, and shows the kick buttons only when the viewer is the shared-mode master client and the
 * assigned player is not under this client's state authority. KickPlayer sends the kick RPC and
 * changes the label. Update asks the pause menu to rebuild once the assigned player is gone.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PausePlayerInfo : MonoBehaviour
{
    public FPP_Player myPlayer, assignedPlayer;
    public PauseMenu pauseMenu;
    public TextMeshProUGUI nickTxt;
    public TextMeshProUGUI levelTxt, kickTxt;
    public List<GameObject> buttons;
    private bool playerWasAssigned;
    public void AssignPlayer(FPP_Player player)
    {
        assignedPlayer = player;
        nickTxt.text = player.nickname;
        levelTxt.text = LocalizationManager.GetTranslation("level") + " " + player.currentLevel;
        kickTxt.text = LocalizationManager.GetTranslation("kick out");
        playerWasAssigned = true;
        if (assignedPlayer.HasStateAuthority || !myPlayer.Runner.IsSharedModeMasterClient)
        {
            foreach (var item in buttons)
            {
                item.SetActive(false);
            }
        }
        else
        {
            foreach (var item in buttons)
            {
                item.SetActive(true);
            }
        }
    }
    public void KickPlayer()
    {
        if(myPlayer.Runner.IsSharedModeMasterClient && assignedPlayer != null)
        {
            assignedPlayer.RPC_KickMeOut();
            kickTxt.text = LocalizationManager.GetTranslation("kicking player");
        }
    }
    private void Update()
    {
        // The flag makes the refresh fire once, not every frame while the reference stays null.
        if (playerWasAssigned && assignedPlayer == null)
        {
            playerWasAssigned = false;
            pauseMenu.RefreshSessionInfo();
        }
    }
}

/*
 * A kick button for one lobby player: clicking sends the stored nickname through
 * Lobby.RPC_KickPlayer and then disables itself.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbyKickButton : MonoBehaviour
{
    public Lobby lobby;
    public string playerNickname;
    public TextMeshProUGUI nicknameTxt;

    public void Click()
    {
        lobby.RPC_KickPlayer(playerNickname);
        lobby.PlayClick();
        GetComponent<Button>().interactable = false;
    }

    public void AssignPlayer(string nickname)
    {
        playerNickname = nickname;
        nicknameTxt.text = nickname;
    }
}

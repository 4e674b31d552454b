/*
 * Fills one row of a lobby list from string data and joins that lobby when clicked. The game mode
 * string is parsed as an integer index into gameModes, so "2" selects the third mode's name and
 * colour. ClickJoin hands the displayed room name to the menu before calling its join.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class LobbyButton : MonoBehaviour
{
    public MainMenu menu;
    public GameModes gameModes;
    public TextMeshProUGUI roomNameTxt;
    public TextMeshProUGUI regionTxt;
    public TextMeshProUGUI gameModeTxt;
    public TextMeshProUGUI playersCountTxt;
    public GameObject friendRoomUI;
    public bool friendRoom;

    public void AssignData(string roomName, string region, string playersCount, string gameMode, bool isFriend)
    {
        roomNameTxt.text = roomName;
        regionTxt.text = region.ToUpper();
        playersCountTxt.text = playersCount;

        int modeIndex = int.Parse(gameMode);
        gameModeTxt.text = LocalizationManager.GetTranslation(gameModes.gameModes[modeIndex].modeName);
        gameModeTxt.color = gameModes.gameModes[modeIndex].modeTextColor;

        friendRoom = isFriend;
        friendRoomUI.SetActive(isFriend);
    }

    public void ClickJoin()
    {
        menu.PlayClickUI();
        menu.joinRoomName = roomNameTxt.text;
        menu.ClickJoin();
    }
}

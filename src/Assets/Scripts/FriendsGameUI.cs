using Steamworks;
using TMPro;
using UnityEngine;

public class FriendsGameUI : MonoBehaviour
{
    public MainMenu mainMenu;
    public TextMeshProUGUI txt;
    public string roomName;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void AssignLobby(string lobbyName, CSteamID owner)
    {
        roomName = lobbyName;
        txt.text = lobbyName + " (" + SteamFriends.GetFriendPersonaName(owner) + ")";
    }

    public void JoinGame()
    {
        mainMenu.joinRoomName = roomName;
        mainMenu.ClickJoin();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

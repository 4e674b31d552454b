using Fusion;
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;

public class LobbyPlayer : NetworkBehaviour
{
    /// <summary>
    /// The networked nickname holds at most 16 characters.
    /// </summary>
    [Networked, Capacity(16)] public string nickname { get; set; }
    public TextMeshPro nicknameTxt;
    [Networked] public int level { get; set; }
    public TextMeshPro levelTxt;
    [Networked] public bool isReady { get; set; }
    [Networked] public bool isReadyToLoad { get; set; }

    private bool setNickname;

    public override void Spawned()
    {
        //Add reference to player in scene(lobby)
        Lobby.Instance.AddOrRemovePlayer(GetComponent<NetworkObject>(), true);

        //Set nickname
        if (HasStateAuthority)
        {
            //If steam not avaliable
            if (!SteamManager.Initialized)
            {
                // The int Random.Range excludes its maximum, so names run from Player1000 to
                // Player9998.
                nickname = "Player" + Random.Range(1000, 9999);
            }
            else //Steam avaliable
            {
                nickname = SteamFriends.GetPersonaName();
            }

            //Get level
            var settings = new ES3Settings(ES3.Location.Cache);
            // Level defaults to 1 when nothing is cached under "Level".
            level = ES3.Load<int>("Level", 1, settings);

            //Mark this player as ready, so games can begin
            isReady = true;
        }
    }

    private void OnDestroy()
    {
        //Remove reference to player in scene(lobby)
        if (Lobby.Instance)
        {
            Lobby.Instance.AddOrRemovePlayer(GetComponent<NetworkObject>(), false);
        }
    }

    private void Update()
    {
        if (!Object)
            return;

        //Set player name and level
        if (!setNickname && isReady)
        {
            setNickname = true;
            nicknameTxt.text = nickname;
            levelTxt.text = LocalizationManager.GetTranslation("level") + " " + level;
        }

        //Mark player as ready to load into a gamemode
        if (isReady && !isReadyToLoad)
        {
            // LoadGame waits for this flag, which is set once the lobby starts loading.
            if (Lobby.Instance && Lobby.Instance.loadingScene)
            {
                isReadyToLoad = true;
            }
        }
    }
}

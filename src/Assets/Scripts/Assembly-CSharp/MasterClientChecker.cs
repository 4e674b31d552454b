/*
 * Survives scene loads, and when it is destroyed on a client that is not the master, it saves the
 * local player if saving on quit is allowed, then shuts the network session down with the reason
 * "Host left".
 */
using UnityEngine;
using Fusion;

public class MasterClientChecker : NetworkBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        WorldManager wm = WorldManager.Instance;
        if (wm == null)
            return;

        // The master client never saves or shuts down here; only clients react when this object
        // goes away.
        if (wm.isMasterClient)
            return;

        if(NetworkManager.Instance)
        {
            if(wm.localPlayer != null && wm.saveOnQuit)
            {
                wm.localPlayer.SavePlayer(true);
                Debug.Log("Host quit, saving game for clients");
            }
            else
            {
                Debug.LogError("Couldnt save client on host quit");
            }

            NetworkManager.Instance.overwriteReason = "Host left";
            NetworkManager.Instance.Shutdown();
        }
    }
}

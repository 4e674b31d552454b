/*
 * Holds the Fusion NetworkRunner, receives the runner's callbacks and tears sessions down.
 * Shutdown hides every network object and shows the lobby camera, then calls runner.Shutdown one
 * frame later. When the runner reports shutdown through OnShutdown, the voice client is removed, a
 * client is saved on a timeout, and EndConnection records a quit reason in PlayerPrefs before
 * loading scene 1. Of the callbacks, only OnPlayerLeft and OnShutdown do any work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion;
using Fusion.Sockets;
using UnityEngine.SceneManagement;
using Photon.Voice.Fusion;
using Unity.VisualScripting;

public class NetworkManager : MonoBehaviour, INetworkRunnerCallbacks {

    /// <summary>
    /// Set by the most recent Awake; Instance returns null before any Awake has run.
    /// </summary>
    static NetworkManager _instance;
    public NetworkRunner runner;
    public string overwriteReason;
    /// <summary>
    /// Makes EndConnection act only on its first call.
    /// </summary>
    bool fail;

    public bool forceRegisterSceneObjects;

    void Awake()
    {
        _instance = this;
    }

    public static NetworkManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public void Shutdown()
    {
        StartCoroutine(ShutdownCo());
    }

    /// <summary>
    /// The yield sits outside the try because C# forbids yield return inside a try that has a
    /// catch. If hiding objects throws, the error is logged and the runner still shuts down.
    /// </summary>
    public IEnumerator ShutdownCo()
    {
        try
        {
            foreach (var networkObject in runner.GetAllNetworkObjects())
            {
                networkObject.gameObject.SetActive(false);
            }

            if (WorldManager.Instance && WorldManager.Instance.lobbyCamera != null)
            {
                WorldManager.Instance.lobbyCamera.SetActive(true);
                WorldManager.Instance.CheckAudioListener(false);
                if(WorldManager.Instance.lobbyCamera.GetComponent<CameraFilterPack_Colors_Brightness>())
                {
                    // Sets the lobby camera's brightness filter to 0.
                    WorldManager.Instance.lobbyCamera.GetComponent<CameraFilterPack_Colors_Brightness>()._Brightness = 0;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error disabling network objects on shutdown: " + e);
        }

        // Waits one frame so the deactivations take effect before the runner shuts down.
        yield return null;
        runner.Shutdown();
    }

    void OnApplicationQuit()
    {
        if (GetComponent<FusionVoiceClient>()) Destroy(GetComponent<FusionVoiceClient>());
    }

    public void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
    {
        
    }

    public void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player)
    {
        
    }

    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
        
    }

    /// <summary>
    /// When any player leaves, their abandoned items are reassigned to the host.
    /// </summary>
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        if(WorldManager.Instance)
        {
            WorldManager.Instance.GetAbandonedItemsAndTransformToHost();
        }
    }

    public void OnInput(NetworkRunner runner, NetworkInput input)
    {
        
    }

    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
    {
        
    }
    
    public void AttemptSaveClient()
    {
        try
        {
            // Only a non-master client with saveOnQuit set saves, and any exception is logged by
            // its message alone.
            if(WorldManager.Instance && WorldManager.Instance.localPlayer && !WorldManager.Instance.isMasterClient && WorldManager.Instance.saveOnQuit)
            {
                WorldManager.Instance.localPlayer.SavePlayer(true);
                Debug.Log("Saved client on connection lost");
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Couldnt save client on connection lost: " + e.Message);
        }
    }
    
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
    {
        if (GetComponent<FusionVoiceClient>()) Destroy(GetComponent<FusionVoiceClient>());
        // Only the two timeout reasons trigger a client save; other reasons go straight to
        // EndConnection.
        if(shutdownReason == ShutdownReason.PhotonCloudTimeout || shutdownReason == ShutdownReason.ConnectionTimeout)
        {
            AttemptSaveClient();
        }

        // Passes the enum name, such as "PhotonCloudTimeout", which EndConnection maps to display
        // text.
        EndConnection(shutdownReason.ToString());
    }

    public void OnConnectedToServer(NetworkRunner runner)
    {
        
    }

    public void RegisterSceneObjects()
    {
        var scene = SceneManager.GetActiveScene();
        // The true argument also collects inactive NetworkObjects.
        var sceneObjects = FindObjectsOfType<NetworkObject>(true);

        runner.RegisterSceneObjects(runner.GetSceneRef(scene.name), sceneObjects);
        Debug.Log($"[Fusion] Registered {sceneObjects.Length} scene objects in {scene.name}");
    }

    public float GetPing()
    {
        // RTT is in seconds, so this gives one-way milliseconds: an RTT of 0.08 returns 40.
        return runner.GetPlayerRtt(runner.LocalPlayer).ConvertTo<float>() * 1000f * 0.5f;
    }


    public void EndConnection(string reason)
    {
        if (fail) return;
        // Unity defers the destroy to the end of the frame, and the fail flag stops re-entry in
        // the meantime.
        Destroy(gameObject);
        fail = true;
        if (GameObject.FindGameObjectWithTag("LoadManager")) Destroy(GameObject.FindGameObjectWithTag("LoadManager"));
        if (reason == "Ok") reason = "";
        if (reason == "PhotonCloudTimeout") reason = "Connection timed out";
        // A non-empty overwriteReason replaces the mapped reason. "Ok" clears it, the cloud
        // timeout becomes readable text, and other enum names are kept as they are.
        if (overwriteReason == "") PlayerPrefs.SetString("QuitReason", reason);
        else PlayerPrefs.SetString("QuitReason", overwriteReason);

        // Loads build index 1 unless it is already the active scene.
        if (SceneManager.GetActiveScene().buildIndex != 1) SceneManager.LoadScene(1);
    }

    public void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason)
    {
        
    }

    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
    {
        
    }

    public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
    {
        
    }

    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
    {
        
    }

    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
    {
        
    }

    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
    {
        
    }

    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken)
    {
        
    }

    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data)
    {
        
    }

    public void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress)
    {
        
    }

    public void OnSceneLoadDone(NetworkRunner runner)
    {
        
    }

    public void OnSceneLoadStart(NetworkRunner runner)
    {
        
    }
}

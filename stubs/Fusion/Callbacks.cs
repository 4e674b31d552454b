// Stand-in for Photon Fusion's INetworkRunnerCallbacks and the types its methods take.
using System;
using System.Collections.Generic;
using Fusion.Sockets;

namespace Fusion
{
    public interface INetworkRunnerCallbacks
    {
        void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data);
        void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    /// <summary>
    /// Empty here, so no input reaches OnInput handlers; in Fusion it carries each tick's input
    /// data.
    /// </summary>
    public struct NetworkInput { }

    public struct ReliableKey { }

    public struct SimulationMessagePtr { }

    public class HostMigrationToken { }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest { }
    }
}

namespace Fusion.Sockets
{
    public struct NetAddress { }

    /// <summary>
    /// Has no members in this stub, while Fusion's enum names the causes of a disconnect.
    /// </summary>
    public enum NetDisconnectReason { }

    public enum NetConnectFailedReason { }
}

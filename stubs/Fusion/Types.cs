// Stand-in for Photon Fusion's small value types: NetworkId, PlayerRef, Tick, NetworkBool, SceneRef, GameMode, ShutdownReason, NetworkSpawnFlags, StartGameArgs/Result, SessionInfo, SessionProperty.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Fusion.Photon.Realtime;

namespace Fusion
{
    [Serializable]
    public struct NetworkId : IEquatable<NetworkId>
    {
        public uint Raw;
        internal NetworkId(uint raw) { Raw = raw; }
        public bool IsValid => Raw != 0;
        public bool Equals(NetworkId other) => Raw == other.Raw;
        public override bool Equals(object obj) => obj is NetworkId o && Equals(o);
        public override int GetHashCode() => (int)Raw;
        public static bool operator ==(NetworkId a, NetworkId b) => a.Raw == b.Raw;
        public static bool operator !=(NetworkId a, NetworkId b) => a.Raw != b.Raw;
        public override string ToString() => $"[Id:{Raw}]";
    }

    public readonly struct PlayerRef
    {
        internal PlayerRef(int playerId) { PlayerId = playerId; }
        public int PlayerId { get; }
        public override string ToString() => $"[Player:{PlayerId}]";
    }

    public readonly struct Tick
    {
        public readonly int Raw;
        internal Tick(int raw) { Raw = raw; }
        public static implicit operator int(Tick t) => t.Raw;
    }

    [Serializable]
    public struct NetworkBool
    {
        bool value;
        public NetworkBool(bool value) { this.value = value; }
        public static implicit operator bool(NetworkBool b) => b.value;
        public static implicit operator NetworkBool(bool b) => new NetworkBool(b);
    }

    // A scene as the runner names it (here by its name).
    public readonly struct SceneRef
    {
        internal SceneRef(string name) { Name = name; }
        internal string Name { get; }
    }

    /// <summary>
    /// Only two of Fusion's game modes exist here; Host, Server, Client and AutoHostOrClient are
    /// not defined.
    /// </summary>
    public enum GameMode { Single = 1, Shared = 2 }

    /// <summary>
    /// Fusion defines many more shutdown reasons than these three.
    /// </summary>
    public enum ShutdownReason { Ok, PhotonCloudTimeout, ConnectionTimeout }

    [Flags]
    public enum NetworkSpawnFlags { }

    public struct StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public int? PlayerCount;
        public bool? IsOpen;
        public bool? IsVisible;
        public FusionAppSettings CustomPhotonAppSettings;
        public Dictionary<string, SessionProperty> SessionProperties;
    }

    public class StartGameResult
    {
        internal StartGameResult(bool ok, ShutdownReason reason) { Ok = ok; ShutdownReason = reason; }
        public bool Ok { get; }
        public ShutdownReason ShutdownReason { get; }
    }

    // The session of one runner: its players are the runner's active players.
    public class SessionInfo
    {
        readonly NetworkRunner runner;
        internal SessionInfo(NetworkRunner runner, string name, int maxPlayers, bool isOpen, string region, Dictionary<string, SessionProperty> properties)
        {
            this.runner = runner;
            Name = name;
            MaxPlayers = maxPlayers;
            IsOpen = isOpen;
            Region = region;
            Properties = new ReadOnlyDictionary<string, SessionProperty>(properties ?? new Dictionary<string, SessionProperty>());
        }
        internal SessionInfo() : this(null, null, 0, false, null, null) { }

        public bool IsValid => runner != null && runner.IsRunning;
        public string Name { get; }
        public string Region { get; }
        public int PlayerCount => IsValid ? runner.ActivePlayers.Count() : 0;
        public int MaxPlayers { get; }
        /// <summary>
        /// Setting it only stores the value; in Fusion it also updates the cloud session so that
        /// others can or cannot join.
        /// </summary>
        public bool IsOpen { get; set; }
        public ReadOnlyDictionary<string, SessionProperty> Properties { get; }
    }

    public class SessionProperty
    {
        SessionProperty(object value) { PropertyValue = value; }
        public object PropertyValue { get; }
        public static implicit operator SessionProperty(string value) => new SessionProperty(value);
        public static implicit operator string(SessionProperty p) => p.PropertyValue as string;
    }
}

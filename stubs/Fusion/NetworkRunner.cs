// Stand-in for Photon Fusion's NetworkRunner: one machine's session, where the local player is the only player and has authority over everything.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Fusion.Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fusion
{
    public interface INetworkSceneManager
    {
        bool IsBusy { get; }
    }

    public sealed class NetworkRunner : MonoBehaviour
    {
        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        class LocalSceneManager : INetworkSceneManager
        {
            public bool IsBusy { get; set; }
        }

        const int DefaultPlayerCount = 10; // the player count of Fusion's default project config

        // The running runner (one session on this machine); null when none runs.
        internal static NetworkRunner Current;
        static uint lastId;

        [NonSerialized] Dictionary<NetworkId, NetworkObject> objects = new Dictionary<NetworkId, NetworkObject>();
        [NonSerialized] List<SimulationBehaviour> globals = new List<SimulationBehaviour>();
        [NonSerialized] List<INetworkRunnerCallbacks> callbacks = new List<INetworkRunnerCallbacks>();
        [NonSerialized] LocalSceneManager sceneManager = new LocalSceneManager();
        GameMode gameMode;
        int tick;

        public bool IsRunning { get; private set; }
        public bool IsSinglePlayer => IsRunning && gameMode == GameMode.Single;
        public bool IsSharedModeMasterClient => IsRunning && gameMode == GameMode.Shared;
        public bool IsConnectedToServer => IsRunning && gameMode == GameMode.Shared;
        public bool IsInSession => IsRunning;
        public bool IsSceneAuthority => IsRunning;
        public bool IsSceneManagerBusy => sceneManager.IsBusy;
        public INetworkSceneManager SceneManager => sceneManager;
        public SessionInfo SessionInfo { get; private set; } = new SessionInfo();
        public PlayerRef LocalPlayer { get; private set; }
        public IEnumerable<PlayerRef> ActivePlayers => IsRunning ? new[] { LocalPlayer } : new PlayerRef[0];
        public Tick Tick => new Tick(tick);

        /// <summary>
        /// Ignores the GameObject and gives the running runner or null; Fusion finds the runner
        /// whose scene holds the object.
        /// </summary>
        public static NetworkRunner GetRunnerForGameObject(GameObject gameObject) => Current;

        // The Photon Cloud regions that the game's app is set up for (those the menu offers), in the name server's order, with the UTC offset of their servers' city.
        static readonly (string code, double utcHours)[] AppRegions = { ("asia", 8), ("eu", 1), ("us", -5) };

        // Answers the app's regions, each with a ping estimated from how many hours its servers' time zone lies from this machine's.
        public static Task<List<RegionInfo>> GetAvailableRegions(FusionAppSettings appSettings = null, CancellationToken cancellationToken = default)
        {
            double here = TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
            return Task.FromResult(AppRegions.Select(r =>
            {
                double hours = Math.Abs(r.utcHours - here) % 24;
                // Fusion pings each region over the network; here, on a machine at UTC+1, eu gives
                // 20, us 20 + 12 × 6 = 92 and asia 20 + 12 × 7 = 104.
                return new RegionInfo(r.code, 20 + (int)(12 * Math.Min(hours, 24 - hours)));
            }).ToList());
        }

        // Starts the session at once: the local player connects (Shared), joins, and the loaded scenes' NetworkObjects are attached.
        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            objects = new Dictionary<NetworkId, NetworkObject>();
            globals = new List<SimulationBehaviour>();
            sceneManager = new LocalSceneManager();
            gameMode = args.GameMode;
            tick = 0;
            int maxPlayers = gameMode == GameMode.Single ? 1 : args.PlayerCount ?? DefaultPlayerCount;
            // IsVisible is not read, so the session has no lobby visibility, unlike Fusion, where
            // it decides whether session lists show it.
            SessionInfo = new SessionInfo(this, args.SessionName ?? Guid.NewGuid().ToString(), maxPlayers, args.IsOpen ?? true,
                args.CustomPhotonAppSettings?.FixedRegion ?? "", args.SessionProperties);
            LocalPlayer = new PlayerRef(1);
            IsRunning = true;
            Current = this;
            DontDestroyOnLoad(gameObject);
            Hook();

            callbacks = GetComponents<MonoBehaviour>().OfType<INetworkRunnerCallbacks>().ToList();
            if (IsConnectedToServer) ForCallbacks(c => c.OnConnectedToServer(this));
            ForCallbacks(c => c.OnPlayerJoined(this, LocalPlayer));
            Attach(FindObjectsOfType<NetworkObject>(true), null);
            ForCallbacks(c => c.OnSceneLoadDone(this));
            // Fusion completes this task only after the cloud connection and join; here it is
            // already complete, so every callback above has run before the caller resumes.
            return Task.FromResult(new StartGameResult(true, ShutdownReason.Ok));
        }

        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null,
            OnBeforeSpawned onBeforeSpawned = null, NetworkSpawnFlags flags = default)
            => Spawn(prefab.GetComponent<NetworkObject>(), position, rotation, inputAuthority, onBeforeSpawned, flags);

        public T Spawn<T>(T prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null,
            OnBeforeSpawned onBeforeSpawned = null, NetworkSpawnFlags flags = default) where T : SimulationBehaviour
            => Spawn(prefab.gameObject, position, rotation, inputAuthority, onBeforeSpawned, flags).GetComponent<T>();

        // Instantiates the prefab, gives its NetworkObjects fresh ids, registers them and calls Spawned() on their behaviours.
        public NetworkObject Spawn(NetworkObject prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null,
            OnBeforeSpawned onBeforeSpawned = null, NetworkSpawnFlags flags = default)
        {
            // inputAuthority and flags are ignored here, where the one local player holds all
            // authority; Fusion gives the spawned object the named input authority.
            if (prefab == null) throw new ArgumentException("Spawn needs a prefab that has a NetworkObject.");
            var t = prefab.transform;
            var clone = Instantiate(prefab.gameObject, position ?? t.position, rotation ?? t.rotation);
            var spawned = clone.GetComponent<NetworkObject>();
            Attach(clone.GetComponentsInChildren<NetworkObject>(true), () => onBeforeSpawned?.Invoke(this, spawned));
            return spawned;
        }

        public void Despawn(NetworkObject networkObject)
        {
            foreach (var o in networkObject.GetComponentsInChildren<NetworkObject>(true))
            {
                if (FindObject(o.Id) == o) objects.Remove(o.Id);
                o.Id = default;
            }
            Destroy(networkObject.gameObject);
        }

        public NetworkObject FindObject(NetworkId id) => objects.TryGetValue(id, out var o) && o != null ? o : null;

        public List<NetworkObject> GetAllNetworkObjects() => objects.Values.Where(o => o != null).ToList();

        public SceneRef GetSceneRef(string sceneName) => new SceneRef(sceneName);

        public void RegisterSceneObjects(SceneRef scene, NetworkObject[] sceneObjects) => Attach(sceneObjects, null);

        // Loads through SceneManager; the scene's NetworkObjects are attached and OnSceneLoadDone called once it is loaded.
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode = LoadSceneMode.Single, LocalPhysicsMode localPhysicsMode = LocalPhysicsMode.None, bool setActiveOnLoad = false)
        {
            sceneManager.IsBusy = true;
            ForCallbacks(c => c.OnSceneLoadStart(this));
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, loadSceneMode);
        }

        // The local player's round trip to itself.
        public double GetPlayerRtt(PlayerRef player) => 0;

        public void AddGlobal(SimulationBehaviour behaviour)
        {
            if (!globals.Contains(behaviour)) globals.Add(behaviour);
        }

        public void RemoveGlobal(SimulationBehaviour behaviour) => globals.Remove(behaviour);

        // Ends the session: its NetworkObjects are destroyed, OnShutdown is called, then the runner's GameObject is destroyed.
        public Task Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok)
        {
            if (IsRunning)
            {
                IsRunning = false;
                if (Current == this) Current = null;
                foreach (var o in GetAllNetworkObjects()) Destroy(o.gameObject);
                objects.Clear();
                globals.Clear();
                sceneManager.IsBusy = false;
                ForCallbacks(c => c.OnShutdown(this, shutdownReason));
            }
            // The returned task is already complete when this returns; Fusion's Shutdown can
            // finish later, after disconnecting.
            if (destroyGameObject && this != null) Destroy(gameObject);
            return Task.CompletedTask;
        }

        void OnDestroy() => Shutdown(false);

        void Attach(IEnumerable<NetworkObject> candidates, Action beforeSpawned)
        {
            var fresh = candidates.Where(o => o != null && FindObject(o.Id) != o).Distinct().ToList();
            foreach (var o in fresh)
            {
                o.Id = new NetworkId(++lastId);
                objects[o.Id] = o;
            }
            foreach (var o in fresh) o.Behaviours = o.GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.Object == o).ToArray();
            beforeSpawned?.Invoke();
            foreach (var b in fresh.SelectMany(o => o.Behaviours).ToList())
            {
                Call(b.Spawned);
                b.RememberValues();
            }
        }

        void ForCallbacks(Action<INetworkRunnerCallbacks> call)
        {
            foreach (var c in callbacks.ToList()) Call(() => call(c));
        }

        // As Unity and Fusion do, an exception in a game callback is logged and the rest still run.
        internal static void Call(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void Hook()
        {
            Engine.AfterLateUpdate -= OnFrame;
            Engine.AfterLateUpdate += OnFrame;
            Engine.OnReset -= OnReset;
            Engine.OnReset += OnReset;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        static void OnReset()
        {
            Current = null;
            lastId = 0;
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var runner = Current;
            if (runner == null) return;
            foreach (var dead in runner.objects.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) runner.objects.Remove(dead);
            runner.Attach(scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<NetworkObject>(true)), null);
            if (!runner.sceneManager.IsBusy) return;
            runner.sceneManager.IsBusy = false;
            runner.ForCallbacks(c => c.OnSceneLoadDone(runner));
        }

        // One tick a frame: FixedUpdateNetwork, then change detection and Render, on the live behaviours of attached objects and on globals.
        static void OnFrame()
        {
            var runner = Current;
            if (runner == null) return;
            // One tick per frame whatever its length; Fusion runs FixedUpdateNetwork at a fixed
            // tick rate, zero or more times a frame.
            runner.tick++;
            var live = runner.GetAllNetworkObjects().SelectMany(o => o.Behaviours).Cast<SimulationBehaviour>()
                .Concat(runner.globals).Where(b => b != null && b.isActiveAndEnabled).Distinct().ToList();
            foreach (var b in live) Call(b.FixedUpdateNetwork);
            foreach (var b in live)
            {
                if (b == null) continue;
                if (b is NetworkBehaviour nb) nb.DetectChanges();
                Call(b.Render);
            }
        }
    }
}

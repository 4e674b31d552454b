// Stand-in for Steamworks.NET's SteamAPI, Callback<T> and CallResult<T>: results and events wait in a queue until RunCallbacks delivers them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// Always reports success in this stub; Steamworks.NET's SteamAPI.Init returns false when
        /// the Steam client is not running or setup fails.
        /// </summary>
        public static bool Init() => true;

        public static void Shutdown()
        {
            SteamState s = SteamState.Current;
            s.callbacks.Clear();
            s.callResults.Clear();
            s.queue.Clear();
        }

        public static void RunCallbacks()
        {
            Queue<Action> queue = SteamState.Current.queue;
            while (queue.Count > 0) queue.Dequeue()();
        }

        // Stand-in only: posts an event that another Steam user would cause (e.g. a lobby invite accepted in the overlay).
        public static void Post<T>(T callback) => Queue(0, callback);

        internal static SteamAPICall_t Call<T>(T result)
        {
            ulong call = ++SteamState.Current.lastCall;
            Queue(call, result);
            return new SteamAPICall_t(call);
        }

        static void Queue<T>(ulong call, T data)
        {
            SteamState s = SteamState.Current;
            s.queue.Enqueue(() =>
            {
                // bIOFailure is always false here, while Steam passes true when the call could not
                // reach its servers.
                if (call != 0 && s.callResults.Remove(call, out object result) && result is CallResult<T> callResult)
                    callResult.func(data, false);
                foreach (object callback in s.callbacks.ToArray())
                    if (callback is Callback<T> c) c.func(data);
            });
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        internal readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>(func);
            SteamState.Current.callbacks.Add(callback);
            return callback;
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        internal readonly APIDispatchDelegate func;
        ulong call;

        CallResult(APIDispatchDelegate func) { this.func = func; }

        public static CallResult<T> Create(APIDispatchDelegate func) => new CallResult<T>(func);

        public void Set(SteamAPICall_t hAPICall)
        {
            Dictionary<ulong, object> results = SteamState.Current.callResults;
            if (results.TryGetValue(call, out object old) && old == this) results.Remove(call);
            call = hAPICall.m_SteamAPICall;
            results[call] = this;
        }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    // What Steam keeps for this machine's one user: registered callbacks, pending results, lobbies, leaderboards, achievements, DLC.
    internal sealed class SteamState
    {
        internal static SteamState Current = new SteamState();
        static SteamState() { Engine.OnReset += () => Current = new SteamState(); }

        internal readonly List<object> callbacks = new List<object>();
        internal readonly Dictionary<ulong, object> callResults = new Dictionary<ulong, object>();
        internal readonly Queue<Action> queue = new Queue<Action>();
        internal ulong lastCall;

        internal readonly Dictionary<ulong, SteamMatchmaking.Lobby> lobbies = new Dictionary<ulong, SteamMatchmaking.Lobby>();
        internal ulong lastLobby = 0x0186000000000000UL;
        internal readonly List<KeyValuePair<string, string>> stringFilters = new List<KeyValuePair<string, string>>();
        internal int resultCount = 50;
        internal readonly List<CSteamID> lobbyList = new List<CSteamID>();

        internal readonly List<SteamUserStats.Board> boards = new List<SteamUserStats.Board>();
        internal readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();
        internal readonly HashSet<string> achievements = new HashSet<string>();

        internal readonly HashSet<uint> installedDlc = new HashSet<uint>();
    }
}

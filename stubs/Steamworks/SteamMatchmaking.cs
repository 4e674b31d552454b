// Stand-in for Steamworks.NET's SteamMatchmaking: lobbies kept on this machine, found by type, joinability and string filters.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        internal sealed class Lobby
        {
            internal ELobbyType type;
            internal bool joinable = true;
            internal readonly Dictionary<string, string> data = new Dictionary<string, string>();
            internal readonly HashSet<ulong> members = new HashSet<ulong>();
        }

        static Lobby Find(CSteamID id) => SteamState.Current.lobbies.TryGetValue(id.m_SteamID, out Lobby lobby) ? lobby : null;

        /// <summary>
        /// cMaxMembers is ignored in this stub, so a lobby never fills; Steam refuses joins past
        /// that limit.
        /// </summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            SteamState s = SteamState.Current;
            Lobby lobby = new Lobby { type = eLobbyType };
            lobby.members.Add(SteamUser.LocalUser.m_SteamID);
            s.lobbies.Add(++s.lastLobby, lobby);
            // Only the call result is queued here, while Steam's CreateLobby also sends the
            // creator a LobbyEnter_t callback.
            return SteamAPI.Call(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = s.lastLobby });
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            EChatRoomEnterResponse response = lobby == null ? EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
                : !lobby.joinable ? EChatRoomEnterResponse.k_EChatRoomEnterResponseNotAllowed
                : EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
            if (response == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess) lobby.members.Add(SteamUser.LocalUser.m_SteamID);
            return SteamAPI.Call(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
        }

        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby != null && lobby.members.Remove(SteamUser.LocalUser.m_SteamID) && lobby.members.Count == 0)
                SteamState.Current.lobbies.Remove(steamIDLobby.m_SteamID);
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby == null) return false;
            lobby.data[pchKey] = pchValue;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            Lobby lobby = Find(steamIDLobby);
            return lobby != null && lobby.data.TryGetValue(pchKey, out string value) ? value : "";
        }

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby == null) return false;
            lobby.type = eLobbyType;
            return true;
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            Lobby lobby = Find(steamIDLobby);
            if (lobby == null) return false;
            lobby.joinable = bLobbyJoinable;
            return true;
        }

        /// <summary>
        /// eComparisonType is ignored, so each filter needs the lobby's value to be exactly equal,
        /// whereas Steam's ELobbyComparison also has not-equal and ordering comparisons.
        /// </summary>
        public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType) =>
            SteamState.Current.stringFilters.Add(new KeyValuePair<string, string>(pchKeyToMatch, pchValueToMatch));

        public static void AddRequestLobbyListResultCountFilter(int cMaxResults) => SteamState.Current.resultCount = cMaxResults;

        // Every lobby is on this machine, so every distance matches.
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        public static SteamAPICall_t RequestLobbyList()
        {
            SteamState s = SteamState.Current;
            s.lobbyList.Clear();
            foreach (KeyValuePair<ulong, Lobby> lobby in s.lobbies)
            {
                if (s.lobbyList.Count >= s.resultCount) break;
                if (lobby.Value.type != ELobbyType.k_ELobbyTypePublic || !lobby.Value.joinable) continue;
                if (s.stringFilters.TrueForAll(f => lobby.Value.data.TryGetValue(f.Key, out string v) && v == f.Value))
                    s.lobbyList.Add(new CSteamID(lobby.Key));
            }
            s.stringFilters.Clear();
            s.resultCount = 50;
            return SteamAPI.Call(new LobbyMatchList_t { m_nLobbiesMatching = (uint)s.lobbyList.Count });
        }

        public static CSteamID GetLobbyByIndex(int iLobby)
        {
            List<CSteamID> list = SteamState.Current.lobbyList;
            return iLobby >= 0 && iLobby < list.Count ? list[iLobby] : new CSteamID(0);
        }

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (Find(steamIDLobby) == null) return false;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
            return true;
        }
    }
}

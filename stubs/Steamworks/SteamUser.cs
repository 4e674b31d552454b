// Stand-in for Steamworks.NET's SteamUser, SteamFriends, SteamUtils and SteamApps: one signed-in user of this machine, no friends, no DLC.
using System;
using System.Globalization;
using System.Text;

namespace Steamworks
{
    public static class SteamUser
    {
        internal static readonly CSteamID LocalUser = new CSteamID(76561197960265729UL);
        static uint lastTicket;

        public static CSteamID GetSteamID() => LocalUser;

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket, ref SteamNetworkingIdentity pSteamNetworkingIdentity)
        {
            byte[] identity = Encoding.UTF8.GetBytes(pSteamNetworkingIdentity.genericString ?? "");
            // The ticket holds only the user id's bytes followed by the identity string, cut to
            // cbMaxTicket, while Steam issues signed, opaque ticket data.
            byte[] ticket = new byte[8 + identity.Length];
            BitConverter.GetBytes(LocalUser.m_SteamID).CopyTo(ticket, 0);
            identity.CopyTo(ticket, 8);
            pcbTicket = (uint)Math.Min(ticket.Length, cbMaxTicket);
            Array.Copy(ticket, pTicket, pcbTicket);
            return new HAuthTicket(++lastTicket);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => Environment.UserName;

        public static string GetFriendPersonaName(CSteamID steamIDFriend) =>
            steamIDFriend.m_SteamID == SteamUser.LocalUser.m_SteamID ? GetPersonaName() : "[unknown]";

        public static EFriendRelationship GetFriendRelationship(CSteamID steamIDFriend) => EFriendRelationship.k_EFriendRelationshipNone;

        // The overlay draws nothing here, and the user has no friends to invite.
        public static void ActivateGameOverlay(string pchDialog) { }

        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby) { }
    }

    public static class SteamUtils
    {
        public static string GetIPCountry() => RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) => SteamState.Current.installedDlc.Contains(appID.m_AppId);

        // Stand-in only, for tests: nothing else installs a DLC.
        public static void SetDlcInstalled(AppId_t appID, bool installed)
        {
            if (installed) SteamState.Current.installedDlc.Add(appID.m_AppId);
            else SteamState.Current.installedDlc.Remove(appID.m_AppId);
        }
    }
}

// Stand-in for Fusion.Photon.Realtime: the Photon Cloud app settings, authentication values and regions that the game names.
using System;

namespace Fusion.Photon.Realtime
{
    // Fusion keeps these in a PhotonAppSettings asset under Resources.
    public class PhotonAppSettings
    {
        /// <summary>
        /// In this stub Global is a plain instance created in memory rather than loaded from that
        /// asset, so AppIdFusion, AppVersion and FixedRegion start as null.
        /// </summary>
        public static PhotonAppSettings Global { get; } = new PhotonAppSettings();
        public FusionAppSettings AppSettings = new FusionAppSettings();
    }

    public class FusionAppSettings
    {
        public string AppIdFusion;
        public string AppVersion;
        public bool UseNameServer = true;
        public string FixedRegion;

        public FusionAppSettings GetCopy() => (FusionAppSettings)MemberwiseClone();
    }

    public enum CustomAuthenticationType : byte { Steam = 1 }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType { get; set; }
        public string AuthGetParameters { get; set; }

        public void AddAuthParameter(string key, string value)
        {
            string pair = Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value);
            AuthGetParameters = string.IsNullOrEmpty(AuthGetParameters) ? pair : AuthGetParameters + "&" + pair;
        }
    }

    public class RegionInfo
    {
        internal RegionInfo(string code, int ping)
        {
            RegionCode = code;
            RegionPing = ping;
        }

        public string RegionCode { get; }
        public int RegionPing { get; }
    }
}

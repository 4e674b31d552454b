// Stand-in for Photon Fusion's NetworkObject: a GameObject that the runner knows by its NetworkId.
using System;
using UnityEngine;

namespace Fusion
{
    public sealed class NetworkObject : MonoBehaviour
    {
        public NetworkId Id { get; internal set; }

        // The behaviours that this object carries, found when it is attached.
        [NonSerialized] internal NetworkBehaviour[] Behaviours = new NetworkBehaviour[0];

        // Attached to the running session (spawned or registered as a scene object, not despawned).
        public bool IsValid => NetworkRunner.Current != null && NetworkRunner.Current.FindObject(Id) == this;

        /// <summary>
        /// True with any runner; Fusion checks the local player's authority.
        /// </summary>
        public bool HasStateAuthority => NetworkRunner.Current != null;

        public bool HasInputAuthority => NetworkRunner.Current != null;

        // The local player already holds state authority over every object.
        public void RequestStateAuthority() { }
    }
}

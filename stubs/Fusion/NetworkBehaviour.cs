// Stand-in for Photon Fusion's SimulationBehaviour and NetworkBehaviour: Unity components of the one local session, whose player holds state and input authority.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Fusion
{
    // Fusion derives these from Behaviour; here from MonoBehaviour so the game's Unity messages and coroutines run.
    public abstract class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner => NetworkRunner.Current;

        // The NetworkObject on this GameObject or its nearest parent that has one.
        public NetworkObject Object
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var o = t.GetComponent<NetworkObject>();
                    if (o != null) return o;
                }
                return null;
            }
        }

        public virtual void FixedUpdateNetwork() { }

        public virtual void Render() { }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        static readonly Dictionary<Type, (PropertyInfo property, MethodInfo method)[]> watchedByType = new Dictionary<Type, (PropertyInfo, MethodInfo)[]>();

        [NonSerialized] object[] seen;

        public bool HasStateAuthority => NetworkRunner.Current != null;

        public bool HasInputAuthority => NetworkRunner.Current != null;

        public bool IsEditorWritable => Object == null || !Object.IsValid;

        public virtual void Spawned() { }

        // The [OnChangedRender] properties of this type with the method each names.
        (PropertyInfo property, MethodInfo method)[] Watched()
        {
            var type = GetType();
            if (!watchedByType.TryGetValue(type, out var watched))
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                watched = type.GetProperties(all)
                    .Select(p => (p, p.GetCustomAttribute<OnChangedRenderAttribute>()))
                    .Where(x => x.Item2 != null)
                    .Select(x => (x.p, type.GetMethod(x.Item2.MethodName, all, null, Type.EmptyTypes, null)))
                    .Where(x => x.Item2 != null)
                    .ToArray();
                watchedByType[type] = watched;
            }
            return watched;
        }

        internal void RememberValues()
        {
            seen = Watched().Select(w => w.property.GetValue(this)).ToArray();
        }

        internal void DetectChanges()
        {
            var watched = Watched();
            if (seen == null || seen.Length != watched.Length) { RememberValues(); return; }
            for (int i = 0; i < watched.Length; i++)
            {
                var value = watched[i].property.GetValue(this);
                if (Equals(value, seen[i])) continue;
                seen[i] = value;
                var method = watched[i].method;
                NetworkRunner.Call(() => method.Invoke(this, null));
            }
        }
    }

    // Fusion's transform sync; one machine has nothing to sync.
    public class NetworkTransform : NetworkBehaviour { }
}

namespace Fusion.Addons.Physics
{
    // Fusion's rigidbody sync; one machine has nothing to sync.
    public class NetworkRigidbody3D : NetworkBehaviour { }
}

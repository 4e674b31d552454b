// Stand-in for Photon Fusion's attributes: [Networked], [Rpc], [Capacity], [OnChangedRender], [UnitySerializeField], [DrawIf] (properties stay plain C# properties; an [Rpc] method runs where it is called).
using System;

namespace Fusion
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NetworkedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CapacityAttribute : Attribute
    {
        public CapacityAttribute(int length) { }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UnitySerializeFieldAttribute : Attribute { }

    // NetworkBehaviour polls the property each frame and calls MethodName when its value changes, as Fusion does in Render.
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OnChangedRenderAttribute : Attribute
    {
        public OnChangedRenderAttribute(string methodName) { MethodName = methodName; }
        public string MethodName { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RpcAttribute : Attribute
    {
        public RpcAttribute(RpcSources sources = RpcSources.All, RpcTargets targets = RpcTargets.All) { }
        public bool InvokeLocal { get; set; } = true;
    }

    [Flags]
    public enum RpcSources { StateAuthority = 1, InputAuthority = 2, Proxies = 4, All = 7 }

    [Flags]
    public enum RpcTargets { StateAuthority = 1, All = 7 }

    // Inspector-only: which members the editor shows as read-only.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DrawIfAttribute : Attribute
    {
        public DrawIfAttribute(string conditionMember, bool compareToValue, CompareOperator compare = CompareOperator.Equal, DrawIfMode mode = DrawIfMode.ReadOnly) { }
    }

    public enum CompareOperator { Equal }

    public enum DrawIfMode { ReadOnly }
}

/*
 * Deactivates the trap wire's object when the disarm RPC runs.
 */
using Fusion;

public class TrapWire : NetworkBehaviour
{
    [Rpc]
    public void RPC_Disarm()
    {
        gameObject.SetActive(false);
    }
}

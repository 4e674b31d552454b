/*
 * Lets a caller ask, via RPC, for the ragdoll's owning player to be resurrected; only the state
 * authority passes the request on.
 */
using Fusion;

public class RessurectTrigger : NetworkBehaviour
{
    public RagdollBody body;

    #region StartAndStop

    void Start()
    {
        
    }

    #endregion

    #region TriggerAction

    [Rpc]
    public void RPC_TriggerRessurect()
    {
        if(HasStateAuthority)
        {
            body.myPlayer.GetComponent<FPP_Player>().RPC_RessurectPlayer(false);
        }
    }
    #endregion
}

/*
 * Lets RPC callers advance or fail a linked job. Advancing happens only on the state-authority
 * peer, while the marker is hidden on each peer where the call runs.
 */
using Fusion;
using UnityEngine;

public class JobAdvance : NetworkBehaviour
{
    public JobInstance job;
    public GameObject markerToDisable;

    [Rpc]
    public void RPC_AdvanceJob()
    {
        if(HasStateAuthority && job != null && job.isAccepted)
        {
            job.AdvanceJob();
        }

        if (markerToDisable != null)
        {
            markerToDisable.SetActive(false);
        }
    }


    [Rpc(RpcSources.All,RpcTargets.StateAuthority)]
    public void RPC_FailJob()
    {
        // The attribute routes this call to the state authority, so failing happens there only.
        if (job != null && job.isAccepted)
        {
            job.FailJob();
        }
    }
}

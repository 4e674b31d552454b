/*
 * Exposes an RPC that pushes this object's Rigidbody with an impulse explosion, applied only by
 * the peer holding state authority.
 */
using Fusion;
using UnityEngine;

public class RigidbodyNetworkForce : NetworkBehaviour
{
    #region StartAndStop

    void Start()
    {

    }

    #endregion

    #region ForceRpc

    [Rpc]
    public void RPC_AddExplosionForce(Vector3 point, float force)
    {
        // Radius 5 and zero upward modifier: a body more than 5 units from point gets no force.
        if(gameObject.GetComponent<Rigidbody>() && HasStateAuthority)
        gameObject.GetComponent<Rigidbody>().AddExplosionForce(force, point, 5, 0, ForceMode.Impulse);
    }

    #endregion

    #region UpdateLogic

    void Update()
    {

    }

    #endregion
}

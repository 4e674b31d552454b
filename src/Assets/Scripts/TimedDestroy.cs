/*
 * Counts timeDestroy down each frame on the state-authority peer and despawns this network object
 * once it reaches zero.
 */
using Fusion;
using UnityEngine;

public class TimedDestroy : NetworkBehaviour
{
    void Start()
    {

    }

    public float timeDestroy = 5f;

    void Update()
    {
        if (HasStateAuthority)
        {
            timeDestroy -= Time.deltaTime;
            if (timeDestroy <= 0f)
            {
                timeDestroy = 1f;
                Runner.Despawn(GetComponent<NetworkObject>());
            }
        }
    }
}

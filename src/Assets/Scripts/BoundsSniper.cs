/*
 * On the state-authority peer, kills the assigned player after killTimer seconds and plays the
 * shot sound through an RPC. It then despawns itself two seconds later.
 */
using Fusion;
using UnityEngine;

public class BoundsSniper : NetworkBehaviour
{
    public FPP_Player playerToKill;

    public float killTimer = 1;
    private float destroyTime = 0;

    public bool killedPlayer = false;

    public AudioSource shootSource;

    [Rpc]
    public void RPC_Shoot()
    {
        shootSource.Play();
    }

    private void Update()
    {
        if (!HasStateAuthority) { return; }

        if(!killedPlayer && playerToKill != null)
        {
            killTimer -= Time.deltaTime;
            if(killTimer <= 0)
            {
                killedPlayer = true;
                // Setting killedPlayer stops the countdown, so the 999 damage is sent once.
                playerToKill.RPC_DealDamage(999);
                RPC_Shoot();
            }
        }

        if (killedPlayer)
        {
            destroyTime += Time.deltaTime;
            if(destroyTime > 2)
            {
                destroyTime = 0;
                // The player's spawnedBoundsSniper flag is reset just before this object despawns.
                playerToKill.spawnedBoundsSniper = false;
                Runner.Despawn(GetComponent<NetworkObject>());
            }
        }
    }
}

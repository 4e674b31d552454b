/*
 * Pushes apart the child rigidbodies of a broken object, either by itself just after start or when
 * an RPC names the player who caused it, and can re-enable child colliders after a countdown. When
 * addOnEnable is set, Start applies the blast from the object's own centre and RPC_AddForce does
 * nothing, so the two paths never both add force.
 */
using UnityEngine;
using System.Collections;
using Fusion;

public class AddForceDestroyed : NetworkBehaviour
{
    public float forceForward = 5.0f;
    public float forceExplosion = 1.0f;
    public bool addOnEnable = false;

    public float colliderDelay = 0.1f;
    public bool activateCollidersDelay = false;

    IEnumerator Start()
    {
        if (addOnEnable)
        {
            yield return new WaitForSeconds(0.01f);

            AddForceOnEnable();
        }
    }
    void Update()
    {
        if (activateCollidersDelay)
        {
            colliderDelay -= Time.deltaTime;
            // The flag is cleared here, so all child colliders are enabled a single time once
            // colliderDelay, e.g. 0.1 s, runs out.
            if(colliderDelay <= 0)
            {
                activateCollidersDelay = false;
                foreach(Collider c in GetComponentsInChildren<Collider>())
                {
                    c.enabled = true;
                }
            }
        }
    }
    public void AddForceOnEnable()
    {
        Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rbs.Length; i++)
        {
            // Kinematic bodies ignore forces, so each one is made dynamic before the impulse.
            if (rbs[i].isKinematic) { rbs[i].isKinematic = false; }
            rbs[i].AddExplosionForce(forceExplosion, transform.position, 10, 0, ForceMode.Impulse);
        }
    }

    [Rpc]
    public void RPC_AddForce(NetworkId playerRef)
    {
        if (addOnEnable) { return; }
        StartCoroutine(AddForceDelay(playerRef));
    }
    public IEnumerator AddForceDelay(NetworkId playerRef)
    {
        yield return new WaitForSeconds(0.01f);

        Rigidbody[] rbs = transform.GetComponentsInChildren<Rigidbody>();
        NetworkObject player = Runner.FindObject(playerRef);
        foreach (Rigidbody r in rbs)
        {
            r.isKinematic = false;
            r.AddForce(player.transform.forward * forceForward, ForceMode.Impulse);
            // After the push along the player's facing, a blast of radius 5 comes from 0.75 above
            // the player's position.
            r.AddExplosionForce(forceExplosion, player.transform.position + new Vector3(0, 0.75f, 0), 5, 0, ForceMode.Impulse);
        }
    }
}

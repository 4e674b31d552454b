/*
 * Sets up a spawned ragdoll with a shared physics material, tighter joint swing, continuous
 * collision and off-screen mesh updates, knocks it backward, and when tased via RPC shakes the
 * pelvis with random impulses for a fixed number of pulses; myPlayer links the ragdoll to its
 * owning player's network object.
 */
using Fusion;
using UnityEngine;

public class RagdollBody : NetworkBehaviour
{
    public NetworkObject myPlayer;
    public Transform cameraFollow;
    public PhysicMaterial physicsMaterial;
    public Rigidbody pelvis;
    public Rigidbody head;


    #region StartStop

    void Start()
    {
        var skinnedMeshRender = GetComponentsInChildren<SkinnedMeshRenderer>();
        var rigidbodies = GetComponentsInChildren<Rigidbody>();
        var joints = GetComponentsInChildren<CharacterJoint>();

        foreach (var item in GetComponentsInChildren<Collider>())
        {
            // Every collider in the hierarchy gets the same physics material.
            item.material = physicsMaterial;
        }

        foreach (var joint in joints)
        {
            var limits = joint.swing2Limit;
            // A 20-degree swing 2 limit narrows the second swing axis of every character joint.
            limits.limit = 20;
            joint.swing2Limit = limits;
        }

        foreach (var rb in rigidbodies)
        {
            // Continuous dynamic detection keeps fast-moving limbs from passing through thin
            // colliders.
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }

        foreach (var skinnedMesh in skinnedMeshRender)
        {
            // The ragdoll can move well away from its original bounds, so skinned meshes keep
            // updating even when off-screen.
            skinnedMesh.updateWhenOffscreen = true;
        }

        // The pelvis is pushed down and the head pushed against transform.forward, tipping the
        // body backward.
        pelvis.AddForce(Vector3.down * 1, ForceMode.Impulse);
        head.AddForce(-transform.forward * 2, ForceMode.Impulse);
    }
    #endregion

    #region TaserLogic

    [Rpc]
    public void RPC_Tazed()
    {
        // 30 pulses at one per 0.1 s give about 3 seconds of shaking; a new tase restarts the
        // count.
        taseAmount = 30;
        taserTimer = 0;
        taser = true;
    }
    public bool taser;
    private bool taseUpDown;
    private float taserTimer;
    public int taseAmount = 0;

    #endregion

    #region UpdateLogic

    void Update()
    {
        if(taser == true)
        {
            taserTimer += Time.deltaTime;

            // Pulses fire once more than 0.1 s has built up, so their rate depends on frame
            // timing.
            if(taserTimer > 0.1f)
            {
                taserTimer = 0;
                taseAmount -= 1;
                taseUpDown = !taseUpDown;

                // Both force and torque are relative to the pelvis and point in a fresh random
                // direction each pulse.
                pelvis.AddRelativeForce(Random.onUnitSphere * 5, ForceMode.Impulse);
                pelvis.AddRelativeTorque(Random.onUnitSphere * 5, ForceMode.Impulse);

                if (taseAmount <= 0)
                {
                    taser = false;
                }
            }
        }
    }

    #endregion
}

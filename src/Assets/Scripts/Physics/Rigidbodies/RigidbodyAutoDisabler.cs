/*
 * Watches a Rigidbody and, once it has slept without a break for sleepDurationThreshold seconds,
 * removes it and any NetworkRigidbody3D, then disables itself.
 */
using UnityEngine;
using Fusion.Addons.Physics;

public class RigidbodyAutoDisabler : MonoBehaviour
{
    private Rigidbody rb;
    private NetworkRigidbody3D netRB;
    private float sleepTimer;
    public float sleepDurationThreshold = 1;
    private WorldManager WM;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        netRB = GetComponent<NetworkRigidbody3D>();
    }

    private void Update()
    {
        if (rb == null) return;

        if (rb.IsSleeping())
        {
            sleepTimer += Time.deltaTime;

            if (sleepTimer >= sleepDurationThreshold)
            {
                RemoveRigidbodies();
            }
        }
        else
        {
            // Any wake resets the count, so the sleep must be continuous.
            sleepTimer = 0f;
        }
    }

    private void RemoveRigidbodies()
    {
        if (netRB != null)
        {
            Destroy(netRB);
        }

        if (rb != null)
        {
            Destroy(rb);
        }

        sleepTimer = 0f;
        // Disabling stops Update, so the removal runs once.
        this.enabled = false;
    }
}

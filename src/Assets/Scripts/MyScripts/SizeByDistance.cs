/*
 * Makes an object's world size grow linearly with its distance from the main camera. The first
 * time it is enabled, it captures the object's world scale. Then, about every 0.05 seconds, it
 * adds distance times increaseMagnitude to each axis and converts the result to a local scale
 * under the current parent.
 */
using UnityEngine;

public class SizeByDistance : MonoBehaviour
{
    public Vector3 normalWorldSize;
    public float currentDistance;

    float checkTimer;
    bool sizeCaptured;

    public float increaseMagnitude = 2.5f;

    Transform playerCamera;

    private void OnEnable()
    {
        if (!sizeCaptured)
        {
            normalWorldSize = transform.lossyScale;
            sizeCaptured = true;
        }
    }

    void Update()
    {
        checkTimer += Time.deltaTime;
        if(checkTimer > 0.05f)
        {
            checkTimer = 0;

            // The main camera is looked up again when the cached one is gone or inactive, and the
            // tick is skipped if there is none.
            if(!playerCamera || !playerCamera.gameObject.activeInHierarchy)
            {
                if (!Camera.main)
                    return;

                playerCamera = Camera.main.transform;
            }

            currentDistance = Vector3.Distance(transform.position, playerCamera.position);

            // For example, a base size of (1,1,1) at distance 4 with magnitude 2.5 gives
            // (11,11,11).
            Vector3 worldScale = normalWorldSize + Vector3.one * currentDistance * increaseMagnitude;

            ApplyWorldScale(worldScale);
        }
    }

    /// <summary>
    /// Dividing by the parent's lossy scale per axis gives the local scale that yields the wanted
    /// world size; a wanted size of 11 under a parent scaled 2 becomes 5.5.
    /// </summary>
    void ApplyWorldScale(Vector3 worldScale)
    {
        Transform parent = transform.parent;

        if (parent == null)
        {
            transform.localScale = worldScale;
            return;
        }

        Vector3 parentLossy = parent.lossyScale;

        transform.localScale = new Vector3(
            worldScale.x / parentLossy.x,
            worldScale.y / parentLossy.y,
            worldScale.z / parentLossy.z
        );
    }
}

/*
 * Polls about once per second until the Fusion network object is valid, then, if the pickup's
 * custom property contains "fake", swaps the real material for the fake one.
 */
using UnityEngine;

public class Jewelry : MonoBehaviour
{
    public Material realMat;
    public Material fakeMat;

    Pickupable pickupable;

    /// <summary>
    /// Set only when a Pickupable exists, so Update never reads a null pickupable.
    /// </summary>
    bool checkLoad;
    float loadTimer;
    void Start()
    {
        pickupable = GetComponent<Pickupable>();

        if (pickupable != null)
        {
            checkLoad = true;
        }
    }

    public void SetFakeMaterial()
    {
        MeshRenderer[] Meshs = GetComponentsInChildren<MeshRenderer>(true);

        foreach (MeshRenderer mesh in Meshs)
        {
            Material[] mats = mesh.sharedMaterials;

            bool changed = false;
            for (int i = 0; i < mats.Length; i++)
            {
                if (mats[i] == realMat)
                {
                    mats[i] = fakeMat;
                    changed = true;
                }
            }

            // Writing back only when a slot matched skips untouched renderers.
            if (changed) mesh.sharedMaterials = mats;
        }
    }

    void Update()
    {
        if (checkLoad)
        {
            loadTimer += Time.deltaTime;
            if (loadTimer >= 1f)
            {
                loadTimer = 0;
                if (pickupable.GetComponent<Fusion.NetworkObject>().IsValid)
                {
                    // Clearing the flag stops polling, so the swap runs at most once.
                    checkLoad = false;

                    // This is a substring test, so any property text containing "fake" matches.
                    if (pickupable.customProperty.Contains("fake"))
                    {
                        SetFakeMaterial();
                    }
                }
            }
        }
    }
}

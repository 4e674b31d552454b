/*
 * Syncs a tool's chosen material. The state authority reads the saved index from the ES3 cache
 * under pref into the networked currentMaterial and sets loaded; other peers apply materials
 * straight away. SetNewMaterial changes and saves the index on the authority only. Every 0.5 s
 * Update reapplies materials when currentMaterial differs from the last applied index, so changes
 * reach all peers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Fusion;

public class ToolCustomization : NetworkBehaviour
{
    public string pref;
    public List<Transform> renderers;
    public List<Material> materials;

    public int materialIndex;

    [Networked]
    public int currentMaterial { get; set; }
    /// <summary>
    /// Index last applied to the renderers; Update compares it with currentMaterial.
    /// </summary>
    int setMaterial = 0;

    [Networked]
    public bool loaded { get; set; }

    public override void Spawned()
    {
        Load();
    }

    public void Load()
    {
        if (HasStateAuthority)
        {
            ES3Settings settings = new ES3Settings();
            settings.location = ES3.Location.Cache;

            // A missing key gives index 0.
            int loadCustomization = ES3.Load<int>(pref, 0, settings);
            currentMaterial = loadCustomization;
            loaded = true;
        }
        else
        {
            AssignMaterial();
        }
    }

    public void SetNewMaterial(int index)
    {
        if(HasStateAuthority)
        {
            currentMaterial = index;

            ES3Settings settings = new ES3Settings();
            settings.location = ES3.Location.Cache;
            ES3.Save<int>(pref, currentMaterial, settings);
        }
    }

    public void AssignMaterial()
    {
        foreach (Transform item in renderers)
        {
            Material[] mats = null;

            if (item.GetComponent<MeshRenderer>())
            {
                mats = item.GetComponent<MeshRenderer>().materials;
            }
            else if(item.GetComponent<SkinnedMeshRenderer>())
            {
                mats = item.GetComponent<SkinnedMeshRenderer>().materials;
            }

            // Only the slot at materialIndex is replaced; renderers with fewer slots are skipped,
            // for example index 1 on a single-material mesh.
            if (materialIndex < mats.Length)
            {
                mats[materialIndex] = materials[currentMaterial];

                if (item.GetComponent<MeshRenderer>())
                {
                    // The materials property returns a copy of the array, so the edited array has
                    // to be assigned back.
                    item.GetComponent<MeshRenderer>().materials = mats;
                }
                else if (item.GetComponent<SkinnedMeshRenderer>())
                {
                    item.GetComponent<SkinnedMeshRenderer>().materials = mats;
                }
            }
        }

        setMaterial = currentMaterial;
    }

    float checkTimer = 0;

    void Update()
    {
        checkTimer += Time.deltaTime;

        if(checkTimer >= 0.5f)
        {
            checkTimer = 0;

            // Waits until the object is spawned and the authority has marked the value loaded.
            if (Object && loaded)
            {
                if (setMaterial != currentMaterial)
                {
                    AssignMaterial();
                }
            }
        }
    }
}

/*
 * Hides or shows a hand-filled list of interior MeshRenderers based on the main camera's distance
 * from this object, with inspector buttons to switch their shadow casting and drop destroyed
 * entries. Start forces all renderers off, Update then calls CheckDistance roughly once per
 * second, and SetMeshes applies a state only when it differs from the cached meshesEnabled flag.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using com.cyborgAssets.inspectorButtonPro;

public class InteriorDisabler : MonoBehaviour
{
    /// <summary>
    /// Distance in world units; the test is strictly greater-than, so a camera exactly 45 units
    /// away keeps the interior visible.
    /// </summary>
    public float distanceDisable = 45;
    public Transform currentCamera;
    float checkDistanceTimer;
    public GameObject interiorHolder;
    public List<MeshRenderer> interiorRenderers = new List<MeshRenderer>();
    bool meshesEnabled;

    void Start()
    {
        // Set to true first so the SetMeshes(false) below counts as a change and actually disables
        // every renderer.
        meshesEnabled = true;
        SetMeshes(false);
    }
    [ProButton]
    public void SetMeshesToNoShadows()
    {
        for (int i = 0; i < interiorRenderers.Count; i++)
        {
            interiorRenderers[i].shadowCastingMode = ShadowCastingMode.Off;
        }
    }

    [ProButton]
    public void EnableShadows()
    {
        for (int i = 0; i < interiorRenderers.Count; i++)
        {
            interiorRenderers[i].shadowCastingMode = ShadowCastingMode.On;
        }
    }

    [ProButton]
    public void RemoveMissing()
    {
        for (int i = 0; i < interiorRenderers.Count; i++)
        {
            if (interiorRenderers[i] == null)
            {
                interiorRenderers.RemoveAt(i);
                // Stepping back re-checks index i, which now holds the element that shifted down
                // after the removal.
                i--;
            }
        }
    }

    [ProButton]
    public void GetInteriorMeshes()
    {
    }

    [ProButton]
    public void SetToNonStatic()
    {
    }

    public bool checkIfObjectCanBeStatic(GameObject obj)
    {
        bool canbe = true;

        if (obj.GetComponent<Pickupable>() || obj.GetComponent<Rigidbody>() || obj.GetComponent<Fusion.NetworkObject>() || obj.GetComponent<Destroyable>() || obj.GetComponent<FurnitureObject>() || obj.GetComponent<Openable>() || obj.GetComponent<TrapWire>())
        {
            canbe = false;
        }

        return canbe;
    }

    public void SetMeshes(bool onOff)
    {
        if (meshesEnabled != onOff)
        {
            meshesEnabled = onOff;

            foreach (MeshRenderer m in interiorRenderers)
            {
                if (m != null)
                {
                    m.enabled = meshesEnabled;
                }
            }
        }
    }

    public void CheckDistance()
    {
        currentCamera = Camera.main?.transform;

        if (currentCamera == null)
        {
            return;
        }

        if (Vector3.Distance(transform.position, currentCamera.transform.position) > distanceDisable)
        {
            SetMeshes(false);
        }
        else
        {
            SetMeshes(true);
        }
    }

    void Update()
    {
        currentCamera = Camera.main?.transform;

        checkDistanceTimer += Time.deltaTime;

        // With a 1-second threshold, the interior can switch up to about a second after the camera
        // crosses the distance.
        if (checkDistanceTimer >= 1)
        {
            checkDistanceTimer = 0;

            CheckDistance();
        }
    }
}

/*
 * Switches a lamp between on and off by swapping the material on each listed renderer and toggling
 * a light object, starting off in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Lamp : MonoBehaviour
{
    public List<MeshRenderer> renderers;
    public Material onMat;
    public Material offMat;
    public GameObject lightObj;
    private void Start()
    {
        Set(false);
    }

    /// <summary>
    /// Dereferences lightObj in both branches, so it must be assigned.
    /// </summary>
    public void Set(bool tru)
    {
        if (tru)
        {
            foreach (MeshRenderer ren in renderers)
            {
                ren.material = onMat;
            }
            lightObj.SetActive(true);
        }
        else
        {
            foreach (MeshRenderer ren in renderers)
            {
                ren.material = offMat;
            }
            lightObj.SetActive(false);
        }
    }
}

/*
 * Makes an object visible under thermal vision: once WorldManager exists it adds a highlight
 * effect loaded from the world's thermal profile, leaves it off, and registers itself in
 * thermalObjects so ThermalVision can toggle it through Activate.
 */
using HighlightPlus;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThermalObject : MonoBehaviour
{
    HighlightEffect highlight;

    IEnumerator Start()
    {
        while (!WorldManager.Instance)
        {
            yield return new WaitForSeconds(0.25f);
        }

        WorldManager WM = WorldManager.Instance;

        highlight = gameObject.AddComponent<HighlightPlus.HighlightEffect>();
        highlight.profile = WM.thermalProfile;
        highlight.ProfileLoad(highlight.profile);

        highlight.highlighted = false;
        highlight.enabled = false;

        if (!WM.thermalObjects.Contains(this))
        {
            WM.thermalObjects.Add(this);
        }
    }

    public void Activate(bool tru)
    {
        highlight.enabled = tru;
        highlight.highlighted = tru;
    }
}

/*
 * Waits, polling every quarter second, until the local player exists and the radar has loaded. It
 * then enables this object's RadarObject only if a receiver is nearby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InsaneSystems.Radar;

public class RadarIcon : MonoBehaviour
{
    IEnumerator Start()
    {
        if(WorldManager.Instance == null) yield break;
        WorldManager WM = WorldManager.Instance;
        Radar radar = Radar.Instance;
        while(WM.localPlayer == null || radar.radarLoaded == false)
            yield return new WaitForSeconds(0.25f);

        gameObject.GetComponent<RadarObject>().enabled = radar.receiverIsNearby;
    }
}

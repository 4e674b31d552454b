/*
 * A click on a radar icon resolves that icon's RadarObject and its NetworkObject, and does nothing
 * if either is missing. A left click sends the id to every peer through RPC_SpawnMarker, but only
 * when the object allows radar clicks. A right click sends RPC_Unflag to deselect it.
 */
using UnityEngine;
using InsaneSystems.Radar;
using Fusion;

public class RadarButton : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
{
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        RadarObject ro = GetComponent<IconHintData>().selfRadarObject;
        if (!ro) return;

        NetworkObject netObj = ro.GetComponent<NetworkObject>();
        if (!netObj) return;

        // LEFT CLICK = SELECT
        if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            if (!ro.canClickOnRadar) return;
            Radar.Instance.RPC_SpawnMarker(netObj.Id);
        }

        // RIGHT CLICK = DESELECT
        else if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
        {
            Radar.Instance.RPC_Unflag(netObj.Id);
        }
    }

}

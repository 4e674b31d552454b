/*
 * Hacking table that flags when its item sensor holds an electronically locked item, fades an
 * indicator to match, and asks each detected item to unlock over RPC.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class HackermansTable : NetworkBehaviour
{
    public TriggerSensor itemSensor;
    public CanvasGroup detectedImage;
    public bool detectedLockedElectronic;
    /// <summary>
    /// Recomputes the flag from scratch, so it clears when no locked item remains.
    /// </summary>
    public void OnDetect()
    {
        detectedLockedElectronic = false;
        if(itemSensor.Detections.Count > 0)
        {
            foreach(GameObject g in itemSensor.Detections)
            {
                if (g.GetComponent<Pickupable>().assignedItem.isElectronicallyLocked)
                {
                    detectedLockedElectronic = true;
                }
            }
        }
    }
    public void HackItems()
    {
        foreach (GameObject g in itemSensor.Detections)
        {
                g.GetComponent<Pickupable>().RPC_WasUnlockedElectronic();
        }
    }
    void Update()
    {
        // Eases alpha toward 1 or 0 each frame at a rate scaled by deltaTime.
        if(detectedLockedElectronic) {
            detectedImage.alpha = Mathf.Lerp(detectedImage.alpha, 1f, Time.deltaTime * 5);
        }
        else
        {
            detectedImage.alpha = Mathf.Lerp(detectedImage.alpha, 0f, Time.deltaTime * 5);
        }
    }
}

/*
 * Completes one job step when the required item is brought into this trigger zone. The
 * state-authority instance polls the sensor every quarter second, and on a match it marks the
 * pickup unusable, advances the job and hides the marker through an RPC. doneWorking makes this
 * happen once.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class PlantPackageTrigger : NetworkBehaviour
{
    private TriggerSensor sensor;
    public Item requiredItem;
    public JobInstance job;
    public GameObject marker;
    private float checkTimer;
    private bool doneWorking;

    void Start()
    {
        sensor = gameObject.GetComponent<TriggerSensor>();
    }

    [Rpc]
    public void RPC_DisableMarker()
    {
        if (marker != null)
        {
            marker.SetActive(false);
        }
    }
    void Update()
    {
        checkTimer += Time.deltaTime;
        if (checkTimer > 0.25f)
        {
            // The timer resets before the authority check, so every peer keeps ticking but only
            // the state authority acts.
            checkTimer = 0;

            if (!HasStateAuthority || doneWorking)
            {
                return;
            }

            if (sensor.GetDetections().Count > 0)
            {
                // Only the nearest detection is tested each tick, so a wrong item nearer than the
                // required one blocks the match until it moves.
                GameObject detection = sensor.GetNearestDetection();
                if (detection.GetComponent<Pickupable>() && detection.GetComponent<Pickupable>().assignedItem == requiredItem)
                {
                    detection.GetComponent<Pickupable>().RPC_SetUnusable();
                    doneWorking = true;
                    job.AdvanceJob();
                    RPC_DisableMarker();
                }
            }
        }
    }
}

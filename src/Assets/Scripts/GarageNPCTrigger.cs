/*
 * Polls a trigger sensor every half second to drive a garage door. Any detection opens a closed
 * door. After the area empties, it calls RPC_Open(true) once more on an open, not-forced door, but
 * only after an earlier detection. Calls wait while the door's animator is playing, and any
 * exception in the check is swallowed.
 */
using Fusion;
using Micosmo.SensorToolkit;
using UnityEngine;

public class GarageNPCTrigger : NetworkBehaviour
{
    public GarageDoor assignedGarageDoor;
    public TriggerSensor sensor;

    public bool opened = false;
    private float checkSensorTimer = 0f;

    public void CheckSensor()
    {
        try
        {
            if (!HasStateAuthority) { return; }

            if (sensor.Detections.Count > 0)
            {
                opened = true;
                if (!assignedGarageDoor.isOpen)
                {
                    if (!assignedGarageDoor.IsAnimatorPlaying())
                    {
                        assignedGarageDoor.RPC_Open(true);
                    }
                }
            } else
            {
                if (assignedGarageDoor.isOpen && !assignedGarageDoor.forcedOpen)
                {
                    // opened records an earlier detection. It is cleared only once the RPC is
                    // sent, so a busy animator just delays the call to a later poll.
                    if (opened)
                    {
                        if (!assignedGarageDoor.IsAnimatorPlaying())
                        {
                            assignedGarageDoor.RPC_Open(true);
                            opened = false;
                        }
                    }
                }
            }
        }
        catch { }
    }

    void Update()
    {
        checkSensorTimer += Time.deltaTime;
        if(checkSensorTimer > 0.5f)
        {
            checkSensorTimer = 0;
            CheckSensor();
        }
    }
}

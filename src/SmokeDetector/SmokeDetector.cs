/*
 * Forwards one alarm to its assigned Keypad, then ignores further triggers for 30 seconds until
 * Update clears alarmTriggered. Once RPC_SetDisabled has run, TriggerAlarm never fires again.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class SmokeDetector : NetworkBehaviour
{
    [HideInInspector]
    public Keypad assignedKeypad;
    public bool alarmTriggered;
    public float alarmDelay;
    public Transform alertToPosition;

    public List<MeshRenderer> renderers;
    public Material offMat;

    bool disabled;

    [Rpc]
    public void RPC_SetDisabled()
    {
        // Besides blocking TriggerAlarm, this untags the object, turns off its collider and puts
        // offMat on every listed renderer.
        tag = "Untagged";
        gameObject.GetComponent<Collider>().enabled = false;
        foreach(MeshRenderer render in renderers)
        {
            render.material = offMat;
        }
        disabled = true;
    }

    public void TriggerAlarm()
    {
        if (!alarmTriggered && !disabled)
        {
            alarmTriggered = true;
            alarmDelay = 0;

            //get alarm target position
            Vector3 pos = transform.position;
            
            // The alarm points to alertToPosition when it is set, and otherwise to the detector
            // itself.
            if(alertToPosition != null)
            {
                pos = alertToPosition.position;
            }

            assignedKeypad.RPC_TriggerAlarm(pos);
        }
    }

    private void Update()
    {
        if (alarmTriggered)
        {
            alarmDelay += Time.deltaTime;
            if (alarmDelay > 30)
            {
                alarmDelay = 0;
                alarmTriggered = false;
            }
        }
    }

}

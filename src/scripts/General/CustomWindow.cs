/*
 * Networked window: one RPC reveals its enterable objects, first firing the linked keypad's alarm
 * once at the window position if the alarm is active; another RPC disarms it.
 */
using UnityEngine;
using Fusion;

public class CustomWindow : NetworkBehaviour
{
    public Item glassCutterItem;
    public bool alarmActive;

    [HideInInspector]
    public Keypad alarmKeypad;
    public GameObject enterables;

    [Rpc]
    public void RPC_ActivateEnterables()
    {
        if (alarmActive)
        {
            alarmActive = false;
            alarmKeypad.RPC_TriggerAlarm(transform.position);
        }

        enterables.transform.SetParent(null, true);
        enterables.SetActive(true);
    }

    [Rpc]
    public void RPC_DisableAlarm()
    {
        alarmActive = false;
    }
}

/*
 * Holds a prompt text, an event to invoke, and whether the interaction needs a hold.
 */
using UnityEngine;
using UnityEngine.Events;

public class InteractTrigger : MonoBehaviour
{
    public string promptDisplay;
    public UnityEngine.Events.UnityEvent triggerEvent;
    public bool requireHold;
}

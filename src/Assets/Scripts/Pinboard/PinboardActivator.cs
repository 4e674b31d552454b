/*
 * Writes the chosen screen index into the linked pinboard, then calls its activation.
 */
using UnityEngine;

public class PinboardActivator : MonoBehaviour
{
    public Pinboard pinboard;
    public int screenToActivate;

    public void ActivatePinboard()
    {
        pinboard.currentMoveTo = screenToActivate;
        pinboard.ActivatePinboard();
    }
}

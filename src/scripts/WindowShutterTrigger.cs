using UnityEngine;

/// <summary>
/// Holds only data: a linked shutter and a required skill name, with no behaviour of its own.
/// </summary>
public class WindowShutterTrigger : MonoBehaviour
{
    // THIS SCRIPT WILL NOT BE UPDATED AFTER THIS FAST TRACK

    // Might need for later things
    public WindowShutter assignedShutter;
    public string requiredSkill;
}

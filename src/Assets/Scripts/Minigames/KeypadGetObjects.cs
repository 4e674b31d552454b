/*
 * Editor-button helper whose only action empties the list of door alarms on the Keypad on this
 * same object; other fields go unused.
 */
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class KeypadGetObjects : MonoBehaviour
{
    public GameObject holder;
    // Start is called before the first frame update
    void Start()
    {

    }



    [ProButton]
    public void GetWindowsAndEnableAlarms()
    {
        var keypad = GetComponent<Keypad>();
        if (keypad.assignedDoorAlarms.Count > 0)
        {
            keypad.assignedDoorAlarms.Clear();
        }
    }
}

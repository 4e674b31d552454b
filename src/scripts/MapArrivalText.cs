/*
 * Shows its Image only while its arrivalPoint equals the world manager's spawnPointIndex, checked
 * each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapArrivalText : MonoBehaviour
{
    public PinboardMap mainScript;
    public int arrivalPoint;

    void OnEnable()
    {
        int currentSpawn = mainScript.pinboard.WM.spawnPointIndex;
        GetComponent<Image>().enabled = (arrivalPoint == currentSpawn);
    }
}

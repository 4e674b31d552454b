/*
 * Provides an inspector button, FixSwitches, whose method body is empty.
 */
using com.cyborgAssets.inspectorButtonPro;
using UnityEngine;

public class FixLightSwitches : MonoBehaviour
{

    void Start()
    {
        
    }

    [ProButton]
    public void FixSwitches()
    {
    }
}

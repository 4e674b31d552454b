/*
 * Component whose start, update and inspector-button methods contain no statements.
 */
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class OptimizeTest : MonoBehaviour
{
    void Start()
    {
        
    }

    [ProButton]
    public void GetPickupablesAndRemoveKinematicRigidbodies()
    {
    }

    void Update()
    {
        
    }
}

using UnityEngine;
using Micosmo.SensorToolkit;

public class ClickArea : MonoBehaviour
{

    /// <summary>
    /// Holds this area's 2D trigger sensor; the class has no per-frame logic.
    /// </summary>
    public TriggerSensor2D triggerSensor;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

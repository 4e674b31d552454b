/*
 * Fades the Light on this object toward zero every frame, then destroys the object once it is
 * nearly dark.
 */
using UnityEngine;

public class ReduceLight : MonoBehaviour
{
    private Light light;

    #region StartStop

    void Start()
    {
        light = gameObject.GetComponent<Light>();
    }

    #endregion

    #region UpdateLogic

    void Update()
    {
        // At 60 fps the factor is about 0.42, so each frame removes roughly 42% of the remaining
        // intensity.
        light.intensity = Mathf.Lerp(light.intensity, 0, Time.deltaTime * 25);

        if (light.intensity < 0.05f)
        {
            Destroy(light.gameObject);
            Destroy(this);
        }
    }

    #endregion
}

/*
 * Records the canvas scaler's starting reference resolution, registers with the game settings, and
 * on each ApplyScale call resets the resolution from that stored value by the chosen UI scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScaler : MonoBehaviour
{

    CanvasScaler scaler = null;
    Vector2 oriSize;
    // Start is called before the first frame update
    void Start()
    {
        scaler = GetComponent<CanvasScaler>();
        // Kept so repeated ApplyScale calls scale from the original rather than compounding; a
        // UIScale outside 0 to 2 leaves the resolution unchanged.
        oriSize = scaler.referenceResolution;
        GameSettings.Instance.AddUIScaler(this);
    }

    public void ApplyScale()
    {
        int uiScale = GameSettings.Instance.gameSettingsData.UIScale;

        if (uiScale == 0)
        {
            scaler.referenceResolution = oriSize * 1.1f;
        }

        if(uiScale == 1)
        {
            scaler.referenceResolution = oriSize;
        }

        if (uiScale == 2)
        {
            scaler.referenceResolution = oriSize * 0.9f;
        }
    }
}

/*
 * Keeps a HighlightPlus outline on while HighlightMe keeps being called, and switches it off
 * shortly after the calls stop. Start reuses or adds a HighlightEffect and loads either the custom
 * profile or the world's pickupable profile. LateUpdate runs a check every tenth of a second: the
 * first check clears the highlighted flag, and the next one disables the effect unless HighlightMe
 * set it again.
 */
using UnityEngine;
using HighlightPlus;

public class Highlight : MonoBehaviour
{
    private HighlightEffect mainHighlight;
    float checkHighlight;
    public bool customProfile;
    public HighlightProfile profile;

    bool disableAfterTime;
    WorldManager WM;

    // Start is called before the first frame update
    void Start()
    {
        // Without a WorldManager, mainHighlight stays null and LateUpdate disables this component
        // on its first check.
        if (WorldManager.Instance == null)
            return;

        WM = WorldManager.Instance;

        if (!gameObject.GetComponent<HighlightEffect>())
            mainHighlight = gameObject.AddComponent<HighlightEffect>();
        else
            mainHighlight = gameObject.GetComponent<HighlightEffect>();

        if (customProfile == true)
            mainHighlight.ProfileLoad(profile);
        else
            mainHighlight.ProfileLoad(WM.pickupableHighlightProfile);

        mainHighlight.enabled = false;
    }

    public void HighlightMe()
    {
        checkHighlight = 0f;
        disableAfterTime = false;
        mainHighlight.highlighted = true;
        mainHighlight.enabled = true;
    }

    private void LateUpdate()
    {
        checkHighlight += Time.deltaTime;
        if (checkHighlight > 0.1f)
        {
            checkHighlight = 0f;
            if (mainHighlight == null)
            {
                enabled = false;
                return;
            }

            // Example: a single HighlightMe call stays lit for two check periods, just over 0.2
            // seconds, before the effect turns off.
            if (mainHighlight.highlighted == true)
            {
                mainHighlight.highlighted = false;
                disableAfterTime = true;
                checkHighlight = 0f;
            }
            else
            {
                if (disableAfterTime == true)
                {
                    disableAfterTime = false;
                    mainHighlight.enabled = false;
                }
            }
        }
    }
}

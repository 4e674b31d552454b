/*
 * A menu button for one server region: clicking selects that region in the MainMenu, returns to
 * the main page and plays a click, while enabled it polls the menu's region list every half second
 * until it finds its own region, then shows that ping colored by band.
 */
using TMPro;
using UnityEngine;

public class RegionButton : MonoBehaviour
{
    public string regionCode = "eu";
    public string regionName = "europe";
    public MainMenu menu;
    public TextMeshProUGUI regionNameTxt;
    public TextMeshProUGUI regionPingTxt;
    public Color32 goodPingCol;
    public Color32 medPingCol;
    public Color32 badPingCol;

    #region SetRegion

    public void SetRegion()
    {
        menu.SetRegion(regionCode);

        menu.ActivatePage("MAIN");

        menu.PlayClickUI();
    }

    #endregion

    #region Ping

    private bool gotPing;
    private float checkPing;

    private void OnEnable()
    {
        regionNameTxt.text = I2.Loc.LocalizationManager.GetTranslation(regionName);
        // Starting at 0.5 makes the first Update pass the threshold, so the first check runs
        // without waiting.
        checkPing = 0.5f;
    }

    public void CheckPing()
    {
        Color32 pingCol = goodPingCol;

        // If regions is null or lacks this code, gotPing stays false and the check repeats next
        // interval.
        if(menu.regions != null)
        {
            foreach (var item in menu.regions)
            {
                var thisRegion = item;
                if(thisRegion.RegionCode == regionCode)
                {
                    // Bands: 101 and up is bad, 51 to 100 medium, below 51 good; for example a
                    // ping of 75 gets medPingCol.
                    if(thisRegion.RegionPing >= 101)
                    {
                        pingCol = badPingCol;
                    }
                    else if (thisRegion.RegionPing >= 51)
                    {
                        pingCol = medPingCol;
                    }
                    else
                    {
                        pingCol = goodPingCol;
                    }

                    // The color goes into a rich-text tag as a hex RGB string, so its alpha is
                    // dropped.
                    regionPingTxt.text = "Ping: <color=#" + ColorUtility.ToHtmlStringRGB(pingCol) + ">" + thisRegion.RegionPing.ToString() + "</color>";
                    // Polling stops here, and OnEnable does not reset gotPing, so later enables
                    // keep the first ping shown.
                    gotPing = true;
                    break;
                }
            }
        }
    }

    private void Update()
    {
        if(gotPing == false)
        {
            checkPing += Time.deltaTime;
            if(checkPing > 0.5f)
            {
                checkPing = 0;

                CheckPing();
            }
        }
    }

    #endregion
}

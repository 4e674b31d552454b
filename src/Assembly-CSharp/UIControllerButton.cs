/*
 * Lets a gamepad press click the Button on this object, and shows the button prompt image only
 * while a controller is in use.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class UIControllerButton : MonoBehaviour
{
    private GameSettings gameSettings;
    public Image uiButton;
    public string confirmButton = "A Button";
    public bool holdDown;

    private float checkTimer;
    private Rewired.Player rewiredPlayer;

    private void OnEnable()
    {
        gameSettings = GameSettings.Instance;
        rewiredPlayer = ReInput.players.GetPlayer(0);
        
        if(uiButton != null)
        {
            uiButton.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (uiButton != null)
        {
            uiButton.gameObject.SetActive(gameSettings.usingController);
        }

        // && binds tighter than ||. Without holdDown, a single press fires; with holdDown, the
        // click fires once the button has been held for 0.1 seconds.
        if (rewiredPlayer.GetButtonDown(confirmButton) && !holdDown || holdDown && rewiredPlayer.GetButtonTimedPressDown(confirmButton, 0.1f))
        {
            if (gameSettings.usingController)
            {
                // The click is invoked only when a Button component is present and interactable.
                if (GetComponent<Button>())
                {
                    if (GetComponent<Button>().interactable)
                    {
                        GetComponent<Button>().onClick.Invoke();
                    }
                }
            }
        }
    }
}

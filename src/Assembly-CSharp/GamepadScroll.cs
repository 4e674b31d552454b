/*
 * While a controller is in use, moves the attached Scrollbar by the right stick's vertical axis at
 * up to three units of its 0–1 range per unscaled second, so scrolling still works when time is
 * paused.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class GamepadScroll : MonoBehaviour
{
    private GameSettings gameSettings;
    private Rewired.Player rewiredPlayer;
    private Scrollbar scrollbar;

    private void Start()
    {
        gameSettings = GameSettings.Instance;
        rewiredPlayer = ReInput.players.GetPlayer(0);
        scrollbar = GetComponent<Scrollbar>();
    }

    void Update()
    {
        if (gameSettings.usingController)
        {
            float axisY = rewiredPlayer.GetAxis("Right Joystick Y") * Time.unscaledDeltaTime * 3f;
            scrollbar.value = Mathf.Clamp(scrollbar.value + axisY, 0f, 1f);
        }
    }
}

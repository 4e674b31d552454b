/*
 * Shows the cursor canvas each frame only while the cursor is switched on, the game settings
 * report a controller in use and controller input is not disabled; the static Instance points to
 * whichever object ran Awake last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UICursorManager : MonoBehaviour
{
    static UICursorManager _instance;
    public GameObject cursorCanvas;
    public UICursorController cursorController;
    public bool cursorActive = false;
    public bool activateOnStart = false;
    GameSettings gameSettings;

    void Awake()
    {
        _instance = this;
    }

    private IEnumerator Start()
    {
        // Turns off the EventSystem's built-in navigation events, so stick input does not move the
        // selection alongside the cursor.
        EventSystem.current.sendNavigationEvents = false;

        gameSettings = GameSettings.Instance;

        if (activateOnStart)
        {
            yield return new WaitForEndOfFrame();

            ActivateUICursor();
        }
    }

    public static UICursorManager Instance => _instance;

    /// <summary>
    /// Only sets the flag; the canvas appears on the next Update if the controller conditions hold.
    /// </summary>
    public void ActivateUICursor()
    {
        cursorActive = true;
    }

    public void DeactivateUICursor()
    {
        cursorCanvas.gameObject.SetActive(false);
        cursorActive = false;
    }

    private void Update()
    {
        if(cursorActive && gameSettings.usingController && !gameSettings.gameSettingsData.disableController)
        {
            cursorCanvas.gameObject.SetActive(true);
        }
        else
        {
            cursorCanvas.gameObject.SetActive(false);
        }
    }
}

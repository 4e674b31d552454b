/*
 * Shows a tooltip through a UIHoverFollow while the pointer or a cursor is over a button. It picks
 * the locked or unlocked text from the button's interactable state. Pointer events and the public
 * OnCursorEnter and OnCursorExit calls share the same show and hide paths, and disabling the
 * component hides the tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonInformation : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{ 
    public UIHoverFollow hoverUI;

    public Button button;
    public bool translate = true;

    public string textOnLocked;
    public string textOnUnlocked;

    void Start()
    {
        // Falls back to a Button on the same object when none is assigned.
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        if (hoverUI == null)
        {
            Debug.LogWarning("UIHoverFollow is not assigned in ButtonInformation!");
        }
    }

    // Called when the pointer enters the button's area
    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHoverText();
    }

    // Called when the pointer exits the button's area
    public void OnPointerExit(PointerEventData eventData)
    {
        HideHoverText();
    }

    public void OnCursorEnter()
    {
        ShowHoverText();
    }

    public void OnCursorExit()
    {
        HideHoverText();
    }

    private void ShowHoverText()
    {
        if (hoverUI == null) return;

        // If the text for the current state is empty, nothing is shown, so a button can have a
        // tooltip only when locked or only when unlocked.
        if (button.interactable && !string.IsNullOrEmpty(textOnUnlocked))
        {
            hoverUI.Activate(true);
            hoverUI.SetText(textOnUnlocked, translate);
        }
        else if (!button.interactable && !string.IsNullOrEmpty(textOnLocked))
        {
            hoverUI.Activate(true);
            hoverUI.SetText(textOnLocked, translate);
        }
    }

    private void HideHoverText()
    {
        if (hoverUI != null)
        {
            hoverUI.Activate(false);
        }
    }

    private void OnDisable()
    {
        if (hoverUI != null)
        {
            hoverUI.Activate(false);
        }
    }
}

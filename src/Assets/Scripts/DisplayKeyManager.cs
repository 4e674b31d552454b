/*
 * Turns input action names into short labels for on-screen prompts, based on the device currently
 * in use. GetAndReturnKey looks up the first Rewired element bound to an action for player 0. It
 * checks the keyboard map and then the mouse map, or the first joystick's map when a controller is
 * in use, and falls back to a localized unassigned label. ReplacePromptsWithKeys feeds
 * placeholders through that lookup, and RemoveBrackets strips the square brackets around
 * sprite-based labels.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;

public class DisplayKeyManager
{
    public static string GetAndReturnKey(string key)
    {
        string keyToDisplay = "";

        try
        {
            Player player = ReInput.players.GetPlayer(0);
            string actionElementMapToString = "";

            // A keyboard binding wins; the mouse map is read only when the keyboard has no binding
            // for this action.
            if (!GameSettings.Instance.usingController)
            {
                //Read current keymap 

                ActionElementMap aem = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default").GetFirstElementMapWithAction(key, true);

                if (aem != null)
                    actionElementMapToString = aem.elementIdentifierName;

                if (string.IsNullOrEmpty(actionElementMapToString))
                {
                    ActionElementMap aem2 = player.controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default").GetFirstElementMapWithAction(key, true);

                    if (aem2 != null)
                        actionElementMapToString = aem2.elementIdentifierName;
                }
            }
            else
            {
                // Only the first connected joystick is checked; with none attached, the label
                // falls through to unassigned.
                Joystick controller = player.controllers.Joysticks.Count > 0 ? player.controllers.Joysticks[0] : null;

                if (controller != null)
                {
                    ActionElementMap aem = player.controllers.maps.GetMap(ControllerType.Joystick, controller.id, "Default", "Default").GetFirstElementMapWithAction(key, true);

                    if (aem != null)
                        actionElementMapToString = aem.elementIdentifierName;
                }
            }

            if (string.IsNullOrEmpty(actionElementMapToString))
                actionElementMapToString = I2.Loc.LocalizationManager.GetTranslation("unassigned");

            keyToDisplay = actionElementMapToString;

            // Mouse button names become sprite tags, which RemoveBrackets later detects.
            if (keyToDisplay == "Escape")
                keyToDisplay = "Esc";
            else if (keyToDisplay == "Left Mouse Button")
                keyToDisplay = "<sprite=1>";
            else if (keyToDisplay == "Right Mouse Button")
                keyToDisplay = "<sprite=2>";
            else if (keyToDisplay == "Mouse Button 3")
                keyToDisplay = "<sprite=3>";
        }

        catch
        {

        }

        // If anything in the lookup throws before a label is assigned, the exception is swallowed
        // and the initial empty value is returned.
        return keyToDisplay;
    }

    public static string RemoveBrackets(string s, bool force = false)
    {
        string returnValue = s;

        // Brackets are removed only around sprite labels, unless force is set. Example:
        // "[<sprite=1>] Open" becomes "<sprite=1>Open", because a closing bracket followed by a
        // space is removed together with the space.
        if (returnValue.Contains("<sprite=1>") || returnValue.Contains("<sprite=2>") || returnValue.Contains("<sprite=3>") || force)
        {
            returnValue = returnValue.Replace("[", "");
            returnValue = returnValue.Replace("] ", "");
            returnValue = returnValue.Replace("]", "");
        }

        return returnValue;
    }

    public static string ReplacePromptsWithKeys(string txt, List<MinigameKey> keys)
    {
        string returnValue = txt;

        // Replacements run in list order on the accumulated text, so later keys also match text
        // produced by earlier ones, and every occurrence of a placeholder is replaced.
        foreach (MinigameKey key in keys)
        {
            string newString = returnValue;

            if(newString.Contains(key.key))
                newString = newString.Replace(key.key, GetAndReturnKey(key.keyToReplaceWith));

            returnValue = newString;
        }

        return returnValue;
    }

}

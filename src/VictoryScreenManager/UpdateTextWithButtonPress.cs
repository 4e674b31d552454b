using UnityEngine;
using TMPro;
using Rewired;

public class UpdateTextWithButtonPress : MonoBehaviour
{
    // Reference to the TextMeshProUGUI in the canvas

    public TextMeshProUGUI displayText;
    Player player;
    void Start()
    {
        player = ReInput.players.GetPlayer(0);

        if (displayText == null)
        {
            Debug.LogError("Display Text is not assigned in the Inspector!");
            return;
        }

        // Initialize the display text
        displayText.text = "Press a button...";
    }

    void Update()
    {
        // Access all InputActions from Rewired

        foreach (InputAction action in ReInput.mapping.Actions)
        {
            // Check the state of each action

            if(player.GetButtonDown(action.id))
            {
                displayText.text = action.descriptiveName;

                break;
            }
        }
    }
}

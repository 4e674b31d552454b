/*
 * Fills in a marker's time and number labels and tints its sprite according to the kind of
 * behaviour.
 */
using TMPro;
using UnityEngine;

public class RoutineMarker : MonoBehaviour
{
    public TextMeshPro timeTxt;
    public TextMeshPro nrTxt;
    public string locationName;
    public SpriteRenderer mainSprite;
    public Color32 colorSleep;
    public Color32 colorOutside;
    public Color32 colorBad;

    private void Start()
    {

    }
    public void Display(int nr, string time, NPC_Behaviour behaviour)
    {
        timeTxt.text = time;
        nrTxt.text = nr.ToString();
        locationName = behaviour.location_name;
        // Sleep takes priority over sidewalkStroll, and any other behaviour gets colorBad.
        if (behaviour.sleep)
        {
            mainSprite.color = colorSleep;
        }
        else if (behaviour.sidewalkStroll)
        {
            mainSprite.color = colorOutside;
        }
        else
        {
            mainSprite.color = colorBad;
        }
    }

    private void Update()
    {
        
    }
}

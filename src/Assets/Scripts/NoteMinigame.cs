/*
 * Shows a note up close. BeginMinigame fills the text from the Note's translated content and, when
 * the note is flagged, appends the codes of its linked keypad, dial safe and electronic safe.
 * Update eases the camera zoom and removes the view when the player dies or presses a close input.
 */
using UnityEngine;
using TMPro;
using I2.Loc;

public class NoteMinigame : MonoBehaviour
{
    public Transform note;
    public Camera mainCam;
    public TextMeshProUGUI mainTxt;
    Note assignedNote;
    FPP_Player player;
    public float eulerAnglesX;
    public float eulerAnglesY;

    public void BeginMinigame(FPP_Player playerr, GameObject noteObj)
    {
        // Starts at 65 so that Update's lerp toward 60 produces a short zoom-in.
        mainCam.fieldOfView = 65;
        player = playerr;
        assignedNote = noteObj.GetComponent<Note>();
        eulerAnglesX = 0;
        eulerAnglesY = 0;
        // An empty key skips the translation lookup and leaves the text blank.
        if(assignedNote.noteContent != "")
        {
            mainTxt.text = LocalizationManager.GetTranslation(assignedNote.noteContent);
        }
        else
        {
            mainTxt.text = "";
        }
        if(assignedNote.containKeypadCode)
        {
            // The newline is added only after real content, so a code-only note does not start
            // with a blank line.
            if(assignedNote.noteContent != "")
            {
                mainTxt.text += "\n";
            }
            if(assignedNote.assignedKeypad != null)
            {
                mainTxt.text += assignedNote.assignedKeypad.code;
            }
            if(assignedNote.assignedSafe != null)
            {
                // Dial values are joined with dashes: values 12, 5 and 30 show as "12-5-30".
                for(int i = 0; i < assignedNote.assignedSafe.values.Count; i++)
                {
                    mainTxt.text += assignedNote.assignedSafe.values[i].ToString();
                    if(i < assignedNote.assignedSafe.values.Count-1)
                    {
                        mainTxt.text += "-";
                    }
                }
            }
            if(assignedNote.assignedElectronicSafe != null)
            {
                // If several targets are linked, their codes are appended one after another with
                // no separator.
                mainTxt.text += assignedNote.assignedElectronicSafe.code;
            }
        }
    }

    void Update()
    {
        mainCam.fieldOfView = Mathf.Lerp(mainCam.fieldOfView, 60, Time.deltaTime * 5);
        if(player.isDead)
        {
            // On death the view is destroyed without calling QuitMinigame, so BlockPlayerMinigame
            // is not called on this path.
            Destroy(gameObject);
            return;
        }
        
        // Closes on Escape or B Button through the player's Rewired input, or on the Tab key read
        // directly.
        if(player.rewiredPlayer.GetButtonDown("Escape") || player.rewiredPlayer.GetButtonDown("B Button") || Input.GetKeyDown(KeyCode.Tab))
        {
            QuitMinigame();
        }
    }

    public void QuitMinigame()
    {
        // Calls the player's BlockPlayerMinigame with false, false and 0.2 before the object
        // destroys itself.
        player.BlockPlayerMinigame(false, false, 0.2f);
        Destroy(gameObject);
    }
}

/*
 * Scene data for a readable note: a localization key for its text, plus optional links to a keypad
 * or safe whose code NoteMinigame appends.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [Header("Normal note")]
    public string noteContent;
    [Header("Keypad")]
    public bool containKeypadCode;
    public Keypad assignedKeypad;
    public Safe assignedSafe;
    public ElectronicSafe assignedElectronicSafe;
}

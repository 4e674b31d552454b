/*
 * One voice line: localization key, audio clip and subtitle panel height.
 */
using UnityEngine;

[System.Serializable]
public class VA_Sequence
{
    public string toSay;

    public AudioClip voiceClip;
    public float rectPositionY = 70;
}

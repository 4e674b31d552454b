/*
 * Holds per-element cursor placement settings that UIControllerButtons.Check reads.
 */
using UnityEngine;

public class UICursorOffset : MonoBehaviour
{
    public Vector2 offset;
    public bool offsetIsTextWidth;
    public float offsetExtra;
}

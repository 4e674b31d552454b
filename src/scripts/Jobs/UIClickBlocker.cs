/*
 * Exposes a flag, on by default, that BlockInteract returns to callers.
 */
using UnityEngine;

public class UIClickBlocker : MonoBehaviour
{
    public bool blockInteraction = true;
    public bool BlockInteract() { return blockInteraction; }
}

/*
 * Only stores a reference to an FPP_Player and has no behaviour of its own.
 */
using UnityEngine;

public class PlayerPosessionCollider : MonoBehaviour
{
    public FPP_Player player;
}

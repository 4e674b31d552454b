/*
 * Moves one hotwire cable between a resting spot and a hole. AssignHole snaps the cable half a
 * unit above the hole's target, records that spot as its return position, applies the material the
 * hole asks for, and lets Update ease it down. UnassignHole restores the normal material and eases
 * the cable back to the recorded spot.
 */
using UnityEngine;

public class HotwireCable : MonoBehaviour
{
    public HotwireHole assignedHole;
    MeshRenderer renderer;
    public Material normalMat;
    public Material transparentMat;

    void Start()
    {
        renderer = GetComponent<MeshRenderer>();
    }

    bool moveTo;
    bool moveAway;
    Vector3 moveAwayPos;
    public void AssignHole(HotwireHole hole)
    {
        assignedHole = hole;
        transform.position = hole.cableMovePos.position + new Vector3(0f, 0.5f, 0f);
        moveAwayPos = transform.position;

        if (assignedHole.transparentCable == true)
            renderer.material = transparentMat;
        else
            renderer.material = normalMat;

        moveTo = true;
        moveAway = false;
    }

    public void UnassignHole()
    {
        if (assignedHole != null)
        {
            assignedHole = null;
            renderer.material = normalMat;

            moveTo = false;
            moveAway = true;
        }
    }

    void Update()
    {
        if (moveTo == true && assignedHole != null)
        {
            // Lerping by deltaTime*3 closes a fixed share of the remaining gap each frame, so the
            // cable slows as it nears the target.
            transform.position = Vector3.Lerp(transform.position, assignedHole.cableMovePos.position, Time.deltaTime * 3f);
        }

        if (moveAway == true)
        {
            transform.position = Vector3.Lerp(transform.position, moveAwayPos, Time.deltaTime * 5f);
        }
    }
}

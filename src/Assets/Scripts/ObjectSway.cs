/*
 * Tilts the object each frame by the raw mouse movement, clamped and smoothed, and eases it back
 * to rest while the cursor is visible.
 */
using UnityEngine;

public class ObjectSway : MonoBehaviour
{
    public FPP_Player player;
    [Header("Sway Settings")]
    public float smooth = 5.0f;
    /// <summary>
    /// Scales the raw mouse delta before clamping, so large values reach the ±5 limit sooner.
    /// </summary>
    public float multiplier = 1.0f;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float mouseX = Input.GetAxisRaw("Mouse X") * multiplier;
        float mouseY = Input.GetAxisRaw("Mouse Y") * multiplier;
        // Clamps each axis to ±5 degrees so a fast flick cannot spin the object.
        if(mouseX > 5)
        {
            mouseX = 5;
        }
        if(mouseX < -5)
        {
            mouseX = -5;
        }

        if(mouseY > 5)
        {
            mouseY = 5;
        }
        if(mouseY < -5)
        {
            mouseY = -5;
        }

        // Vertical movement pitches around the local right axis with its sign inverted; horizontal
        // movement yaws around up.
        Quaternion rotationX = Quaternion.AngleAxis(-mouseY, Vector3.right);
        Quaternion rotationY = Quaternion.AngleAxis(mouseX, Vector3.up);

        Quaternion targetRotation = rotationX * rotationY;

        if(Cursor.visible)
        {
            // While the cursor is visible, the target is the rest rotation.
            targetRotation = Quaternion.Euler(0,0,0);
        }

        // Moves a fraction smooth times deltaTime of the way each frame: at 5 and 60 fps, about 8%
        // of the remaining angle.
        transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, smooth * Time.deltaTime);
    }
}

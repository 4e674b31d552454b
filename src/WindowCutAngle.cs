/*
 * One stroke of the window-cutting minigame. While it is active, holding Use and moving the mouse
 * in an allowed direction drags a target point from startPoint towards endPoint, and the knife
 * follows that target. Strokes are chained through nextAngle. Reaching the end deactivates this
 * stroke and activates the next one; the last stroke calls WindowMinigame.Success.
 */
using Rewired;
using UnityEngine;

public class WindowCutAngle : MonoBehaviour
{
    public bool isActive;

    public bool positiveX;

    public bool negativeX;

    public bool positiveY;

    public bool negativeY;

    private float delayWork;

    public Transform startPoint;

    public Transform endPoint;

    public Transform camPosition;

    private float lerpSpeed;

    private Vector3 currentPos;

    private Quaternion currentRot;

    public Transform knife;

    public Transform camera;

    public WindowCutAngle nextAngle;

    public WindowMinigame windowMinigame;

    private Player rewiredPlayer;

    private void Start()
    {
        currentPos = startPoint.position;
        currentRot = startPoint.rotation;
        rewiredPlayer = ReInput.players.GetPlayer(0);
    }

    public void TryMove()
    {
        float axis = rewiredPlayer.GetAxis("Mouse X") * 1.5f;
        float axis2 = rewiredPlayer.GetAxis("Mouse Y") * 1.5f;
        bool flag = false;
        float num = 0f;
        // If several allowed directions move at once, the last matching check sets the speed.
        // Movement against every allowed direction leaves flag false, so the target stays where it
        // is.
        if (positiveX && axis > 0f)
        {
            flag = true;
            num = Mathf.Abs(axis);
        }
        if (negativeX && axis < 0f)
        {
            flag = true;
            num = Mathf.Abs(axis);
        }
        if (positiveY && axis2 > 0f)
        {
            flag = true;
            num = Mathf.Abs(axis2);
        }
        if (negativeY && axis2 < 0f)
        {
            flag = true;
            num = Mathf.Abs(axis2);
        }
        windowMinigame.currentAxisPower = num;
        // Example: a Mouse X of 0.4 becomes 0.6, so the target advances 0.6 units per second and
        // the knife follows at up to (3 + 0.6) × 0.75 = 2.7 units per second.
        lerpSpeed = 3f + num;
        if (flag)
        {
            currentPos = Vector3.MoveTowards(currentPos, endPoint.position, num * Time.deltaTime);
        }
        CheckIfAtEnd();
    }

    public void CheckIfAtEnd()
    {
        // Completion checks the knife's position, not the target's, so a stroke finishes only
        // after the knife has caught up with endPoint.
        if (knife.position == endPoint.position)
        {
            isActive = false;
            windowMinigame.sfx.PlayOneShot(windowMinigame.goodClickClip);
            if (nextAngle != null)
            {
                nextAngle.isActive = true;
            }
            else
            {
                windowMinigame.Success();
            }
        }
    }

    private void Update()
    {
        if (isActive)
        {
            delayWork += Time.deltaTime;
            knife.transform.position = Vector3.MoveTowards(knife.transform.position, currentPos, Time.deltaTime * lerpSpeed * 0.75f);
            knife.transform.rotation = Quaternion.Lerp(knife.transform.rotation, currentRot, Time.deltaTime * lerpSpeed * 5f);
            camera.transform.position = Vector3.Lerp(camera.transform.position, camPosition.position, Time.deltaTime * 5f);
            camera.transform.rotation = Quaternion.Lerp(camera.transform.rotation, camPosition.rotation, Time.deltaTime * 5f);
            // delayWork is never reset, so input is ignored only during the first half-second
            // after activation.
            if (rewiredPlayer.GetButton("Use") && delayWork > 0.5f)
            {
                TryMove();
            }
            else
            {
                lerpSpeed = 2f;
            }
        }
    }
}

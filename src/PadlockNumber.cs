/*
 * One wheel of the padlock minigame. While active it is highlighted, and A or D turns it down or
 * up. It eases smoothly to its new angle.
 */
using HighlightPlus;
using UnityEngine;

public class PadlockNumber : MonoBehaviour
{
    public HighlightEffect highlight;

    public bool isActive;
    [HideInInspector]
    public PadlockMinigame minigame;

    private int currentNumber;

    public int actualNumber;

    private float yRot;

    private void Start()
    {
        highlight = base.gameObject.GetComponent<HighlightEffect>();
        // currentNumber runs from 0 to 8, while actualNumber is the shown digit from 1 to 9, so a
        // new wheel shows 1.
        actualNumber = currentNumber + 1;
    }

    public void NextNumber()
    {
        currentNumber++;
        if (currentNumber >= 9)
        {
            currentNumber = 0;
        }
        minigame.sfx.PlayOneShot(minigame.clickClip);
        actualNumber = currentNumber + 1;
        // Nine steps of 40 degrees make a full turn, so wrapping from 9 back to 1 keeps the wheel
        // face aligned.
        yRot += 40f;
        // Each change restarts the minigame's half-second wait before the code is compared.
        minigame.RecheckIfCorrect();
    }

    public void PrevNumber()
    {
        currentNumber--;
        if (currentNumber < 0)
        {
            currentNumber = 8;
        }
        minigame.sfx.PlayOneShot(minigame.clickClip);
        actualNumber = currentNumber + 1;
        yRot -= 40f;
        minigame.RecheckIfCorrect();
    }

    private void Update()
    {
        base.transform.localRotation = Quaternion.Lerp(base.transform.localRotation, Quaternion.Euler(-90f, yRot, 0f), Time.deltaTime * 5f);
        if (isActive)
        {
            highlight.highlighted = true;
            if (Input.GetKeyDown(KeyCode.D))
            {
                NextNumber();
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                PrevNumber();
            }
        }
        else
        {
            highlight.highlighted = false;
        }
    }
}

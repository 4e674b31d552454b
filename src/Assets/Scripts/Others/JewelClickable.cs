/*
 * Forwards clicks to its JewelryMinigame and can swap its image to the jewel sprite, marking
 * itself as the jewel.
 */
using UnityEngine;
using UnityEngine.UI;

public class JewelClickable : MonoBehaviour
{
    public bool isJewel;
    public bool isClicked;

    public JewelryMinigame minigame;
    public Animation anim;
    public Image clickedImg;
    public Sprite fakeSprite;
    public Sprite jewelSprite;

    void Start()
    {
        
    }

    public void Click()
    {
        // Passes itself so the minigame can read its fields, such as isJewel.
        minigame.ClickedButton(this);
    }

    public void SetAsJewel()
    {
        clickedImg.sprite = jewelSprite;
        isJewel = true;
    }

    void Update()
    {
        
    }
}

/*
 * Animates one reel of a slot display. While moving is set, each icon slides down 15 units per
 * step. When an icon passes -150, it jumps back to 150 and shows the next sprite in the order set
 * by RPC_SetIndexes. The reel stops with a click once currentSpriteIndex goes past the number of
 * indexes.
 */
using Fusion;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MachineSlot : NetworkBehaviour
{
    public List<Image> icons;
    public List<Sprite> slotSprites;
    public List<int> spriteIndexes;
    public int currentSpriteIndex = 0;
    public AudioSource sfx;
    public AudioClip clickClip;

    public bool moving = false;
    float moveTimer = 0f;

    private void Start()
    {
        
    }

    [Rpc]
    public void RPC_SetIndexes(int[] indexes)
    {
        if(spriteIndexes.Count > 0)
        {
            spriteIndexes.Clear();
        }
        foreach(int i in indexes)
        {
            spriteIndexes.Add(i);
        }
    }

    private void Update()
    {
        if (moving)
        {
            moveTimer += Time.deltaTime;

            if(moveTimer >= 0.005f)
            {
                // The timer is reset rather than reduced, so at most one step happens per frame.
                moveTimer = 0;

                foreach(var img in icons)
                {
                    img.rectTransform.anchoredPosition -= new Vector2(0, 15);
                
                    if(img.rectTransform.anchoredPosition.y <= -150f)
                    {
                        img.rectTransform.anchoredPosition = new Vector2(0, 150);
                        // apply new sprite

                        int index = currentSpriteIndex % spriteIndexes.Count;
                        img.sprite = slotSprites[spriteIndexes[index]];

                        currentSpriteIndex++;
                    }
                }

                if(currentSpriteIndex > spriteIndexes.Count)
                {
                    moving = false;
                    // The counter is reset so the next spin starts from the first index.
                    currentSpriteIndex = 0;
                    moveTimer = 0;

                    sfx.PlayOneShot(clickClip, 0.5f);
                }
            }
        }
    }
}

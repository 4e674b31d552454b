using UnityEngine;

public class SetSizeToRect : MonoBehaviour
{
    public RectTransform setMeTo;
    public RectTransform toSet;
    public float extraSizeX;
    public float extraSizeY;
    public bool blockX;
    public bool blockY;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Blocked axes keep their current size. Free axes copy toSet plus the extra, so a width of
        // 200 with 20 extra gives 220.
        float sizeX = setMeTo.sizeDelta.x;
        float sizeY = setMeTo.sizeDelta.y;
        if (blockX == false)
        {
            sizeX = toSet.sizeDelta.x + extraSizeX;
        }
        if (blockY == false)
        {
            sizeY = toSet.sizeDelta.y + extraSizeY;
        }
        setMeTo.sizeDelta = new Vector2(sizeX, sizeY);
    }
}

/*
 * Animates an Image's fillAmount each frame, easing it toward 0 while ActivateSlide(true) is set
 * and back toward 1 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlideImageOnPointer : MonoBehaviour
{
    public Image imageToSlideOff;
    bool slidingOff;

    void Start()
    {
        
    }

    public void ActivateSlide(bool tru)
    {
        slidingOff = tru;
    }

    private void Update()
    {
        if (slidingOff)
        {
            // Each frame closes a fraction of the remaining gap, so the fill eases in and only
            // approaches the target.
            imageToSlideOff.fillAmount = Mathf.Lerp(imageToSlideOff.fillAmount, 0f, Time.deltaTime * 2.5f);
        }
        else
        {
            imageToSlideOff.fillAmount = Mathf.Lerp(imageToSlideOff.fillAmount, 1, Time.deltaTime * 2.5f);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

public class ClickUI : MonoBehaviour
{

    /// <summary>
    /// Locked and unlocked images; this class never toggles them itself.
    /// </summary>
    public Image lockedImg;
    public Image unlockedImg;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

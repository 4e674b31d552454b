/*
 * Presses the Button on the same object from the keyboard: each frame in which the chosen key
 * (Escape by default) goes down invokes its onClick listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonEvent : MonoBehaviour
{
    private Button button;

    public KeyCode key = KeyCode.Escape;

    void Start()
    {
        button = gameObject.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(key))
            button.onClick.Invoke();
    }

}

/*
 * Adds frame time to a private counter and zeroes it after one second; nothing reads the counter
 * or writes the text.
 */
using UnityEngine;
using Fusion;
using UnityEngine.UI;

public class RoomDebug : NetworkBehaviour
{
    public Text text;

    float refreshTxt;

    void Start()
    {

    }

    public void RefreshInfo()
    {


    }


    void Update()
    {
        refreshTxt += Time.deltaTime;
        if(refreshTxt > 1)
        {
            refreshTxt = 0;
        }
    }
}

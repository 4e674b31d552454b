using UnityEngine;
using Fusion;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Rewired;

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

using UnityEngine;
using System.Collections.Generic;
using com.cyborgAssets.inspectorButtonPro;

public class GetStuffFromScene : MonoBehaviour
{
    public Transform holder;

    public List<GameObject> windowShutters;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    [ProButton]
    public void FixBreakableCrates()
    {
    }

    [ProButton]
    public void GetShutters()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

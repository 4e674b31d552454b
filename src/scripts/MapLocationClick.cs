/*
 * Caches the text of its own label at Start and passes itself to PinboardMap.ViewLocationInfo when
 * clicked.
 */
using UnityEngine;
using TMPro;

public class MapLocationClick : MonoBehaviour
{
    public PinboardMap mapScript;
    [HideInInspector]
    public string posessionNumber;
    void Start()
    {
        posessionNumber = GetComponent<TextMeshProUGUI>().text;
    }
    public void Click()
    {
        mapScript.ViewLocationInfo(this);
    }
    void Update()
    {
    }

}

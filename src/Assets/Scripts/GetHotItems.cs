/*
 * Declares GetItems, tagged with ProButton, whose body performs no work.
 */
using UnityEngine;
using com.cyborgAssets.inspectorButtonPro;

public class GetHotItems : MonoBehaviour
{
    [ProButton]
    public void GetItems()
    {

    }
}

using com.cyborgAssets.inspectorButtonPro;
using System.Collections.Generic;
using UnityEngine;

public class HideFlagsUtility : MonoBehaviour
{
    public List<Object> hideFlagsObjects;

    [ProButton]
    public void SetHideFlags()
    {
#if UNITY_EDITOR
        foreach (var i in hideFlagsObjects)
        {
            i.hideFlags = HideFlags.None;
            UnityEditor.EditorUtility.SetDirty(i);
        }

        UnityEditor.AssetDatabase.SaveAssets();
#endif
    }
}

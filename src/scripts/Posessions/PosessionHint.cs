using System;
using UnityEngine;

[Serializable]
public class PosessionHint
{
    public string hintInfo;
}

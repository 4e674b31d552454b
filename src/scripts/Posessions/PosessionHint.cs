/*
 * Serializable holder for one hint's text key, listed for each possession.
 */
using System;

[Serializable]
public class PosessionHint
{
    public string hintInfo;
}

/*
 * One help-page entry: localized name and description keys, key prompts to substitute, and an
 * optional image.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class Tutorial : ScriptableObject
{
    public string tutorialName;
    public string tutorialDesc;
    public List<MinigameKey> promptsToReplace;
    public Sprite tutorialImage;
}

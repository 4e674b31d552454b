/*
 * A named group of help-page tutorials shown under one header.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class TutorialCategory : ScriptableObject
{
    public List<Tutorial> tutorials;
    public string categoryName = "Basics";
}

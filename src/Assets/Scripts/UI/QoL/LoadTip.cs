/*
 * Serializable plain data grouping a tip's two strings, a GameObject and MinigameKey values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LoadTip
{
	public string tipName;

	public string tipDesc;

	public GameObject tipItem;

	public List<MinigameKey> keysToReplace;
}

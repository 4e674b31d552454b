/*
 * Builds an on-screen keyboard by cloning a template key once for each character of allKeys, then
 * routes key clicks into whichever TMP input field is currently assigned. KeyboardKey.Click
 * forwards either its displayed character or a backspace to OnScreenKeyboard. Typing appends at
 * the end of the text and respects the field's character limit. Backspace deletes the character
 * just before the caret.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class KeyboardKey : MonoBehaviour
{
	public OnScreenKeyboard keyboard;
	public TextMeshProUGUI txt;
	public bool isBackspace;
	public void AssignKey(char key)
	{
		txt.text = key.ToString();
	}
	public void Click()
	{
		if (isBackspace)
		{
			keyboard.Backspace();
			return;
		}
		keyboard.PressKey(txt.text);
	}
}

public class OnScreenKeyboard : MonoBehaviour
{
	public TMP_InputField inputField;
	public KeyboardKey key;
	public List<GameObject> lastKeys;
	public string allKeys;
	bool spawned;

	private void Start()
	{
		SpawnKeys();
	}

	private void SpawnKeys()
	{
		if (spawned) return;

		spawned = true;

		for (int i = 0; i < allKeys.Length; i++)
		{
			// Clones share the template's parent and are activated explicitly, so the template
			// itself can stay inactive.
			KeyboardKey newKey = Instantiate(key, key.transform.parent);
			newKey.transform.localScale = key.transform.localScale;
			newKey.gameObject.SetActive(true);
			newKey.AssignKey(allKeys[i]);
		}

		// Moving these objects to the end of the sibling order keeps them after all spawned
		// character keys.
		foreach (GameObject lastKey in lastKeys)
		{
			lastKey.transform.SetAsLastSibling();
		}
	}

	public void AssignInputfield(TMP_InputField field)
	{
		inputField = field;
	}

	public void PressKey(string key)
	{
		if (inputField == null)
		{
			return;
		}
		int characterLimit = inputField.characterLimit;
		// A characterLimit of 0 means no limit.
		if (characterLimit == 0 || inputField.text.Length < characterLimit)
		{
			// Text always goes on the end whatever the caret position, and the caret is then moved
			// to the end.
			inputField.text += key;
			inputField.caretPosition = inputField.text.Length;
		}
	}

	public void Backspace()
	{
		if (inputField == null || string.IsNullOrEmpty(inputField.text))
		{
			return;
		}
		int caretPosition = inputField.caretPosition;
		// With the caret at 0 there is no character before it to delete.
		if (caretPosition > 0)
		{
			inputField.text = inputField.text.Remove(caretPosition - 1, 1);
			inputField.caretPosition = caretPosition - 1;
		}
	}
	public void CloseKeyboard()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Singleton that sets the cursor lock every frame from a flag changed by LockCursor; controller
 * use always locks and hides it.
 */
using UnityEngine;

public class CursorLockManager : MonoBehaviour
{
	//Singleton
	private static CursorLockManager _instance;
	public static CursorLockManager Instance
	{
		get { return _instance; }
	}

	GameSettings gameSettings;

	void Awake()
	{
		// The instance is set in Awake, so other scripts can use it from Start on.
		_instance = this;
	}

	void Start()
	{
		gameSettings = GameSettings.Instance;
	}

	void Update()
	{
		ApplyCursorLock();
	}

	bool shouldLockCursor = true;

	void ApplyCursorLock()
	{
		if (shouldLockCursor || gameSettings.usingController)
		{
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}
	}

	public void LockCursor(bool shouldLock)
	{
		shouldLockCursor = shouldLock;
	}
}

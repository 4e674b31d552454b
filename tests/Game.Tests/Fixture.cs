using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a clean engine and an empty save folder of its own.</summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each test instance gets its own folder under the temp path, so no test sees another's saves.
	/// Dispose deletes it.
	/// </summary>
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The variable is process-wide. This is sound only because the assembly attribute above
		// turns off parallel tests.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Engine.Reset();
		GameScenes.Register();
	}

	protected static void Load(int scene)
	{
		SceneManager.LoadScene(scene);
		// SceneManager.LoadScene finishes in the next frame, so this frame lets the scene come in
		// before the caller looks at it.
		Engine.Frame();
	}

	/// <summary>The player presses a Rewired action for some frames, lets go, and the game runs on.</summary>
	protected static void PressAction(string action, int frames = 1, int after = 1)
	{
		Rewired.ReInput.SetButton(action, true);
		Engine.RunFrames(frames);
		Rewired.ReInput.SetButton(action, false);
		Engine.RunFrames(after);
	}

	/// <summary>A first visit plays the hideout's intro camera: the player skips it with Escape.</summary>
	protected static void SkipHideoutIntro() => GameScenes.SkipHideoutIntro();

	protected static string ActiveScene => SceneManager.GetActiveScene().name;

	protected static WorldManager WM => WorldManager.Instance;

	protected static FPP_Player Player => WM.localPlayer;

	/// <summary>The player stands in front of a thing (on the side its forward points to) and looks at it.</summary>
	protected static void Face(Component target, float distance = 1f)
	{
		Vector3 back = target.transform.forward;
		Engine.RunUntil(() =>
		{
			// Subtracting the camera's local offset puts the camera, not the body's origin, at the
			// given distance. This is set again every frame, for up to 60 frames, until the hub
			// detects the target.
			Player.transform.position = target.transform.position + back * distance - Player.cameraTransform.localPosition;
			Player.transform.rotation = Quaternion.LookRotation(-back);
			Player.cameraTransform.localRotation = Quaternion.identity;
			return Player.currentDetected == target.gameObject;
		}, 60);
		// This fails the test if 60 frames pass without the target being detected.
		Assert.Same(target.gameObject, Player.currentDetected);
	}

	/// <summary>The message that the local player is shown, or has queued, contains the text.</summary>
	protected static bool Said(string text) => Player.messageTxt.text.Contains(text) || Player.queuedMessageList.Exists(m => m.message.Contains(text));

	/// <summary>The local player is shown, or has queued, exactly this message.</summary>
	protected static bool Told(string message) => Player.messageTxt.text == message || Player.queuedMessageList.Exists(m => m.message == message);

	/// <summary>The player's click on a UI element, as the event system delivers it; a frame passes.</summary>
	protected static void PointerClick(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
	{
		ExecuteEvents.ExecuteHierarchy(target, new PointerEventData(EventSystem.current) { button = button }, ExecuteEvents.pointerClickHandler);
		Engine.Frame();
	}

	/// <summary>The left mouse button pressed for a frame and let go.</summary>
	protected static void LeftClick()
	{
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Input.SetMouseButton(0, false);
		Engine.Frame();
	}

	/// <summary>A mouse click on a thing the main camera sees: the pointer over its middle, then the left button pressed and let go.</summary>
	protected static void MouseClick(Component target)
	{
		Camera cam = Camera.main;
		Vector3 at = cam.transform.InverseTransformPoint(target.GetComponent<Collider>().bounds.center);
		// This is the focal length in pixels: half the screen height over tan(fov/2), where fov/2
		// in radians is fov·π/360. Example: 60° on a 1080-pixel screen gives 540 / tan 30° ≈ 935.
		float focal = Screen.height * 0.5f / (float)Math.Tan(cam.fieldOfView * Math.PI / 360.0);
		// This is a pinhole projection of the camera-space point. at.z must be positive, so the
		// thing has to be in front of the camera.
		Input.mousePosition = new Vector3(Screen.width * 0.5f + at.x / at.z * focal, Screen.height * 0.5f + at.y / at.z * focal, 0f);
		LeftClick();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}
}

// The prison scene of a new game: the policeman's cutscene with the debt contract, and a player who holds "Interact" to sign it.
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public static partial class GameScenes
{
	static void BuildPrison()
	{
		BuildSettings();
		PrisonIntro intro = Add<PrisonIntro>("PrisonIntro");
		intro.firstSequence = true;
		intro.gameModes = GameModesPrefab();
		intro.subtitles = BuildSubtitles(intro.gameObject);
		intro.policemanVoices1 = Voices("prison policeman intro");
		intro.policemanVoiceSigned = Voices("prison policeman signed");
		intro.policemanVoiceRefused = Voices("prison policeman refused");
		intro.mainCam = Add<Camera>("Main Camera");
		intro.mainCam.tag = "MainCamera";
		intro.mainCam.gameObject.AddComponent<AudioListener>();
		intro.cameraPosHead = Child("CameraPosHead", intro.gameObject).transform;
		// Both camera marks are world positions: the head mark is 1.6 up, and the clipboard mark
		// is 0.5 lower and 0.4 ahead on z.
		intro.cameraPosHead.position = new Vector3(0f, 1.6f, 0f);
		intro.cameraPosClipboard = Child("CameraPosClipboard", intro.gameObject).transform;
		intro.cameraPosClipboard.position = new Vector3(0f, 1.1f, 0.4f);
		Blanked(intro);
		// The sign prompt starts hidden, so the simulated "Interact" button set up below stays
		// released until something activates the prompt.
		intro.holdToSignObj.SetActive(false);
		intro.holdFillImg.fillAmount = 0f;
		intro.refuseFillImg.fillAmount = 0f;

		// Each call reads the prompt's state through the captured intro, so "Interact" is held
		// exactly while holdToSignObj is active in the hierarchy. It is released when intro
		// compares equal to null.
		s_Player = () => ReInput.SetButton("Interact", intro != null && intro.holdToSignObj.activeInHierarchy);
	}

	static Subtitles BuildSubtitles(GameObject parent)
	{
		Subtitles subtitles = Add<Subtitles>("Subtitles", parent);
		subtitles.refreshLayout = subtitles.gameObject.AddComponent<RefreshLayoutUI>();
		Blanked(subtitles);
		subtitles.soundToPlayAtEnd = null;
		return subtitles;
	}

	/// <summary>
	/// Builds a one-entry list whose text and clip name are the same string. For example,
	/// Voices("prison policeman signed") gives toSay and voiceClip.name both equal to "prison
	/// policeman signed".
	/// </summary>
	static List<VA_Sequence> Voices(string line) => ListOf(new VA_Sequence { toSay = line, voiceClip = new AudioClip { name = line } });
}

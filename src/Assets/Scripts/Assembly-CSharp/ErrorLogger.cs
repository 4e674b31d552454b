/*
 * Survives scene loads and collects three things: warnings, errors and exceptions from Unity's
 * log, a one-time snapshot of system details, and a running average framerate. On quit it writes
 * these to a timestamped text file in an Error Logs folder under the data path, then trims that
 * folder to the newest three logs. ReturnToString builds the same report as a single string,
 * without the blank separator lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ErrorLogger : MonoBehaviour
{
	public float averageFramerate { get; private set; }

	private float frameTimeSum;
	private int frameCount;

	public List<string> output = new List<string>();
	public List<string> systemInfo = new List<string>();

	/// <summary>
	/// Guards the log subscription and the system snapshot, so Start adds each of them only once
	/// per component.
	/// </summary>
	bool initiated;

	private const int MAX_LOG_FILES = 3;
	private const string LOG_FOLDER = "Error Logs";

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		if (!initiated)
		{
			Application.logMessageReceived += HandleLog;
			CollectSystemInfo();
			initiated = true;
		}
	}

	void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}

	private void Update()
	{
		// Averages over every frame since the component began updating, not a recent window; for
		// example, 600 frames over 10 s of unscaled time gives 60 FPS.
		frameCount += 1;
		frameTimeSum += Time.unscaledDeltaTime;

		averageFramerate = frameCount / frameTimeSum;
	}

	void HandleLog(string logString, string stackTrace, LogType type)
	{
		switch (type)
		{
			case LogType.Assert:
				return;
			case LogType.Exception:
				break;
			case LogType.Error:
				break;
			// Plain Log messages return here, while warnings fall through and are recorded.
			default:
				if (type != LogType.Warning)
				{
					return;
				}
				break;
		}
		// The stack trace is appended in brackets to the same entry.
		string str = logString + " [" + stackTrace + "]";
		output.Add(str);
	}

	private void CollectSystemInfo()
	{
		systemInfo.Add("Operating System: " + SystemInfo.operatingSystem);
		systemInfo.Add("Processor: " + SystemInfo.processorType);
		systemInfo.Add($"Processor Count: {SystemInfo.processorCount}");
		systemInfo.Add($"Memory: {SystemInfo.systemMemorySize} MB");
		systemInfo.Add("GPU: " + SystemInfo.graphicsDeviceName);
		systemInfo.Add($"GPU Memory: {SystemInfo.graphicsMemorySize} MB");
		systemInfo.Add("GPU Vendor: " + SystemInfo.graphicsDeviceVendor);
		systemInfo.Add("DirectX Version: " + SystemInfo.graphicsDeviceVersion);
		systemInfo.Add($"Screen Resolution: {Screen.currentResolution}");
		systemInfo.Add("Unity Version: " + Application.unityVersion);
	}

	public string ReturnToString()
	{
		string text = "";

		List<string> combinedOutput = new List<string>
		{
			$"Average Framerate: {averageFramerate:F2} FPS",
			"=== System Information ==="
		};
		combinedOutput.AddRange(systemInfo);
		combinedOutput.Add("=== Error Log ===");
		combinedOutput.AddRange(output);

		foreach (string value in combinedOutput)
		{
			text += value + "\n";
		}

		return text;
	}

	private void OnApplicationQuit()
	{
		string logFolder = Path.Combine(Application.dataPath, LOG_FOLDER);

		// Create the folder if it doesn't exist
		if (!Directory.Exists(logFolder))
		{
			Directory.CreateDirectory(logFolder);
		}

		// The timestamped name matches the Error_Log_*.txt pattern that ManageLogFiles searches
		// for.
		string currentDateAtStartup = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		string fileName = $"Error_Log_{currentDateAtStartup}.txt";
		string filePath = Path.Combine(logFolder, fileName);
		try
		{
			List<string> combinedOutput = new List<string>();
			combinedOutput.Add($"Average Framerate: {averageFramerate:F2} FPS");
			combinedOutput.Add("\n");

			combinedOutput.Add("=== System Information ===");
			combinedOutput.AddRange(systemInfo);
			combinedOutput.Add("\n");

			combinedOutput.Add("=== Error Log ===");
			combinedOutput.AddRange(output);

			// WriteAllLines ends each entry with its own line break, so the "\n" entries produce
			// extra blank lines between sections.
			File.WriteAllLines(filePath, combinedOutput);

			Debug.Log("Error log saved to: " + filePath);

			// Manage log files - keep only the 3 most recent
			ManageLogFiles(logFolder);
		}
		catch (Exception ex)
		{
			// A failure here is only logged, and quitting carries on.
			Debug.LogError("Failed to save error log: " + ex.Message);
		}
	}

	private void ManageLogFiles(string folderPath)
	{
		try
		{
			// Get all error log files and sort by creation date
			var logFiles = Directory.GetFiles(folderPath, "Error_Log_*.txt")
				.Select(f => new FileInfo(f))
				.OrderBy(f => f.CreationTime)
				.ToArray();

			// If we have more than 3 logs, delete the oldest ones
			if (logFiles.Length > MAX_LOG_FILES)
			{
				// The files are sorted oldest first. With 5 logs, for example, 2 are deleted,
				// taken from the front of the array: the two earliest-created.
				int filesToDelete = logFiles.Length - MAX_LOG_FILES;
				var oldFilesToDelete = logFiles.Take(filesToDelete);

				foreach (var file in oldFilesToDelete)
				{
					file.Delete();
					Debug.Log("Deleted old log file: " + file.FullName);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Failed to manage log files: " + ex.Message);
		}
	}
}

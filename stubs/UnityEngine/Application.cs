// Stand-ins for UnityEngine.Application, Debug, Screen, QualitySettings, SystemInfo, Cursor and Resources on this machine.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static int targetFrameRate = -1;

		/// <summary>
		/// These four are fixed here, while Unity reports its own engine version and takes the rest
		/// from the project's player settings.
		/// </summary>
		public static string version => "1.0";

		public static string unityVersion => "2022.3";

		public static string productName => "Game";

		public static string companyName => "DefaultCompany";

		/// <summary>A folder of this machine's user; the environment variable GAME_DATA_PATH points it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", companyName, productName);
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath => AppContext.BaseDirectory;

		/// <summary>The last address given to OpenURL (nothing is opened on this machine).</summary>
		public static string lastOpenedURL { get; private set; }

		public static void OpenURL(string url) => lastOpenedURL = url;

		public static bool isQuitting { get; private set; }

		public static void Quit()
		{
			if (isQuitting) return;
			isQuitting = true;
			// Nothing exits here, unlike Unity, whose player shuts down: only OnApplicationQuit is
			// sent, and later calls do nothing until ResetQuit.
			Engine.Quit();
		}

		internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, Environment.StackTrace, type);

		internal static void ResetQuit() => isQuitting = false;
	}

	public static class Debug
	{
		static void Write(object message, LogType type)
		{
			string text = message?.ToString() ?? "Null";
			if (Engine.EchoLog) Console.Error.WriteLine(type + ": " + text);
			Application.Log(text, type);
		}

		public static void Log(object message) => Write(message, LogType.Log);

		/// <summary>
		/// The context is ignored, while Unity uses it to link the message to that object in the
		/// console.
		/// </summary>
		public static void Log(object message, Object context) => Write(message, LogType.Log);

		public static void LogWarning(object message) => Write(message, LogType.Warning);

		public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);

		public static void LogError(object message) => Write(message, LogType.Error);

		public static void LogError(object message, Object context) => Write(message, LogType.Error);

		public static void LogException(Exception exception) => Write(exception, LogType.Exception);
	}

	public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

	public struct RefreshRate
	{
		public uint numerator;
		public uint denominator;

		public double value => denominator == 0 ? 0 : (double)numerator / denominator;
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public RefreshRate refreshRateRatio;

		public override string ToString() => width + " x " + height + " @ " + refreshRateRatio.value + "Hz";
	}

	public static class Screen
	{
		static readonly Resolution[] s_Resolutions =
		{
			new Resolution { width = 1280, height = 720, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } },
			new Resolution { width = 1920, height = 1080, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } },
		};
		static Resolution s_Current = s_Resolutions[1];

		public static int width => s_Current.width;

		public static int height => s_Current.height;

		/// <summary>
		/// A fixed 96 here; Unity reports the display's own value.
		/// </summary>
		public static float dpi => 96f;

		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

		public static Resolution currentResolution => s_Current;

		public static Resolution[] resolutions => s_Resolutions.ToArray();

		public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
		{
			s_Current = new Resolution { width = width, height = height, refreshRateRatio = preferredRefreshRate };
			fullScreenMode = fullscreenMode;
		}
	}

	public static class QualitySettings
	{
		static int s_Level = 3;

		public static int vSyncCount { get; set; }

		public static float shadowDistance { get; set; } = 150f;

		public static int GetQualityLevel() => s_Level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();

		public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();

		public static int processorCount => Environment.ProcessorCount;

		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

		public static string graphicsDeviceName => "Null Device";

		public static string graphicsDeviceVendor => "None";

		public static string graphicsDeviceVersion => "Null";

		public static int graphicsMemorySize => 0;
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible = true;

		public static CursorLockMode lockState = CursorLockMode.None;
	}

	public static class Resources
	{
		/// <summary>
		/// Looks only in Engine.Resources, not in Resources folders as Unity does.
		/// </summary>
		public static Object Load(string path) => Engine.Resources.TryGetValue(path, out Object o) ? o : null;

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var o = (T)Activator.CreateInstance(typeof(T), true);
			// No Awake or OnEnable is sent here, unlike Unity, which calls both on the new
			// instance.
			SerializedState.FillDefaults(o);
			return o;
		}
	}
}

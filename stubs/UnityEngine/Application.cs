// Stand-in for the Unity engine (UnityEngine): Application, Debug (log callbacks), Time, Screen and device settings, SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static readonly List<LogCallback> s_callbacks = new List<LogCallback>();

		public static void RegisterLogCallback(LogCallback handler) { if (handler != null) s_callbacks.Add(handler); }
		public static event LogCallback logMessageReceived
		{
			add { RegisterLogCallback(value); }
			remove { s_callbacks.Remove(value); }
		}
		public static string loadedLevelName { get { return Engine.s_levelName; } }
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		/// <summary>
		/// Always English here; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// A fixed "1.0"; Unity returns the version set in the project's player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }

		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadScene(name); }
		/// <summary>
		/// Only logs the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit", null);
		}
	}

	public static class Debug
	{
		[ThreadStatic] static bool s_inCallback;
		public static void Log(object message) { Emit(LogType.Log, Text(message), ""); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Emit(LogType.Warning, Text(message), ""); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Emit(LogType.Error, Text(message), ""); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Engine.LogException(e); }
		static string Text(object m) { return m == null ? "Null" : m.ToString(); }

		internal static void Emit(LogType type, string message, string stack)
		{
			string prefix = type == LogType.Log ? "" : type + ": ";
			lock (Application.s_callbacks) Console.Out.WriteLine(prefix + message);
			if (s_inCallback) return;
			s_inCallback = true;
			try
			{
				foreach (Application.LogCallback cb in Application.s_callbacks.ToArray())
					try { cb(message, stack, type); } catch (Exception e) { Console.Out.WriteLine("Exception in log callback: " + e); }
			}
			finally { s_inCallback = false; }
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.Step * Engine.s_timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.Step; } }
		public static float time { get { return (float)Engine.s_time; } }
		public static float realtimeSinceStartup { get { return (float)Engine.s_unscaled; } }
		public static float timeScale { get { return Engine.s_timeScale; } set { Engine.s_timeScale = Math.Max(0f, value); } }
		/// <summary>
		/// Stored only. Engine's frame loop advances by its fixed Step and runs FixedUpdate at most
		/// once a frame, so this value changes nothing, unlike in Unity.
		/// </summary>
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool lockCursor { get; set; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing here; Unity vibrates the device.
		/// </summary>
		public static void Vibrate() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
	}
}

// Namespaces the game only imports; one small type each so the namespace exists.
namespace UnityEngine.Profiling
{
	public static class Profiler { public static void BeginSample(string name) { } public static void EndSample() { } }
}
namespace UnityEngine.Events
{
	public delegate void UnityAction();
}
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour { }
}

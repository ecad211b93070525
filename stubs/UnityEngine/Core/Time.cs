// Stand-in for the engine's Time, Screen, Input, Application, Debug and Handheld (UnityEngine), on the host's simulated clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameTime = 1f / 60f;
		static float _delta;
		internal static bool inFixedStep;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float fixedTime { get; internal set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : _delta; } }
		public static float unscaledDeltaTime { get { return FrameTime; } }

		/// <summary>
		/// The clock moves a fixed 1/60 second per frame, so realtimeSinceStartup counts frames
		/// here rather than wall time as in Unity.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			realtimeSinceStartup += FrameTime;
			_delta = FrameTime * timeScale;
			time += _delta;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 160f;
	}

	public enum KeyCode
	{
		None,
		Escape
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}

		internal static void EndFrame()
		{
			keys.Clear();
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum RuntimePlatform
	{
		WindowsEditor,
		Android,
		IPhonePlayer
	}

	public static class Application
	{
		/// <summary>
		/// These are fixed values here; Unity reports the actual platform and network state.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string loadedLevelName { get { return Engine.loadedLevel; } }

		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}

		public static void Quit()
		{
			Host.Print("[quit]");
			Host.quitRequested = true;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message)
		{
			Host.Print(Convert.ToString(message));
		}

		public static void LogWarning(object message)
		{
			Host.Print("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Host.Print("Error: " + message);
		}

		/// <summary>
		/// Does nothing here; Unity pauses the editor.
		/// </summary>
		public static void Break()
		{
		}
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			Host.Print("[vibrate]");
		}
	}
}

// Stand-in for the Unity engine: Application.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>
		/// These are fixed here; in Unity both depend on running in the editor or in play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => false;
		static string _persistentDataPath = DefaultDataPath();

		// As in Unity, the folder exists whenever the game asks for it.
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
			// Unity's persistentDataPath is read-only.
			set { _persistentDataPath = value; }
		}

		static string DefaultDataPath()
		{
			string env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
			if (!string.IsNullOrEmpty(env)) return env;
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CarMergeGame");
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			var handlers = logMessageReceived;
			if (handlers == null) return;
			foreach (LogCallback h in handlers.GetInvocationList())
			{
				try { h(condition, stackTrace, type); }
				catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}
	}
}

// Stand-in for the Unity engine: Debug and its logger, writing to standard error and raising Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public class Logger
	{
		public LogType filterLogType = LogType.Log;

		internal bool IsLogTypeAllowed(LogType type)
			=> (type == LogType.Exception || filterLogType == LogType.Exception || type <= filterLogType);
	}

	public static class Debug
	{
		public static Logger logger { get; } = new Logger();

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => LogException(exception, null);
		/// <summary>
		/// The context is ignored here; in Unity it marks the object to highlight in the Editor
		/// when the message is selected.
		/// </summary>
		public static void LogException(Exception exception, Object context)
		{
			if (!logger.IsLogTypeAllowed(LogType.Exception)) return;
			string condition = exception.GetType().Name + ": " + exception.Message;
			Console.Error.WriteLine(exception.ToString());
			Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(LogType type, object message)
		{
			if (!logger.IsLogTypeAllowed(type)) return;
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, "", type);
		}
	}
}

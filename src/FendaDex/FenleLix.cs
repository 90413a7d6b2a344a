/*
 * Logs debug messages in editor or development builds to the Unity console and to an in-memory
 * history of the latest 1000 formatted entries, refreshing FenleLixUI after each entry. Errors go
 * to the console and history in every build; warnings reach them only in debug builds. Both are
 * also sent to Crashlytics as custom exceptions in every build, with a stack trace taken from
 * Environment.StackTrace. The history buffer is created on the first entry, and ClearLogHistory
 * replaces it with an empty one.
 */
using System;
using System.Collections.Generic;
using Fabric.Crashlytics;
using FendaDex.DataStructures;
using UnityEngine;
using static FendaDex.Extensions;

namespace FendaDex
{
	public static class FenleLix
	{
		/// <summary>
		/// Skips FenleLix's own frame so the reported stack starts at the caller.
		/// </summary>
		private const int STACK_TRACE_BASE_IGNORE_LEVEL = 1; // Base Stack Trace trim level when getting the stack trace.
		private const int LOG_HISTORY_CAPACITY = 1000;
		private const string LOG_TEMPLATE_STRING = "<color={0}>[{2}] {1} </color>";

		#region Members
		// Circular buffer to log history.
		private static CircularBuffer<string> logHistory;
		#endregion

		#region Public Accessors
		public static bool IsDebug	
		{
			get
			{
				return Utils.IsUnityEditor || Utils.IsDevelopmentBuild;
			}
		}

		internal static int LogCount
		{
			get
			{
				return logHistory.Count;
			}
		}
		#endregion

		#region Debug Methods

		#region Logging
		public static void Log(params object[] objs)
		{
			if (!FenleLix.IsDebug)
			{
				return;
			}

			// The shared Utils.STRING_BUILDER is cleared before reuse. Objects are joined with no
			// separator, so Log("hp ", 5) produces "hp 5".
			Utils.STRING_BUILDER.Clear();
			for (int i = 0; i < objs.Length; i++)
			{
				Utils.STRING_BUILDER.Append(objs[i]);
			}
			// The argument is a string, so this call goes to the Log(string) overload rather than
			// back into the params overload.
			Log(Utils.STRING_BUILDER.ToString());
		}

		public static void Log(string str)
		{
			if (!IsDebug)
			{
				return;
			}

			Debug.Log(str);
			AddLogEntry(str);
		}

		public static void LogColor(string str, string hexColor)
		{
			if (!IsDebug)
			{
				return;
			}

			Debug.Log(str);
			AddLogEntry(str, hexColor);
		}

		public static void LogError(string str, int ignoreStackLevel = 0)
		{
			// The stack is captured before anything else is logged. A wrapper can pass
			// ignoreStackLevel to skip its own frames.
			string stack = GetStackTrace(ignoreStackLevel + STACK_TRACE_BASE_IGNORE_LEVEL);
			
			Debug.LogError(str);
			AddLogEntry(str, hexColor: "#ff0000ff");
			RecordCustomException("ERROR", str, stack);
		}

		public static void LogWarning(string str, int ignoreStackLevel = 0)
		{
			string stack = GetStackTrace(ignoreStackLevel + STACK_TRACE_BASE_IGNORE_LEVEL);
			
			// In release builds a warning reaches only Crashlytics.
			if (IsDebug)
			{
				Debug.LogWarning(str);
				AddLogEntry(str, hexColor: "#ffa500ff");
			}

			RecordCustomException("WARNING", str, stack);
		}

		public static void Assert(bool condition, string str = "Assertion Failed!", int ignoreStackLevel = 0)
		{
			if (!condition)
			{
				// The level is raised by one more, so Assert's own frame is skipped as well.
				LogError(str, ignoreStackLevel + STACK_TRACE_BASE_IGNORE_LEVEL);
			}
		}
		#endregion

		public static void ClearLogHistory()
		{
			InitLogHistory();
		}

		internal static IEnumerable<string> GetLogHistory(int count)
		{
			if (logHistory == null)
			{
				return null;
			}

			// Returns the newest entries in order. With 1000 entries and count 50 the interval is
			// 950 to 1000; a count larger than the history returns all of it. Before any entry is
			// logged, the result is null.
			return logHistory.GetInterval(Mathf.Max(logHistory.Count - count, 0), logHistory.Count);
		}

		private static string GetStackTrace(int ignoreStackLevel)
		{
			int baseOffset = ignoreStackLevel + 1;
			int desiredStackLevel = baseOffset + 1;

			// Split with a limit of desiredStackLevel + 1 pieces leaves the unsplit remainder in
			// the last piece. For example, ignoreStackLevel 1 gives a limit of 4, so the first
			// three lines are cut off and the rest of the trace is returned.
			string[] splitStringTrace = Environment.StackTrace.Split("\n".ToCharArray(), desiredStackLevel + 1);

			return splitStringTrace.Length > 0 ? splitStringTrace[splitStringTrace.Length - 1] : "Empty Stack";
		}

		private static void RecordCustomException(string type, string str, string stack)
		{
			Crashlytics.RecordCustomException(type, str, stack);
		}

		private static void AddLogEntry(string log, string hexColor = "#ffffffff")
		{
			if (logHistory == null)
			{
				InitLogHistory();
			}
			
			// Produces rich text such as "<color=#ffffffff>[HH:mm:ss] message </color>": {0} is
			// the color, {1} is the message and {2} is the time.
			logHistory.Add(LOG_TEMPLATE_STRING.FormatInvariant(hexColor, log, System.DateTime.Now.ToString("HH:mm:ss")));
			
			FenleLixUI.RefreshLogs();
		}

		private static void InitLogHistory()
		{
			logHistory = new CircularBuffer<string>(LOG_HISTORY_CAPACITY); 
		}

		#endregion
	}
}

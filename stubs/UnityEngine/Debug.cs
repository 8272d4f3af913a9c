// Stand-in for Unity's Debug (UnityEngine): log lines go to standard error with their level.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		// 0 log, 1 warning, 2 error, 3 none (player setting "log": log|warning|error|none)
		internal static int s_minLevel;
		static readonly object s_lock = new object();

		/// <summary>
		/// Always true in this stub, unlike Unity, which gives false in a non-development player
		/// build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		static void Write(int level, string prefix, object message)
		{
			if (level < s_minLevel) return;
			string text = message == null ? "Null" : message.ToString();
			lock (s_lock)
			{
				Console.Error.WriteLine(prefix + text);
			}
		}

		public static void Log(object message) { Write(0, "[Log] ", message); }
		/// <summary>
		/// Context is ignored here; Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(0, "[Log] ", message); }
		public static void LogFormat(string format, params object[] args) { Write(0, "[Log] ", string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(0, "[Log] ", string.Format(format, args)); }
		public static void LogWarning(object message) { Write(1, "[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write(1, "[Warning] ", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(1, "[Warning] ", string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(1, "[Warning] ", string.Format(format, args)); }
		public static void LogError(object message) { Write(2, "[Error] ", message); }
		public static void LogError(object message, Object context) { Write(2, "[Error] ", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(2, "[Error] ", string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write(2, "[Error] ", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(2, "[Exception] ", exception); }
		public static void LogException(Exception exception, Object context) { Write(2, "[Exception] ", exception); }

		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }

		/// <summary>
		/// These draw calls do nothing here; Unity draws the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}

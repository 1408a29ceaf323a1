// Stand-in for Unity's Debug, written for this project (not Unity's code): messages go to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => Console.Out.WriteLine(Text(message));
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.Out.WriteLine(Text(message));
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.Out.WriteLine(Text(message));
		public static void LogError(object message, Object context) => LogError(message);
		/// <summary>The exception and the game's part of its stack (the engine's own frames are left out).</summary>
		public static void LogException(Exception e)
		{
			var lines = new System.Collections.Generic.List<string>();
			foreach (var l in e.ToString().Split('\n')) if (!l.Contains(" UnityEngine.Engine.")) lines.Add(l.TrimEnd('\r'));
			Console.Out.WriteLine(string.Join("\n", lines));
		}
	}
}

// Stand-in for the Unity engine: Debug writes the game's log lines to a sink the host prints.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static Action<string> Sink = Console.WriteLine;

		public static void Log(object message) { Sink(Convert.ToString(message)); }
		public static void LogWarning(object message) { Sink("Warning: " + message); }
		public static void LogError(object message) { Sink("Error: " + message); }
	}
}

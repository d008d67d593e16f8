// The start: does the engine's part for the game's scripts (frames, scene start objects, input in, a text view out).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Usage: Host [--data FOLDER]. FOLDER is Application.persistentDataPath (default ./save). Reads
	/// commands from standard input until quit or the end of input.
	/// </summary>
	public static int Main(string[] args)
	{
		string data = args.Length == 2 && args[0] == "--data" ? args[1] : Path.Combine(System.Environment.CurrentDirectory, "save");
		Directory.CreateDirectory(data);
		Commands.Start(data, Console.Out);
		string line;
		while(!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Commands.Run(line);
		}
		// The engine tells every behaviour before the program ends, as a device does on quit.
		EngineLoop.SendToAll("OnApplicationQuit", null);
		return 0;
	}
}

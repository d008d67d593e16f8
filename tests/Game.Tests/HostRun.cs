using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the program as a player would: the host started in its own process on a data folder,
/// with typed commands on its input; returns everything it printed.
/// </summary>
public static class HostRun
{
	public static string NewDataFolder()
	{
		return Directory.CreateTempSubdirectory("game-data").FullName;
	}

	public static string Run(string dataFolder, params string[] commands)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --data \"" + dataFolder + "\"");
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		start.WorkingDirectory = dataFolder;
		using(Process host = Process.Start(start))
		{
			host.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
			host.StandardInput.Close();
			string errors = null;
			host.ErrorDataReceived += (sender, e) => errors += e.Data;
			host.BeginErrorReadLine();
			// A host that hangs is killed, so the test fails on what it printed instead of waiting.
			System.Threading.Tasks.Task<string> output = host.StandardOutput.ReadToEndAsync();
			if(!host.WaitForExit(120000))
			{
				host.Kill();
			}
			return output.Result + errors;
		}
	}

	/// <summary>The commands that take a player from the start to level n's board (unlocked in the save).</summary>
	public static string[] ToLevel(int level)
	{
		return new[] { "wait 2", "tap Continue", "wait 7", "tap Play", "wait 3", "tap Level" + level, "wait 4", "tap ButtonPlay" };
	}

	/// <summary>What each "screen" command printed, in order.</summary>
	public static string[] Views(string output)
	{
		return output.Split("> screen\n").Skip(1).Select(v => v.Split("\n> ")[0]).ToArray();
	}

	/// <summary>The board grid of a view: one token a cell.</summary>
	public static string[][] Grid(string view)
	{
		string[] lines = view.Split('\n');
		int header = Array.FindIndex(lines, l => l.StartsWith("     0"));
		return lines.Skip(header + 1).TakeWhile(l => !l.StartsWith("hud:"))
			.Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray()).ToArray();
	}

	/// <summary>A new data folder whose save (level 1 unlocked, then what fill gives UserData) is written by UserData itself.</summary>
	public static string DataWithSave(Action<UserData> fill)
	{
		string data = NewDataFolder();
		EngineLoop.Reset(data);
		UserData.Instance.Reset();
		UserData.Instance.lastLevelUnlocked = 1;
		fill(UserData.Instance);
		UserData.Instance.Save(true);
		return data;
	}
}

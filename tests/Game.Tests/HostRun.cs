using System;
using System.Diagnostics;
using System.IO;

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
			string output = host.StandardOutput.ReadToEnd();
			if(!host.WaitForExit(120000))
			{
				host.Kill();
			}
			return output + errors;
		}
	}
}

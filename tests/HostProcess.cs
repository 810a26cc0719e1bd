using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Runs the start (host.dll) as its own process, as the phone would run the app: a fresh
/// process per launch, its PlayerPrefs in a file of the test's, the test's server stand-in
/// behind GAME_SERVER, the commands on standard input; returns what it printed.
/// </summary>
public sealed class HostProcess : IDisposable
{
	public readonly GameServer.Server Server = GameServer.Server.Start();
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	public string RunAt(string serverUrl, params string[] commands)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_SERVER"] = serverUrl;
		info.Environment["PLAYERPREFS_FILE"] = PrefsFile;
		using (Process p = Process.Start(info))
		{
			p.StandardInput.Write(string.Join("\n", commands) + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	public string Run(params string[] commands)
	{
		return RunAt(Server.Url, commands);
	}

	/// <summary>The account id the app saved in its PlayerPrefs (AppData.UUID).</summary>
	public string SavedUuid()
	{
		return Regex.Match(File.ReadAllText(PrefsFile), @"UUID\\u003E([^\\]+)\\u003C|<UUID>([^<]+)</UUID>").Groups[1].Value;
	}

	public void Dispose()
	{
		Server.Stop();
		File.Delete(PrefsFile);
	}
}

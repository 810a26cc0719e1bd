using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: `dotnet run --project host`. Commands on standard input, one a line:
/// tap NAME|PATH, tapat X Y, type PATH TEXT, wait SECONDS, away SECONDS, screen, quit. At the end of input it quits.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		using (GameHost host = new GameHost(null, true))
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				string arg = words.Length > 1 ? words[1] : "";
				try
				{
					switch (words[0])
					{
					case "tap": host.Tap(arg); break;
					case "tapat":
						string[] xy = arg.Split(' ');
						host.TapAt(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
						break;
					case "type":
						string[] field = arg.Split(' ', 2);
						host.Type(field[0], field.Length > 1 ? field[1] : "");
						break;
					case "away": Away(float.Parse(arg, CultureInfo.InvariantCulture)); break;
					case "wait": host.Wait(float.Parse(arg, CultureInfo.InvariantCulture)); break;
					case "screen": Console.Write(host.Screen()); break;
					case "quit": return 0;
					default: Console.WriteLine("unknown command: " + words[0]); break;
					}
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// The app goes to the background and comes back after that many seconds: Common measures the
	/// pause with the phone's clock (DateTime.Now from the pause), so its start is moved back by
	/// the time away.
	/// </summary>
	public static void Away(double seconds)
	{
		EngineHost.Pause(true);
		FieldInfo start = typeof(Common).GetField("pauseStartTime", BindingFlags.Instance | BindingFlags.NonPublic);
		start.SetValue(Common.instance, ((DateTime)start.GetValue(Common.instance)).AddSeconds(-seconds));
		EngineHost.Pause(false);
		EngineHost.Frame();
	}
}

using System;
using System.Globalization;

/// <summary>
/// The start: `dotnet run --project host`. Commands on standard input, one a line:
/// tap NAME|PATH, tapat X Y, wait SECONDS, screen, quit. At the end of input it quits.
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
}

using System;
using UnityEngine;

/// <summary>
/// Starts the game as the engine would and plays it from commands typed on standard input.
/// Options: --platform Android|IPhonePlayer (desktop by default), --seed N, --prefs PATH.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		int seed = 1;
		string prefs = "progress.prefs";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--platform")
				platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
			else if (args[i] == "--seed")
				seed = int.Parse(args[i + 1]);
			else if (args[i] == "--prefs")
				prefs = args[i + 1];
			else
			{
				Console.Error.WriteLine("usage: Example [--platform Android|IPhonePlayer] [--seed N] [--prefs PATH]");
				return 2;
			}
		}
		var host = new Host(Console.Out, platform, seed, prefs);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			if (!host.Run(line))
				break;
		}
		return 0;
	}
}

/*
 * Runs the game from the command line. It parses the flags, deletes the prefs file when asked,
 * points PlayerPrefs at that file, installs the scene builders and loads level 0. It then feeds
 * each line from the script file or standard input to Commands until quit or end of input,
 * printing each non-null result.
 */
using System;
using System.IO;
using UnityEngine;

namespace Game.Host
{
	// dotnet run --project host -- [--prefs FILE] [--clean] [--script FILE] [--step SECONDS] [--weak-device]
	public static class Program
	{
		public static int Main(string[] args)
		{
			string prefs = "game.prefs", script = null;
			bool clean = false;
			Commands commands = new Commands();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--prefs": prefs = args[++i]; break;
					case "--script": script = args[++i]; break;
					case "--clean": clean = true; break;
					case "--weak-device": Settings.isWeakDevice = true; break;
					// The invariant culture makes "0.5" parse the same in any locale.
					case "--step": commands.step = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture); break;
					default: Console.Error.WriteLine("usage: Host [--prefs FILE] [--clean] [--script FILE] [--step SECONDS] [--weak-device]"); return 2;
				}
			}
			if (clean && File.Exists(prefs))
			{
				File.Delete(prefs);
			}
			PlayerPrefs.filePath = prefs;
			Scenes.Install();
			Application.LoadLevel(0);
			TextReader input = script != null ? File.OpenText(script) : Console.In;
			for (string line; !commands.quit && (line = input.ReadLine()) != null;)
			{
				string output = commands.Run(line);
				if (output != null)
				{
					Console.WriteLine(output);
				}
			}
			return 0;
		}
	}
}

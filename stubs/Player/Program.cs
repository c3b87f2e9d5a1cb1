// The start: stands in for the Unity player. It boots the engine stand-in, loads the first level,
// Welcome, runs frames in real time and takes the player's commands from standard input, one a
// line (see README.md); after each one it runs frames for a second and then until nothing is on
// the network, and prints the screen.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		EngineHost.Boot(typeof(Poker).Assembly);
		EngineHost.Load("Welcome");
		EngineHost.RunUntilIdle(0f);
		Console.Write(EngineHost.Screen());

		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		DateTime last = DateTime.UtcNow;
		while (!commands.IsCompleted)
		{
			if (!commands.TryTake(out string line, 10))
			{
				DateTime now = DateTime.UtcNow;
				EngineHost.Frame((float)(now - last).TotalSeconds);
				last = now;
				continue;
			}
			if (line.Trim() == "quit") break;
			if (line.Trim() == string.Empty) continue;
			Console.WriteLine("> " + line);
			string result = Run(line.Trim());
			if (result != null) Console.WriteLine(result);
			EngineHost.Wait(1f, 0f);
			EngineHost.RunUntilIdle(0f);
			Console.Write(EngineHost.Screen());
			last = DateTime.UtcNow;
		}
	}

	static string Run(string line)
	{
		string[] words = line.Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "click": return EngineHost.Click(rest);
			case "type":
				// A path holding spaces is quoted: type "btnText (3)/Label" Nice hand!
				int cut = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
				if (cut <= 0) cut = rest.Length;
				string path = rest.Substring(0, cut).Trim('"');
				return EngineHost.TypeText(path, cut < rest.Length ? rest.Substring(cut + 1) : string.Empty);
			case "set":
				int space = rest.LastIndexOf(' ');
				return space < 0 ? "usage: set PATH VALUE" : EngineHost.Set(rest.Substring(0, space), rest.Substring(space + 1));
			case "call": return EngineHost.Call(rest);
			case "load": EngineHost.Load(rest); return null;
			case "wait": EngineHost.Wait(float.Parse(rest, CultureInfo.InvariantCulture), 0f); return null;
			case "show": return null;
			default: return "commands: click PATH, type PATH TEXT, set PATH VALUE, call METHOD, load LEVEL, wait SECONDS, show, quit";
		}
	}
}

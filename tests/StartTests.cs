/*
 * Runs Program.Main with a scripted console: environment variables point it at an unreachable
 * server and a temp prefs file, stdin feeds commands, and the captured output is split on the
 * prompt to inspect each printed screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("game")]
public class StartTests : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	[Fact]
	public void StartShowsWelcomeRetryWithoutServerAndTakesCommands()
	{
		Environment.SetEnvironmentVariable("POKER_SERVER", "http://127.0.0.1:9/api2.5/");
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		TextWriter output = new StringWriter();
		TextWriter before = Console.Out;
		Console.SetIn(new StringReader("show\nload Help\nclick btnCancel\nquit\n"));
		Console.SetOut(output);
		try { Program.Main(); }
		finally { Console.SetOut(before); }
		// One chunk per prompt: index 1 follows show, 2 follows load Help, 3 follows click
		// btnCancel.
		string[] screens = output.ToString().Split("> ");
		Assert.StartsWith("== Welcome", screens[1].Split('\n')[1]);
		Assert.Contains("btnRetry [button]\n", screens[1]);
		Assert.Contains("prgBar [bar 0]", screens[1]);
		Assert.Contains("== Help", screens[2]);
		Assert.Contains("== Home", screens[3]);
	}

	public void Dispose() { File.Delete(prefs); }
}

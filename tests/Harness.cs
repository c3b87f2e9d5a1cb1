// The tests' harness: starts the server stand-in on a free port of 127.0.0.1 and drives the game
// through the engine stand-in the start uses (EngineHost), with a fixed frame time.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class ServerFixture : IDisposable
{
	readonly Process node;
	public readonly string Address;

	public ServerFixture()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string root = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(root, "stubs", "server", "server.js"))) root = Path.GetDirectoryName(root);
		ProcessStartInfo start = new ProcessStartInfo("node", Path.Combine(root, "stubs", "server", "server.js"))
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
		};
		start.Environment["PORT"] = port.ToString();
		node = Process.Start(start);
		Address = "http://127.0.0.1:" + port + "/api2.5/";
		for (int i = 0; i < 100; i++)
		{
			try { new TcpClient("127.0.0.1", port).Dispose(); return; }
			catch (SocketException) { Thread.Sleep(100); }
		}
		throw new Exception("the server stand-in did not start");
	}

	public void Dispose() { node.Kill(); }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<ServerFixture> { }

/// <summary>A fresh device (empty PlayerPrefs) pointed at the server stand-in.</summary>
[Collection("game")]
public abstract class GameTest : IDisposable
{
	protected readonly ServerFixture server;
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

	protected GameTest(ServerFixture server)
	{
		this.server = server;
		Environment.SetEnvironmentVariable("POKER_SERVER", server.Address);
		Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
		Environment.SetEnvironmentVariable("LANG", "C.UTF-8");
		EngineHost.Boot(typeof(Poker).Assembly);
		PlayerPrefs.SetString("server", server.Address);
	}

	public void Dispose()
	{
		// A player left seated would hold up the shared table's next hands.
		WWW leave = new WWW(server.Address + "sitout.php?action=leave&uid=" + PlayerPrefs.GetString("uid"));
		SpinWait.SpinUntil(() => leave.isDone, 5000);
		new Facebook.Unity.EP.engineFB().logout();
		EngineHost.Boot(typeof(Poker).Assembly);
		File.Delete(prefs);
	}

	/// <summary>Loads a level and runs it until it is done with the network.</summary>
	protected static void Load(string level)
	{
		EngineHost.Load(level);
		Idle();
	}

	static int names;
	/// <summary>A name no other test uses on the shared server.</summary>
	protected static string Unique(string name) { return name + (Interlocked.Increment(ref names) + Environment.ProcessId % 1000 * 100); }

	protected static void Idle() { Assert.True(EngineHost.RunUntilIdle(), "the game stayed busy"); }

	protected static void Click(string path)
	{
		Assert.Null(EngineHost.Click(path));
		Idle();
	}

	protected static void Type(string path, string text) { Assert.Null(EngineHost.TypeText(path, text)); }

	protected static void Until(Func<bool> condition, string what, double seconds = 30)
	{
		Assert.True(EngineHost.RunUntil(condition, 0.02f, seconds), "never: " + what);
	}

	protected static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
	protected static T Get<T>(string path) { return GameObject.Find(path).GetComponent<T>(); }
	protected static bool Shown(string path) { return EngineHost.Visible(GameObject.Find(path)); }

	/// <summary>A new account made on a new device through the Login screen, leaving the game at Home.</summary>
	protected void SignUp(string name, string password = "pw", string email = null)
	{
		PlayerPrefs.DeleteKey("uid");
		PlayerPrefs.SetString("playerLanguage", "en");
		Load("Welcome");
		Assert.Equal("Login", EngineHost.Level);
		Click("btnRegister");
		Type("txtCreateUsername", name);
		Type("txtCreatePassword", password);
		Type("txtCreateEmail", email ?? name + "@example.org");
		Click("btnCreateAccount");
		Assert.Equal("Home", EngineHost.Level);
	}
}

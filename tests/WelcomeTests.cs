/*
 * Checks where Welcome sends the player: with no language to Language, with a language but no
 * account to Login, and after sign-up to Home with name and bank copied into player prefs; a
 * failed connection keeps Welcome with Retry enabled.
 */
using UnityEngine;
using Xunit;

public class WelcomeTests : GameTest
{
	public WelcomeTests(ServerFixture server) : base(server) { }

	[Fact]
	public void NewDeviceGoesToLanguageThenLoginKnownDeviceToHome()
	{
		Load("Welcome");
		Assert.Equal("Language", EngineHost.Level);
		// Loading Welcome stores the fixture's address under server.
		Assert.Equal(server.Address, PlayerPrefs.GetString("server"));

		PlayerPrefs.SetString("playerLanguage", "en");
		Load("Welcome");
		Assert.Equal("Login", EngineHost.Level);

		string name = Unique("wendy");
		SignUp(name);
		Load("Welcome");
		Assert.Equal("Home", EngineHost.Level);
		Assert.Equal(name, PlayerPrefs.GetString("playerName"));
		Assert.Equal("250,000", PlayerPrefs.GetString("playerBank"));
	}

	[Fact]
	public void FailedConnectionEnablesRetryWhichConnectsAgain()
	{
		PlayerPrefs.SetString("playerLanguage", "en");
		System.Environment.SetEnvironmentVariable("POKER_SERVER", "http://127.0.0.1:9/api2.5/");
		Load("Welcome");
		Assert.Equal("Welcome", EngineHost.Level);
		Assert.True(Get<UIButton>("btnRetry").isEnabled);
		Assert.Equal(0f, Get<UIProgressBar>("prgBar").value);

		// With server pointed at the fixture, Retry connects and reaches Login.
		PlayerPrefs.SetString("server", server.Address);
		Click("btnRetry");
		Assert.Equal("Login", EngineHost.Level);
	}
}

/*
 * Exercises the account screens end to end against the shared test server: first-run language
 * choice, the Welcome panels, login, account creation, guest play, password recovery, Facebook
 * sign-in and label translation. Each test starts from its own empty PlayerPrefs file set up by
 * GameTest. It drives the UI by object path: Click runs the game until it is idle, while Type only
 * fills a field. It then checks the loaded level, label texts and the PlayerPrefs keys the screens
 * write. Names come from Unique because accounts made by one test stay on the server for the
 * others.
 */
using System;
using Facebook.Unity.EP;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	public AccountTests(ServerFixture server) : base(server) { }

	[Fact]
	public void LanguageFirstRunStoresChoiceThenUpdatesProfile()
	{
		Load("Welcome");
		// With no playerLanguage stored, Welcome goes to the Language level first, and on this
		// first run the Back button is hidden.
		Assert.Equal("Language", EngineHost.Level);
		Assert.False(Shown("btnBack"));
		Click("btnFR");
		Assert.Equal("Login", EngineHost.Level);
		Assert.Equal("fr", PlayerPrefs.GetString("playerLanguage"));
		Assert.Equal("fr", PlayerPrefs.GetString("playerLanguageIcon"));
		Assert.Equal("Français", PlayerPrefs.GetString("playerLanguageTitle"));

		// Deleting loadVocab after sign-up lets the check near the end prove that choosing a
		// language from a signed-in session writes the key again.
		SignUp(Unique("lena"));
		PlayerPrefs.DeleteKey("loadVocab");
		Load("Language");
		// Once signed in, Language shows Back, and a choice leads to Profile instead of Login.
		Assert.True(Shown("btnBack"));
		Click("btnDE");
		Assert.Equal("Profile", EngineHost.Level);
		Assert.Equal("de", PlayerPrefs.GetString("playerLanguage"));
		Assert.Equal("Deutsch", PlayerPrefs.GetString("playerLanguageTitle"));
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("loadVocab"));
		Load("Language");
		Click("btnBack");
		Assert.Equal("Profile", EngineHost.Level);
	}

	[Fact]
	public void LoginPanelsOpenOneAtATimeAndClose()
	{
		// A stored language keeps Welcome from going to the Language level, which the first test
		// shows happens without one.
		PlayerPrefs.SetString("playerLanguage", "en");
		Load("Welcome");
		GameObject login = GameObject.Find("pnlLogin"), create = GameObject.Find("pnlCreate");
		Assert.False(login.activeSelf);
		Click("btnLoginA");
		Assert.True(login.activeSelf);
		// Register closes the login panel as it opens the create panel, so only one of them is up
		// at a time.
		Click("btnRegister");
		Assert.False(login.activeSelf);
		Assert.True(create.activeSelf);
		Click("btnCloseCreate");
		Assert.False(create.activeSelf);
		Click("btnPlayAsGuest");
		Assert.True(GameObject.Find("pnlFacebook").activeSelf);
		Click("btnForgot");
		Assert.True(GameObject.Find("pnlForgot").activeSelf);
		Assert.False(GameObject.Find("pnlFacebook").activeSelf);
	}

	[Fact]
	public void LoginShowsServerErrorsAndLogsIn()
	{
		string name = Unique("olga");
		SignUp(name, "secret");
		// Deleting playerName means the check after login proves that a successful login writes it
		// back.
		PlayerPrefs.DeleteKey("playerName");
		Click("btnLogout");
		Assert.Equal("Login", EngineHost.Level);

		Type("txtLoginUsername", name);
		Type("txtLoginPassword", "wrong");
		Click("btnLogin");
		// A wrong password leaves the level unchanged and puts the server's message in lblLogin.
		Assert.Equal("Wrong username or password.", Text("lblLogin"));
		Type("txtLoginPassword", "secret");
		Click("btnLogin");
		Assert.Equal("Home", EngineHost.Level);
		Assert.Equal(name, PlayerPrefs.GetString("playerName"));
		// A new account starts with a bank of 250000, which MenuTests sees as 250,000 chips.
		Assert.Equal("250000", PlayerPrefs.GetString("playerBankAmount"));
	}

	[Fact]
	public void CreateAccountRejectsEmptyAndTakenNames()
	{
		string name = Unique("pia");
		SignUp(name);
		Click("btnLogout");
		Click("btnRegister");
		// With the username field left empty, this prompt appears and no account is made.
		Click("btnCreateAccount");
		Assert.Equal("Please choose a username.", Text("lblCreateAccount"));
		Type("txtCreateUsername", name);
		Type("txtCreatePassword", "pw");
		Click("btnCreateAccount");
		Assert.Equal("That username is taken.", Text("lblCreateAccount"));
		// A rejected create keeps the player on the Login level.
		Assert.Equal("Login", EngineHost.Level);
	}

	[Fact]
	public void GuestPlaysAtOnceAndRecoveryAnswersInLblForgot()
	{
		PlayerPrefs.SetString("playerLanguage", "en");
		Load("Welcome");
		Click("btnForgot");
		Type("txtForgotEmail", "nobody@example.org");
		Click("btnRecover");
		// On the Welcome panel, recovery for an unknown address answers in lblForgot, not in the
		// notify panel.
		Assert.Equal("No account uses that e-mail address.", Text("lblForgot"));

		// Closing the Facebook panel is the guest path: it goes straight to Home, sets guest to 1
		// and gives a Guest-prefixed name.
		Click("btnCloseFacebook");
		Assert.Equal("Home", EngineHost.Level);
		Assert.Equal(1, PlayerPrefs.GetInt("guest"));
		Assert.StartsWith("Guest", PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void FacebookDeclinedHidesNoticeSignedInCreatesAccount()
	{
		PlayerPrefs.SetString("playerLanguage", "en");
		Load("Welcome");
		// With no Facebook user signed in, the login counts as declined and the level stays at
		// Login. The notice then hides on its own, so Until runs frames until it does.
		Click("btnLoginFacebookA");
		Assert.Equal("Login", EngineHost.Level);
		Until(() => !Shown("pnlNotify"), "the notice hides");

		// Unique("") returns just the counter, so both the id and the e-mail are new to the
		// server.
		string id = "fb" + Unique("");
		engineFB.SignIn(id, "Zoe Quinn Lee", id + "@example.org");
		Click("btnLoginFacebookA");
		Until(() => EngineHost.Level == "Home", "Home");
		// The player name is derived from the display name, and the test pins the exact result.
		Assert.Equal("ZoeQuin", PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void RegisterShowsErrorThatFadesThenRegistersGuest()
	{
		string taken = Unique("quinn");
		SignUp(taken);
		Click("btnLogout");
		Click("btnCloseFacebook");
		Assert.Equal("Home", EngineHost.Level);
		Click("btnLogout");
		// A player who played as guest and then logs out is sent to Register instead of Login.
		Assert.Equal("Register", EngineHost.Level);

		Type("txtCreateUsername", taken);
		Type("txtCreatePassword", "pw");
		Type("txtCreateEmail", "r@example.org");
		Click("btnRegister");
		// The error shows in the notify panel, which is expected to hide within the 5.5 seconds
		// waited.
		Assert.Equal("That username is taken.", Text("pnlNotify/StaticText"));
		Assert.True(Shown("pnlNotify"));
		EngineHost.Wait(5.5f);
		Assert.False(Shown("pnlNotify"));

		string name = Unique("rita");
		// Only the username changes; the password and e-mail fields keep the values typed earlier.
		Type("txtCreateUsername", name);
		Click("btnRegister");
		// Registering from a guest session clears the guest flag.
		Assert.Equal(0, PlayerPrefs.GetInt("guest"));
		Assert.Equal("Home", EngineHost.Level);
		Assert.Equal(name, PlayerPrefs.GetString("playerName"));
	}

	[Fact]
	public void ForgotShowsServerMessageAndCancelGoesToLogin()
	{
		string name = Unique("sam");
		SignUp(name, "pw", name + "@example.org");
		Load("Forgot");
		// On the Forgot level the e-mail field is txtCreateEmail and the answer goes to lblNotify,
		// unlike lblForgot on the Welcome panel.
		Type("txtCreateEmail", name + "@example.org");
		Click("btnRecover");
		Assert.Equal("We sent the password for " + name + " to " + name + "@example.org.", Text("lblNotify"));
		Click("btnCancel");
		Assert.Equal("Login", EngineHost.Level);
	}

	[Fact]
	public void TranslationAsksOnceThenUsesCacheEnglishAsksNothing()
	{
		PlayerPrefs.SetString("playerLanguage", "fr");
		Load("Help");
		// With French chosen, the text is translated through the server. The test expects the
		// answer prefixed with [fr] and cached in PlayerPrefs under the language code plus the
		// upper-cased text.
		Assert.Equal("[fr] CANCEL", Text("btnNotifyBack/StaticText"));
		Assert.Equal("[fr] CANCEL", PlayerPrefs.GetString("fr-CANCEL"));

		string[] texts = { "Fold Hand", "$5", "", "Ã" };
		// lblSample0 to lblSample3 get texts of different shapes, so the checks show which ones
		// ApplyLang translates.
		for (int i = 0; i < texts.Length; i++) Get<UILabel>("lblSample" + i).text = texts[i];
		// ApplyLang is a coroutine, so it is started on the scene script and Idle runs it to the
		// end.
		EngineHost.SceneScript.StartCoroutine(new Poker().ApplyLang());
		Idle();
		Assert.Equal("[fr] Fold Hand", Text("lblSample0"));
		// The cache key upper-cases the text and turns its space into an underscore, so Fold Hand
		// is stored as fr-FOLD_HAND.
		Assert.Equal("[fr] Fold Hand", PlayerPrefs.GetString("fr-FOLD_HAND"));
		// A text that starts with $, an empty text and the last sample all come back unchanged,
		// and no fr-$5 key is written.
		Assert.Equal("$5", Text("lblSample1"));
		Assert.Equal("", Text("lblSample2"));
		Assert.Equal("Ã", Text("lblSample3"));
		Assert.False(PlayerPrefs.HasKey("fr-$5"));

		// The server is pointed at an address the test expects to fail, so the second translation
		// can only come from the fr-FOLD_HAND cache.
		PlayerPrefs.SetString("server", "http://127.0.0.1:9/api2.5/");
		Get<UILabel>("lblSample0").text = "Fold Hand";
		EngineHost.SceneScript.StartCoroutine(new Poker().ApplyLang());
		Idle();
		Assert.Equal("[fr] Fold Hand", Text("lblSample0"));

		// In English, both ApplyLang and GetLang leave their texts as given and cache nothing.
		PlayerPrefs.SetString("playerLanguage", "en");
		Get<UILabel>("lblSample4").text = "Call";
		EngineHost.SceneScript.StartCoroutine(new Poker().ApplyLang());
		EngineHost.SceneScript.StartCoroutine(new Poker().GetLang("Raise", "lblSample5"));
		Idle();
		Assert.Equal("Call", Text("lblSample4"));
		Assert.Equal("Raise", Text("lblSample5"));
		Assert.False(PlayerPrefs.HasKey("en-CALL"));
	}
}

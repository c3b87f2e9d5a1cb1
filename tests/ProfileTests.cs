/*
 * Drives the Profile, Avatar, TransferChips, Help, Error and Scratchy scenes through clicks and
 * typed input, then checks which level each button lands on and what labels, player prefs and
 * textures hold. Tests set PlayerPrefs keys such as playerProfile or playerLanguage before a load
 * so the scene picks them up. The last test puts DoNotDestroy and fireball components on bare
 * GameObjects and advances frames and time to watch them survive a level load, move and explode.
 */
using Facebook.Unity.EP;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	public ProfileTests(ServerFixture server) : base(server) { }

	[Fact]
	public void ProfileShowsStatsAndLanguageAndOpensAvatarOnlyForOwnProfile()
	{
		// Two accounts are signed up; the second, name, is the one whose profile is shown first,
		// while other is viewed later as a foreign profile.
		string other = Unique("pam");
		SignUp(other);
		string name = Unique("quin");
		SignUp(name);
		PlayerPrefs.SetString("playerLanguage", "de");
		PlayerPrefs.SetString("playerLanguageIcon", "de");
		PlayerPrefs.SetString("playerLanguageTitle", "Deutsch");
		// loadVocab is removed so the later non-empty check proves that opening Profile filled it
		// again.
		PlayerPrefs.DeleteKey("loadVocab");
		Click("btnProfile");
		Assert.Equal(name, Text("StaticPlayerName"));
		// With German chosen, the labels read as the code in brackets before the value, and
		// 250,000 is the bank a fresh sign-up starts with.
		Assert.Equal("[de] 250,000", Text("lblPlayerBank"));
		Assert.Equal("[de] 0%", Text("lblPlayerHandsWon"));
		Assert.Equal("de", Get<UISprite>("imgFlag").spriteName);
		Assert.Equal("Deutsch", Text("btnLanguage/Static"));
		Assert.Equal("de", Get<UISprite>("btnLanguage").spriteName);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("loadVocab"));
		// The picture button opens Avatar only on the player's own profile; on the other player's
		// profile it leaves the level on Profile.
		Click("btnPicture");
		Assert.Equal("Avatar", EngineHost.Level);

		// Setting playerProfile makes Profile show that player instead of the signed-in one.
		PlayerPrefs.SetString("playerProfile", other);
		Load("Profile");
		Assert.Equal(other, Text("StaticPlayerName"));
		Click("btnPicture");
		Assert.Equal("Profile", EngineHost.Level);
		Click("btnLanguage");
		Assert.Equal("Language", EngineHost.Level);
		Load("Profile");
		Click("btnBack");
		Assert.Equal("Home", EngineHost.Level);
		Load("Profile");
		Click("btnLogout");
		Assert.Equal("Login", EngineHost.Level);
	}

	[Fact]
	public void AvatarLoadsTenPicturesSavesChoiceAndAsksSignInForSlotZero()
	{
		SignUp(Unique("rex"));
		Load("Avatar");
		for (int i = 0; i < 10; i++)
			Assert.True(Get<UITexture>("btnAvatar" + i + "/imgAvatar").mainTexture is Texture2D t && t.bytes.Length > 0);
		// Slot zero is refused without a Facebook sign-in: the level stays Avatar and the notice
		// must hide before the next click.
		Click("btnAvatar0");
		Assert.Equal("Avatar", EngineHost.Level);
		Until(() => !Shown("pnlNotify"), "the notice hides");
		Click("btnAvatar4");
		Assert.Equal("Profile", EngineHost.Level);
		// A picked slot is stored by file name, here avatar4.jpg.
		Assert.Equal("avatar4.jpg", PlayerPrefs.GetString("playerAvatar"));

		string id = "fb" + Unique("");
		// After a Facebook sign-in, slot zero is accepted and playerAvatar holds the Facebook id
		// itself.
		engineFB.SignIn(id, "Rex Ray", id + "@example.org");
		PlayerPrefs.DeleteKey("uid");
		Load("Welcome");
		Click("btnLoginFacebookA");
		Until(() => EngineHost.Level == "Home", "Home");
		Load("Avatar");
		Click("btnAvatar0");
		Assert.Equal("Profile", EngineHost.Level);
		Assert.Equal(id, PlayerPrefs.GetString("playerAvatar"));
	}

	[Fact]
	public void TransferChecksNameAndAmountThenMovesChips()
	{
		// Checks run in order: empty username, amount under 100,000, unknown player; only a valid
		// pair moves chips.
		string to = Unique("sue");
		SignUp(to);
		SignUp(Unique("tom"));
		Click("btnProfile");
		Click("btnSend");
		Assert.Equal("TransferChips", EngineHost.Level);
		// Opened from the player's own profile, the username is blank; from another's profile it
		// is filled with that player's name.
		Assert.Equal("", Get<UIInput>("txtUsername").value);
		Type("txtAmount", "500000");
		Click("btnSend");
		Assert.Equal("Please enter the players username you want to transfer chips to.", Text("lblNotify"));
		Type("txtUsername", to);
		Type("txtAmount", "99999");
		Click("btnSend");
		Assert.Equal("You cannot transfer less than $100,000 chips.", Text("lblNotify"));
		Type("txtAmount", "100000");
		Type("txtUsername", "nobody here");
		Click("btnSend");
		Assert.Equal("No player named nobody here.", Text("lblNotify"));
		Type("txtUsername", to);
		Click("btnSend");
		Assert.Equal("Home", EngineHost.Level);
		// Sending 100,000 of the 250,000 start leaves 150,000 for the sender and gives the
		// recipient 250,000 + 100,000 = 350,000.
		Assert.Equal("150,000 chips", Text("lblBuyChips"));

		PlayerPrefs.SetString("playerProfile", to);
		Load("Profile");
		Assert.Equal("350,000", Text("lblPlayerBank"));
		Click("btnSend");
		Assert.Equal(to, Get<UIInput>("txtUsername").value);
		Click("btnCancel");
		Assert.Equal("Home", EngineHost.Level);
	}

	[Fact]
	public void HelpErrorAndScratchyScreens()
	{
		Load("Help");
		Click("btnCancel");
		Assert.Equal("Home", EngineHost.Level);
		foreach (string[] hop in new[] { new[] { "btnCancel", "Welcome" }, new[] { "btnRetry", "Poker" } })
		{
			Load("Error");
			// Click returns null and the level changes only after one more frame, so a frame is
			// run before checking.
			Assert.Null(EngineHost.Click(hop[0]));
			EngineHost.Frame(0.02f);
			Assert.Equal(hop[1], EngineHost.Level);
			Idle();
		}

		EngineHost.Load("Scratchy");
		EngineHost.Frame(0.02f);
		// A texture assigned to the widget must, one frame later, be the same object the scene
		// script holds.
		Texture2D scratch = new Texture2D();
		Get<UITexture>("Texture").mainTexture = scratch;
		EngineHost.Frame(0.02f);
		Assert.Same(scratch, ((sceneScratchy)EngineHost.SceneScript).ScratchTexture);
	}

	[Fact]
	public void DoNotDestroyOutlivesLoadLevelAndFireballFliesThenExplodes()
	{
		Load("Help");
		GameObject music = new GameObject("music");
		music.AddComponent<DoNotDestroy>();
		GameObject ball = new GameObject("ball");
		fireball fire = ball.AddComponent<fireball>();
		fire.explosion = new GameObject("boom").transform;
		// A level load destroys the plain ball but keeps the object carrying DoNotDestroy.
		Load("Error");
		Assert.True(music);
		Assert.False(ball);

		ball = new GameObject("ball");
		fire = ball.AddComponent<fireball>();
		fire.explosion = new GameObject("boom").transform;
		// After one second the fireball sits near z = -6, within 0.2 either way.
		EngineHost.Wait(1f);
		float z = ball.transform.position.z;
		Assert.InRange(z, -6.2f, -5.8f);
		// A trigger destroys the ball on the next frame and spawns a copy of the explosion at the
		// ball's z.
		fire.OnTriggerEnter(null);
		EngineHost.Frame(0.02f);
		Assert.False(ball);
		GameObject blast = EngineHost.Get("boom[2]");
		Assert.Equal(z, blast.transform.position.z);
		// The spawned blast is gone after 1.3 seconds while the boom template remains.
		EngineHost.Wait(1.3f);
		Assert.False(blast);
		Assert.True(EngineHost.Get("boom"));
	}
}

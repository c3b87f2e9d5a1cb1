/*
 * Checks the Home menu and the levels it leads to: budget sliders, the seat and speed toggles that
 * choose the table, the chip store, the league screens, the lobby and logout. Play clicks a
 * button, waits for the Poker level, checks the stored gameID and reloads Home, so the next step
 * starts from the menu again. Each test signs up a fresh account, so the bank always starts at
 * 250,000.
 */
using System.Globalization;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	public MenuTests(ServerFixture server) : base(server) { }

	void Play(string button, string gameId)
	{
		Click(button);
		Until(() => EngineHost.Level == "Poker", "the table");
		Assert.Equal(gameId, PlayerPrefs.GetString("gameID"));
		Load("Home");
	}

	[Fact]
	public void HomeShowsProfileAndKeepsBudgetsFromSliderAndBank()
	{
		string name = Unique("hugo");
		SignUp(name);
		Assert.Equal(name, Text("StaticPlayerName"));
		Assert.Equal("Rookie", Text("lblPlayerRank"));
		Assert.Equal("250,000 chips", Text("lblBuyChips"));
		// The avatar arrives over the network, so Until runs frames until a texture with bytes is
		// set.
		Until(() => Get<UITexture>("imgPlayerAvatar").mainTexture is Texture2D t && t.bytes.Length > 0, "the avatar");
		// With a 250,000 bank, the cash game budget starts at $160,000 and the sit and go at
		// $22,500.
		Assert.Equal("$160,000", Text("sldCashGameAmount/Static"));
		Assert.Equal("$22,500", Text("StaticSitNGo"));

		// The expected amounts equal 250,000 times the slider value squared: 0.5 gives 62,500
		// here, and 0.1 gives 2,500 in the next test.
		Assert.Null(EngineHost.Set("sldCashGameAmount", "0.5"));
		Assert.Equal("$62,500", Text("StaticCashGame"));
		Assert.Equal("62500", PlayerPrefs.GetString("JumpBudget"));
		// Reloading Home shows that both the slider position and the amount were kept.
		Load("Home");
		Assert.Equal(0.5f, Get<UISlider>("sldCashGameAmount").value);
		Assert.Equal("$62,500", Text("sldCashGameAmount/Static"));
	}

	[Fact]
	public void SeatAndSpeedTogglesChooseTheTablePlayed()
	{
		SignUp(Unique("ivy"));
		// Sit and go plays game 201 with table type t and a socket speed of 0.5.
		Play("btnSitNGoPlay", "201");
		Assert.Equal("t", PlayerPrefs.GetString("tabletype"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("socketSpeed"));

		// One click switches to five seats, stored as CashGameSeats 1. The cash game then picks
		// table 103 with 5 seats.
		Click("btnCashGamePlayers");
		Assert.Equal("btn5Players", Get<UISprite>("btnCashGamePlayers").spriteName);
		Assert.Equal(1, PlayerPrefs.GetInt("CashGameSeats"));
		Play("btnCashGamePlay", "103");
		Assert.Equal("5", PlayerPrefs.GetString("seats"));

		// The five-seat choice survives the reload of Home that Play does.
		Assert.Equal("btn5Players", Get<UISprite>("btnCashGamePlayers").spriteName);
		// Switching seats back and turning on fast speed picks table 104.
		Click("btnCashGamePlayers");
		Click("btnCashGameSpeed");
		Assert.Equal("speedFast", Get<UISprite>("btnCashGameSpeed").spriteName);
		Assert.Equal(1, PlayerPrefs.GetInt("CashGameSpeed"));
		Play("btnCashGamePlay", "104");
	}

	[Fact]
	public void RefusedBudgetShowsServerMessageThenChipsPanel()
	{
		SignUp(Unique("jack"));
		Assert.Null(EngineHost.Set("sldCashGameAmount", "0.1"));
		Click("btnCashGamePlay");
		Until(() => Text("pnlNotify/StaticText").StartsWith("Your budget of $2,500"), "the message");
		// Hiding the chips panel first lets the check after the wait prove that the game reopened
		// it after the message.
		NGUITools.SetActive(GameObject.Find("viewBuyChips"), false);
		EngineHost.Wait(3.5f);
		Assert.Equal("Home", EngineHost.Level);
		Assert.True(GameObject.Find("viewBuyChips").activeSelf);
	}

	[Fact]
	public void BuyingChipsIsUnpaidUnlessTheStorePays()
	{
		SignUp(Unique("kim"));
		Click("btnBuyChips1");
		Assert.Equal("Purchase cancelled...", Text("pnlNotify/StaticText"));
		// Raising the market purchase event directly plays the part of a paid purchase; eng1 adds
		// 50,000 chips, taking 250,000 to 300,000.
		StoreEvents.OnMarketPurchase(new PurchasableVirtualItem("eng1"), "payload", null);
		Idle();
		Assert.Equal("300,000 chips", Text("lblBuyChips"));
		Assert.Equal("300000", PlayerPrefs.GetString("playerBankAmount"));
	}

	[Fact]
	public void HomeButtonsLeadToTheirScreensAndLogoutToLogin()
	{
		string name = Unique("lou");
		SignUp(name);
		// Each button must lead to its level, and Home is reloaded between hops.
		foreach (string[] hop in new[] { new[] { "btnProfile", "Profile" }, new[] { "btnHelp", "Help" }, new[] { "btnHilo", "Hilo" } })
		{
			Click(hop[0]);
			Assert.Equal(hop[1], EngineHost.Level);
			Load("Home");
		}
		// Visiting Profile from Home stores the player's own name as playerProfile.
		Assert.Equal(name, PlayerPrefs.GetString("playerProfile"));
		Click("btnSpecial");
		// After btnSpecial, the sit and go lobby is reached by calling the button's handler
		// instead of clicking it.
		Assert.Null(EngineHost.Call("btnSitNGoLobby"));
		Idle();
		Assert.Equal("Lobby", EngineHost.Level);
		Load("Home");
		Click("btnLogout");
		Assert.Equal("Login", EngineHost.Level);
		// After logout the language is still stored, so Welcome also lands on Login.
		Load("Welcome");
		Assert.Equal("Login", EngineHost.Level);
	}

	[Fact]
	public void HomeLeagueListsLeaguesJoinsLeavesAndPlaysAsItsSpriteShows()
	{
		SignUp(Unique("max"));
		Load("HomeLeague");
		Assert.Equal("Night Owls", Text("uiGrid/uiRow[3]/lblText"));
		Assert.Equal("$10,000", Text("uiGrid/uiRow[3]/Label"));
		// Clicking a row opens viewLeague with that league's text and fee. Joining closes the view
		// and marks the row Member, and leaving sets it back to Open.
		Click("uiGrid/uiRow[3]");
		Assert.Equal("Late tables, every night.", Text("viewLeague/lblInfo"));
		Assert.Equal("$10,000 to join", Text("viewLeague/lblFee"));
		Assert.True(GameObject.Find("viewLeague/btnJoin").activeSelf);
		Assert.False(GameObject.Find("viewLeague/btnLeave").activeSelf);
		Click("viewLeague/btnJoin");
		Assert.False(GameObject.Find("viewLeague").activeSelf);
		Assert.Equal("Member", Text("uiGrid/uiRow[3]/Status"));
		Click("uiGrid/uiRow[3]");
		Assert.True(GameObject.Find("viewLeague/btnLeave").activeSelf);
		Click("viewLeague/btnLeave");
		Assert.Equal("Open", Text("uiGrid/uiRow[3]/Status"));

		// Home on the league screen shows the nine-player sprite, and its cash game seats 9.
		Assert.Equal("btn9Players", Get<UISprite>("btnCashGamePlayers").spriteName);
		Click("btnCashGamePlay");
		Until(() => EngineHost.Level == "Poker", "the table");
		Assert.Equal("9", PlayerPrefs.GetString("seats"));
		Load("HomeLeague");
		Click("btnLeagueSettings");
		Assert.Equal("Leagues", EngineHost.Level);
	}

	[Fact]
	public void LeaguesListsRowsOpensChipsPanelAndGoesBack()
	{
		SignUp(Unique("nia"));
		Load("Leagues");
		Assert.Equal("High Rollers", Text("uiTable/uiRow[2]/League"));
		Assert.Equal("5", Text("uiTable/uiRow[2]/MinLevel"));
		Assert.Equal("Free", Text("uiTable/uiRow[1]/JoiningFees"));
		Assert.False(GameObject.Find("vBuyChips").activeSelf);
		Click("btnStore");
		Assert.True(GameObject.Find("vBuyChips").activeSelf);
		Click("btnBuyChips3");
		Assert.Equal("Purchase cancelled...", Text("pnlNotify/StaticText"));
		Click("btnBack");
		Assert.Equal("Home", EngineHost.Level);
	}

	[Fact]
	public void LobbyListsTablesByTabAndSeatsThePlayerAtTheOnePicked()
	{
		SignUp(Unique("otto"));
		Load("Lobby");
		Assert.Equal("Lucky Seven", Text("uiTable/uiRow[1]/Table"));
		Assert.Equal("$500", Text("uiTable/uiRow[1]/SB"));
		// The Sit and go tab turns on and lists two tables, so there is no third row; Hold'em
		// lists at least three.
		Click("btnSitNGo");
		Assert.Equal("btnTabOn", Get<UISprite>("btnSitNGo").spriteName);
		Assert.Equal("Turbo Five", Text("uiTable/uiRow[2]/Table"));
		Assert.Null(EngineHost.Get("uiTable/uiRow[3]"));
		Click("btnHoldem");
		Assert.Equal("Quick Five", Text("uiTable/uiRow[3]/Table"));
		Click("btnStore");
		Assert.True(GameObject.Find("vBuyChips").activeSelf);
		Click("btnCloseBuyChips");
		Assert.False(GameObject.Find("vBuyChips").activeSelf);
		// The row is clicked under de-DE, whose decimal separator is a comma, and the table must
		// still seat with a 0.5 socket speed. The finally restores the culture even if the click
		// fails.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Click("uiTable/uiRow[2]"); }
		finally { CultureInfo.CurrentCulture = culture; }
		Until(() => EngineHost.Level == "Poker", "the table");
		Assert.Equal("102", PlayerPrefs.GetString("gameID"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("socketSpeed"));
		Load("Lobby");
		Click("btnBack");
		Assert.Equal("Home", EngineHost.Level);
	}
}

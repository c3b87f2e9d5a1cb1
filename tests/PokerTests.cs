/*
 * Drives the Poker level against the test server's table feed: drawing snapshots, buying in at
 * seat four, the turn panels, bets, auto actions, sounds and speech, jackpots, chat and the
 * in-table menu. OpenTable signs up a unique player, stores the name in me and opens the cash
 * table; Sit then buys in through the slider. Several tests first call Held, which applies one
 * snapshot with a fixed large time so the server's later snapshots are skipped. They then set
 * fields on the scenePoker script and call its methods directly, so the checks test the script's
 * rules rather than the server's hands.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class PokerTests : GameTest
{
	public PokerTests(ServerFixture server) : base(server) { }

	/// <summary>
	/// Read on each use, so it returns the script of whichever level is loaded at that moment.
	/// </summary>
	scenePoker Table { get { return (scenePoker)EngineHost.SceneScript; } }
	string me;

	void OpenTable(string button = "btnCashGamePlay", string table = "Lucky Seven")
	{
		me = Unique("ace");
		SignUp(me);
		Click(button);
		// The table counts as ready only once a snapshot has drawn the expected table name.
		Until(() => EngineHost.Level == "Poker" && Text("lblTableName") == table, "the table drawn");
	}

	void Sit()
	{
		Until(() => GameObject.Find("viewBuyIn").activeSelf, "the buy-in");
		// With the $200,000 table cap, half the slider buys in for $100,000, the amount checked
		// after Sit. The player is then expected at seat 4 once the name and a first card are
		// drawn.
		Assert.Null(EngineHost.Set("sldBuyInAmount", "0.5"));
		Click("btnBuyInOK");
		Until(() => Text("btnSit4/pnlPlayer4/lblName") == me && Get<UISprite>("btnSit4/pnlPlayer4/pnlCards/cardA").spriteName != "", "seated with cards");
	}

	/// <summary>Waits for the player's turn, its panel fully shown, and gives the panel.</summary>
	string Turn()
	{
		string[] panels = { "pnlCallAction", "pnlCheckAction", "pnlAllinAction" };
		// A panel counts only at alpha 1, so a panel that is still fading in is never clicked.
		Until(() => Table.activePlayerName == me && panels.Any(p => Get<UIPanel>(p).alpha >= 1f), "my turn");
		return panels.First(p => Get<UIPanel>(p).alpha >= 1f);
	}

	/// <summary>A snapshot as the server sends it, then applied with a time no later one beats.</summary>
	JsonData Snapshot()
	{
		string json = null;
		// Listens on the table's socket for the next gotPoker event and keeps its raw data as
		// text.
		Table.socket.On("gotPoker", e => json = e.data.ToString());
		Until(() => json != null, "a snapshot");
		JsonData snapshot = JsonMapper.ToObject(json);
		snapshot["response"]["time"] = "2000000000";
		return snapshot;
	}

	void Feed(JsonData snapshot)
	{
		snapshot["response"] = snapshot["response"];
		// Passing the JSON to pollServerResponse applies the snapshot at once, without waiting for
		// the socket.
		Table.pollServerResponse(snapshot.ToJson());
	}

	[Fact]
	public void TableDrawsSnapshotsAndSeatsThePlayerAtFourAfterBuyIn()
	{
		OpenTable();
		// The server's table has a seeded player in one of the nine seats.
		Assert.Contains(Enumerable.Range(0, 9), i => Text("btnSit" + i + "/pnlPlayer" + i + "/lblName") == "Rosa");
		Assert.Equal("tableGreen", Get<UISprite>("pnlTable/imgTable").spriteName);
		Assert.Equal("$25,000", Text("pnlJackpot/btnJackpotLow/Label"));
		Assert.Equal("signalExcellent", Get<UISprite>("pnlTable/imgLatency").spriteName);
		Assert.False(Get<UIButton>("btnChat").isEnabled);
		Sit();
		Assert.Equal("$100,000", Text("sldBuyInAmount/Static"));
		Assert.Equal(4, Table.myPos);
		Assert.True(Get<UIButton>("btnChat").isEnabled);
		// The stack label must equal CurrencyFormat of mypot, so the drawn bank matches the
		// script's own field.
		Until(() => Text("lblStatus") != "" && Text("btnSit4/pnlPlayer4/lblBank") == Table.CurrencyFormat(Table.mypot), "the stack drawn");
		// No seat's avatar may have fallen back to the failure picture.
		Assert.DoesNotContain(Enumerable.Range(0, 9), i => Get<UITexture>("btnSit" + i + "/pnlPlayer" + i + "/imgAvatar").mainTexture?.name == "fail_pic");
	}

	[Fact]
	public void CardsAreCleanedForTheRankRequest()
	{
		OpenTable();
		// Ranks become one character, with 10 as T, and suits become lower case. na and facedown
		// give an empty string, and the dash in K-D is dropped.
		Assert.Equal("Th", Table.cleanCard("10H"));
		Assert.Equal("As", Table.cleanCard("AS"));
		Assert.Equal("2c", Table.cleanCard("2C"));
		Assert.Equal("", Table.cleanCard("na"));
		Assert.Equal("", Table.cleanCard("facedown"));
		Assert.Equal("Kd", Table.cleanCard("K-D"));
	}

	[Fact]
	public void BuyInIsCappedByTableAndBankAndFlooredAtTheMinimum()
	{
		OpenTable();
		// maxBuyIn arrives with a snapshot, so the slider is moved only after it is known.
		Until(() => Table.maxBuyIn > 0, "the table's limits");
		// At 1 the buy-in is the $200,000 table cap, and with a 50,000 bank it is the bank. At 0.1
		// it stays at the $20,000 minimum instead of falling further with the smaller bank.
		Assert.Null(EngineHost.Set("sldBuyInAmount", "1"));
		Assert.Equal("$200,000", Text("sldBuyInAmount/Static"));
		PlayerPrefs.SetString("playerBankAmount", "50000");
		Assert.Null(EngineHost.Set("sldBuyInAmount", "1"));
		Assert.Equal("$50,000", Text("sldBuyInAmount/Static"));
		Assert.Null(EngineHost.Set("sldBuyInAmount", "0.1"));
		Assert.Equal("$20,000", Text("sldBuyInAmount/Static"));
	}

	[Fact]
	public void StaleSnapshotsAreSkippedAndChatBubblesChangeOnlyOnNewText()
	{
		OpenTable();
		JsonData snapshot = Snapshot();
		snapshot["response"]["tablename"] = "Crafted";
		// A time three seconds ahead lets this crafted snapshot win until real snapshots pass it.
		// The null response that follows must not count as an error, so errorRetry stays 0.
		snapshot["response"]["time"] = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3).ToString();
		Feed(snapshot);
		Table.pollServerResponse(null);
		Until(() => Text("lblTableName") == "Lucky Seven", "snapshots drawn again after stale and null ones");
		Assert.Equal(0, Table.errorRetry);
		// With the fixed large time, the crafted snapshot holds through the one-second wait, and
		// its p2chat opens the bubble at seat 2.
		snapshot["response"]["time"] = "2000000000";
		snapshot["response"]["p2chat"] = "hello";
		Feed(snapshot);
		Assert.Equal("Crafted", Text("lblTableName"));
		EngineHost.Wait(1f);
		Assert.Equal("Crafted", Text("lblTableName"));
		Assert.Equal("hello", Text("btnSit2/pnlPlayer2/pnlBlerb/lblStatic"));
		Assert.True(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
		// The bubble hides within four seconds.
		EngineHost.Wait(4f);
		Assert.False(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
		// Feeding the same chat text again does not reopen the bubble, but new text does.
		Feed(snapshot);
		EngineHost.Wait(0.5f);
		Assert.False(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
		snapshot["response"]["p2chat"] = "bye";
		Feed(snapshot);
		EngineHost.Wait(0.5f);
		Assert.True(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
	}

	static readonly string[] AutoOff = { "btnAutoFoldOff", "btnAutoCheckFoldOff", "btnAutoCheckOff", "btnAutoCallAnyOff" };

	[Fact]
	public void AHandGoesToShowdownAnArmedAutoFoldActsAndChatJackpotAndJumpWork()
	{
		OpenTable();
		Sit();
		Assert.Equal("pnlCallAction", Turn());
		// Raise opens the bet panel, where the slider sets the amount before it is confirmed.
		Click("btnRaise");
		Assert.True(Shown("pnlBetAction"));
		Assert.Null(EngineHost.Set("sldBetAmount", "0.5"));
		Click("btnBetConfirm");
		Until(() => Get<UISprite>("pnlTable/pnlAction4/imgAction").spriteName == "actraise", "my raise on the seat");
		Assert.Equal("pnlCheckAction", Turn());
		// The third, fourth and fifth community cards appear on the flop, turn and river.
		Until(() => Shown("pnlTable/imgCard3"), "the flop");
		Click("btnCheck");
		Assert.Equal("pnlCheckAction", Turn());
		Until(() => Shown("pnlTable/imgCard4"), "the turn");
		Click("btnBet");
		Click("btnBetConfirm");
		Assert.Equal("pnlCheckAction", Turn());
		Until(() => Shown("pnlTable/imgCard5"), "the river");
		Click("btnCheck");
		Until(() => Shown("pnlTable/pnlWinner"), "the winner");
		Assert.Matches(" (wins|split) \\$", Text("pnlTable/pnlWinner/Label"));
		string[] blinds = { "smallblind", "bigblind" };
		// Both blind markers must show on some seats before the next round is played.
		Until(() => blinds.All(b => Enumerable.Range(0, 9).Any(i => Get<UISprite>("pnlTable/pnlAction" + i + "/imgAction").spriteName == b)), "both blinds");
		Until(() => Table.hand == 5, "the next round");

		string[] panels = { "pnlCallAction", "pnlCheckAction" };
		// Each pass either checks or calls on the player's turn, or arms auto-fold while waiting.
		// The loop ends once the script's myAction is fold.
		while (Table.myAction != "fold")
		{
			// armed is read before Until, so once auto-fold is armed the wait no longer stops on
			// the waiting panel.
			bool armed = Get<UISprite>("pnlControls/pnlWaiting/btnAutoFold").spriteName == "btnAutoFold";
			Until(() => Table.myAction == "fold" || (!armed && Shown("pnlControls/pnlWaiting"))
				|| (Table.activePlayerName == me && panels.Any(p => Get<UIPanel>(p).alpha >= 1f)), "a turn", 60);
			if (Table.myAction == "fold") break;
			if (Table.activePlayerName == me) Click(Turn() == "pnlCheckAction" ? "btnCheck" : "btnCall");
			else Click("pnlControls/pnlWaiting/btnAutoFold");
		}
		// The fold marker on the player's seat is fully shown.
		Assert.Equal(1f, Get<UISprite>("btnSit4/pnlPlayer4/imgFold").alpha);

		// The points changed at that round's end; the bet slider's top still bets the whole stack shown.
		Click(Turn() == "pnlCheckAction" ? "btnBet" : "btnRaise");
		Assert.Null(EngineHost.Set("sldBetAmount", "1"));
		Assert.Equal(Text("btnSit4/pnlPlayer4/lblBank"), Text("sldBetAmount/Label"));
		Click("btnBetConfirm");
		Until(() => Table.myAction == "allin", "my all-in");

		Click("btnChat");
		Assert.True(Shown("wdgChat/pnlChat"));
		// Typing into the quick-text button's label sets the line that button sends.
		Type("btnText (3)/Label", "Nice hand!");
		Click("btnText (3)");
		Until(() => !Shown("wdgChat/pnlChat"), "the chat closes");
		Until(() => Text("btnSit4/pnlPlayer4/pnlBlerb/lblStatic") == "Nice hand!" && Shown("btnSit4/pnlPlayer4/pnlBlerb"), "my bubble");
		// The player's chat bubble hides within 4.5 seconds.
		EngineHost.Wait(4.5f);
		Assert.False(Shown("btnSit4/pnlPlayer4/pnlBlerb"));

		// All tiers are set off first, so the clicks show that only one tier is on at a time.
		foreach (string tier in new[] { "Low", "Med", "Hi" })
			Get<UISprite>("pnlJackpot/btnJackpot" + tier).spriteName = "buttonCheckSmallOff";
		Click("pnlJackpot/btnJackpotLow");
		Assert.Equal("buttonCheckSmallOn", Get<UISprite>("pnlJackpot/btnJackpotLow").spriteName);
		Click("pnlJackpot/btnJackpotMed");
		Assert.Equal("buttonCheckSmallOff", Get<UISprite>("pnlJackpot/btnJackpotLow").spriteName);
		Assert.Equal("buttonCheckSmallOn", Get<UISprite>("pnlJackpot/btnJackpotMed").spriteName);

		Click("btnBack");
		Assert.True(Shown("wdgMenu/pnlMenu"));
		// Jump moves to the next table and records the table left, 101, with a trailing comma in
		// JumpedTables; gameID becomes 102.
		Click("btnJump");
		Until(() => Text("lblTableName") == "River Bend", "the next table");
		Assert.Equal("101,", PlayerPrefs.GetString("JumpedTables"));
		Assert.Equal(102, Table.gameID);
	}

	/// <summary>A table whose snapshots are held (a later-timed one was applied) so its state can be set.</summary>
	JsonData Held()
	{
		OpenTable();
		JsonData snapshot = Snapshot();
		Feed(snapshot);
		return snapshot;
	}

	/// <summary>
	/// Hides every action panel with its tween stopped and makes seat 4 the active player, named
	/// me. It then loads the money and hand fields, restarts the turn timer and, after half a
	/// second, returns the panel that finished fading in, or null if none did.
	/// </summary>
	string TurnPanel(float mypot, float tablebet, float playerbet, float mraise, float winpot, int hand)
	{
		foreach (string p in new[] { "pnlCallAction", "pnlCheckAction", "pnlAllinAction", "pnlBetAction" })
		{
			Get<TweenAlpha>(p).enabled = false;
			Get<UIPanel>(p).alpha = 0;
		}
		Table.stopTimer(GameObject.Find("pnlPlayer4"));
		Table.myUsername = Table.activePlayerName = "me";
		Table.activePlayer = 4;
		Table.playerActive = -1;
		Table.activePlayerPanel = "pnlPlayer4";
		Table.timeLastAction = 0;
		Table.mypot = mypot; Table.tablebet = tablebet; Table.playerbet = playerbet;
		Table.mraise = mraise; Table.winpot = winpot; Table.hand = hand;
		Table.StartCoroutine(Table.startTimer());
		EngineHost.Wait(0.5f);
		return new[] { "pnlCallAction", "pnlCheckAction", "pnlAllinAction" }.FirstOrDefault(p => Get<UIPanel>(p).alpha >= 1f);
	}

	[Fact]
	public void TheTurnShowsAllInCallOrCheckByStackAndBets()
	{
		Held();
		// An empty stack shows no panel. A 500 stack facing a 1,000 table bet is offered only an
		// all-in for $500. With 50,000 and 500 already bet, the call is the 1,000 table bet less
		// 500.
		Assert.Null(TurnPanel(0, 1000, 0, 2000, 3000, 6));
		Assert.Equal("pnlAllinAction", TurnPanel(500, 1000, 0, 2000, 3000, 6));
		Assert.Equal("$500", Text("pnlAllinAction/btnAllin/Label"));
		Assert.Equal("pnlCallAction", TurnPanel(50000, 1000, 500, 2000, 3000, 6));
		Assert.Equal("$500", Text("pnlCallAction/btnCall/Label"));
		// With no bet to face, hand 6 shows check, while hand 5 shows call unless mraise is 0.
		Assert.Equal("pnlCheckAction", TurnPanel(50000, 0, 0, 2000, 3000, 6));
		Assert.Equal("pnlCallAction", TurnPanel(50000, 0, 0, 2000, 3000, 5));
		Assert.Equal("pnlCheckAction", TurnPanel(50000, 0, 0, 0, 3000, 5));
		Assert.Equal("pnlCallAction", TurnPanel(50000, 1000, 0, 0, 500, 6));
	}

	[Fact]
	public void BetFromSliderAboveMinimumRaiseOrBigBlind()
	{
		Held();
		// With a 1,000 stack, a 200 minimum raise and a 100 big blind, 0.5 gives $400, and at 1
		// the bet is the whole stack. With no minimum raise, 0.5 gives $325. A minimum raise above
		// the stack pins even 0.1 at $1,000.
		Table.mypot = 1000; Table.mraise = 200; Table.bigBlind = 100;
		Assert.Null(EngineHost.Set("sldBetAmount", "0.5"));
		Assert.Equal("$400", Text("sldBetAmount/Label"));
		Assert.Null(EngineHost.Set("sldBetAmount", "1"));
		Assert.Equal(1000f, Table.myBetAmount);
		Table.mraise = 0;
		Assert.Null(EngineHost.Set("sldBetAmount", "0.5"));
		Assert.Equal("$325", Text("sldBetAmount/Label"));
		Table.mraise = 2000;
		Assert.Null(EngineHost.Set("sldBetAmount", "0.1"));
		Assert.Equal("$1,000", Text("sldBetAmount/Label"));
	}

	/// <summary>
	/// Clears the waiting controls, then arms the named buttons by writing their sprite names;
	/// btnAutoCheck is written onto the btnAutoCall button. It empties playerMove and lets
	/// showControls act. The move written to usr is returned without its &amp;action= prefix, or
	/// null when none was written.
	/// </summary>
	string AutoAction(float callamount, float autoCall, params string[] armed)
	{
		Table.resetWaitControls();
		foreach (string sprite in armed)
			Get<UISprite>("pnlControls/pnlWaiting/" + (sprite == "btnAutoCheck" ? "btnAutoCall" : sprite)).spriteName = sprite;
		Table.usr.SetField("playerMove", "");
		Table.callamount = callamount;
		Table.autoCall = autoCall;
		Table.showControls("pnlCallAction");
		string move = JsonMapper.ToObject(Table.usr.ToString())["playerMove"].ToString();
		return move == "" ? null : move.Replace("&action=", "");
	}

	[Fact]
	public void AutoActionsArmOneAtATimeAndActInPriorityOrder()
	{
		Held();
		Table.mypot = 50000;
		// Arming call-any disarms fold, so only one auto action is armed at a time.
		Click("pnlControls/pnlWaiting/btnAutoFold");
		Click("pnlControls/pnlWaiting/btnAutoCallAny");
		Assert.Equal("btnAutoFoldOff", Get<UISprite>("pnlControls/pnlWaiting/btnAutoFold").spriteName);
		Assert.Equal("btnAutoCallAny", Get<UISprite>("pnlControls/pnlWaiting/btnAutoCallAny").spriteName);

		// Fold wins over call-any when both are armed. Auto-call acts only when the call matches
		// the armed 500, not at 800. Check-fold checks when nothing is owed and folds otherwise,
		// and call-any checks when nothing is owed.
		Assert.Equal("fold", AutoAction(500, 0, "btnAutoFold", "btnAutoCallAny"));
		Assert.Equal("call", AutoAction(500, 500, "btnAutoCall"));
		Assert.Null(AutoAction(800, 500, "btnAutoCall"));
		Assert.Equal("check", AutoAction(0, 0, "btnAutoCheck"));
		Assert.Equal("call", AutoAction(500, 0, "btnAutoCallAny", "btnAutoCheckFold"));
		Assert.Equal("check", AutoAction(0, 0, "btnAutoCallAny"));
		Assert.Equal("check", AutoAction(0, 0, "btnAutoCheckFold"));
		Assert.Equal("fold", AutoAction(500, 0, "btnAutoCheckFold"));
		Assert.Null(AutoAction(500, 0));
	}

	[Fact]
	public void RepeatedSoundsAndSpeechAreSuppressed()
	{
		Held();
		System.IO.TextWriter before = System.Console.Error;
		System.IO.StringWriter log = new System.IO.StringWriter();
		// Sound and speech lines go to the error stream, which is captured to see which ones
		// played; the finally restores it.
		System.Console.SetError(log);
		try
		{
			// With serialNumber equal to lastSerialNumber the fold sound is skipped, and a changed
			// lastSerialNumber lets allin play.
			Table.serialNumber = Table.lastSerialNumber = "Rosa calls";
			Table.PlaySoundFile("fold");
			Table.lastSerialNumber = "Milo checks";
			Table.PlaySoundFile("allin");
			Get<UIToggle>("chkVoice").value = true;
			Table.lastStatus = "";
			Table.timeLastStatus = 0;
			// Ann is spoken. Neither Bob line is spoken, right after Ann or with the last status
			// moved four seconds back. Cy is spoken, and with voice off Dee is not.
			Table.TextToSpeech("Ann folds");
			Table.TextToSpeech("Bob calls");
			Table.timeLastStatus = System.DateTime.Now.AddSeconds(-4).Ticks;
			Table.TextToSpeech("Bob calls");
			Table.TextToSpeech("Cy checks");
			Table.timeLastStatus = System.DateTime.Now.AddSeconds(-4).Ticks;
			Get<UIToggle>("chkVoice").value = false;
			Table.TextToSpeech("Dee bets");
		}
		finally { System.Console.SetError(before); }
		string said = log.ToString();
		Assert.DoesNotContain("Playing Sound fold", said);
		Assert.Contains("Playing Sound allin", said);
		Assert.Contains("Playing Sound shock1", said);
		Assert.Contains("TTS says: Ann folds", said);
		Assert.DoesNotContain("TTS says: Bob calls", said);
		Assert.Contains("TTS says: Cy checks", said);
		Assert.DoesNotContain("TTS says: Dee bets", said);
		Assert.Equal(1, PlayerPrefs.GetInt("Voice"));
	}

	[Fact]
	public void JackpotAnswersLevelUpAndJackpotWinPanels()
	{
		JsonData snapshot = Held();
		foreach (string tier in new[] { "Low", "Med", "Hi" })
			Get<UISprite>("pnlJackpot/btnJackpot" + tier).spriteName = "buttonCheckSmallOff";
		Click("pnlJackpot/btnJackpotHi");
		// Unseated, a jackpot click is refused with this message and the tier stays off.
		Assert.Equal("You must be seated to enter Jackpot.", Text("pnlJackpot/lblJackpot"));
		Assert.Equal("buttonCheckSmallOff", Get<UISprite>("pnlJackpot/btnJackpotHi").spriteName);
		Get<UISprite>("pnlJackpot/btnJackpotMed").spriteName = "buttonCheckSmallOn";
		// A jackpotResponse of 1 keeps the tier on; 0 turns it off and shows the bank message.
		Table.jackpotResponse("1");
		Assert.Equal("buttonCheckSmallOn", Get<UISprite>("pnlJackpot/btnJackpotMed").spriteName);
		Table.jackpotResponse("0");
		Assert.Equal("You don't have enough in your bank.", Text("pnlJackpot/lblJackpot"));
		Assert.Equal("buttonCheckSmallOff", Get<UISprite>("pnlJackpot/btnJackpotMed").spriteName);

		// Points going from 100 to 150 show +50. The level change opens the level-up panel within
		// the four seconds waited.
		snapshot["response"]["points"] = "100";
		snapshot["response"]["level"] = "Level 3";
		Feed(snapshot);
		snapshot["response"]["points"] = "150";
		snapshot["response"]["level"] = "Level 4";
		Feed(snapshot);
		Assert.Equal("+50 points", Text("pnlPoints/lblPoints"));
		EngineHost.Wait(4f);
		Assert.True(Shown("pnlLevelUp"));
		Assert.Equal("Level 4", Text("pnlLevelUp/lblDetails"));
		Click("btnLevelUp");
		EngineHost.Wait(0.5f);
		Assert.False(Shown("pnlLevelUp"));

		// A snapshot with a jackpotWin amount opens the win panel showing that amount.
		snapshot["response"]["hand"] = "14";
		snapshot["response"]["winner1"] = "Rosa";
		snapshot["response"]["jackpotWin"] = "25000";
		snapshot["response"]["jackpotKey"] = "Rosa: Three Kings";
		Feed(snapshot);
		EngineHost.Wait(0.5f);
		Assert.True(Shown("pnlJackpotWin"));
		Assert.Equal("$25,000", Text("pnlJackpotWin/lblTitle"));
		Click("pnlJackpotWin/btnJackpotOK");
		EngineHost.Wait(0.5f);
		Assert.False(Shown("pnlJackpotWin"));
	}

	[Fact]
	public void MenuStandsUpAndLeavesAndASeatOpensItsPlayersProfile()
	{
		OpenTable();
		Sit();
		Click("btnBack");
		EngineHost.Wait(0.6f);
		Assert.True(Shown("wdgMenu/pnlMenu"));
		Assert.Equal(822, Get<UIWidget>("wdgMenu").height);
		Click("btnCancelBack");
		EngineHost.Wait(0.6f);
		Assert.False(Shown("wdgMenu/pnlMenu"));
		Click("btnStandUp");
		// Standing up sets myPos to -1, and seat 4 shows Loading.
		Until(() => Table.myPos == -1 && Text("btnSit4/pnlPlayer4/lblName") == "Loading", "standing up");

		int rosa = Enumerable.Range(0, 9).First(i => Text("btnSit" + i + "/pnlPlayer" + i + "/lblName") == "Rosa");
		// Clicking an occupied seat hides its avatar and enables the seat's profile button, which
		// opens that player's Profile.
		Click("btnSit" + rosa);
		Assert.Equal(0f, Get<UITexture>("btnSit" + rosa + "/pnlPlayer" + rosa + "/imgAvatar").alpha);
		Assert.True(Get<UIButton>("btnSit" + rosa + "/pnlPlayer" + rosa + "/btnProfile").isEnabled);
		Click("btnSit" + rosa + "/pnlPlayer" + rosa + "/btnProfile");
		Assert.Equal("Profile", EngineHost.Level);
		Assert.Equal("Rosa", Text("StaticPlayerName"));
		Click("btnBack");
		Until(() => EngineHost.Level == "Poker" && Text("lblTableName") == "Lucky Seven", "back at the table");

		// Right after the toggle is set off, Vibrate still reads 1. The reloaded table then shows
		// the toggle off.
		Assert.Null(EngineHost.Set("chkVibrate", "false"));
		Assert.Equal(1, PlayerPrefs.GetInt("Vibrate"));
		Click("btnBack");
		Click("btnBackNow");
		Until(() => EngineHost.Level == "Home", "Home");
		Load("Poker");
		Assert.False(Get<UIToggle>("chkVibrate").value);
	}

	[Fact]
	public void LostConnectionRetriesThenGoesToError()
	{
		OpenTable();
		// With the server address pointed where the test expects no answer, reloading Poker should
		// retry and then switch to the Error level; Until allows 60 seconds.
		PlayerPrefs.SetString("server", "http://127.0.0.1:9/api2.5/");
		Load("Poker");
		Until(() => EngineHost.Level == "Error", "the error screen", 60);
	}
}

using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class PokerTests : GameTest
{
	public PokerTests(ServerFixture server) : base(server) { }

	scenePoker Table { get { return (scenePoker)EngineHost.SceneScript; } }
	string me;

	void OpenTable(string button = "btnCashGamePlay", string table = "Lucky Seven")
	{
		me = Unique("ace");
		SignUp(me);
		Click(button);
		Until(() => EngineHost.Level == "Poker" && Text("lblTableName") == table, "the table drawn");
	}

	void Sit()
	{
		Until(() => GameObject.Find("viewBuyIn").activeSelf, "the buy-in");
		Assert.Null(EngineHost.Set("sldBuyInAmount", "0.5"));
		Click("btnBuyInOK");
		Until(() => Text("btnSit4/pnlPlayer4/lblName") == me && Get<UISprite>("btnSit4/pnlPlayer4/pnlCards/cardA").spriteName != "", "seated with cards");
	}

	/// <summary>Waits for the player's turn, its panel fully shown, and gives the panel.</summary>
	string Turn()
	{
		string[] panels = { "pnlCallAction", "pnlCheckAction", "pnlAllinAction" };
		Until(() => Table.activePlayerName == me && panels.Any(p => Get<UIPanel>(p).alpha >= 1f), "my turn");
		return panels.First(p => Get<UIPanel>(p).alpha >= 1f);
	}

	/// <summary>A snapshot as the server sends it, then applied with a time no later one beats.</summary>
	JsonData Snapshot()
	{
		string json = null;
		Table.socket.On("gotPoker", e => json = e.data.ToString());
		Until(() => json != null, "a snapshot");
		JsonData snapshot = JsonMapper.ToObject(json);
		snapshot["response"]["time"] = "2000000000";
		return snapshot;
	}

	void Feed(JsonData snapshot)
	{
		snapshot["response"] = snapshot["response"];
		Table.pollServerResponse(snapshot.ToJson());
	}

	[Fact]
	public void TableDrawsSnapshotsAndSeatsThePlayerAtFourAfterBuyIn()
	{
		OpenTable();
		Assert.Contains(Enumerable.Range(0, 9), i => Text("btnSit" + i + "/pnlPlayer" + i + "/lblName") == "Rosa");
		Assert.Equal("tableGreen", Get<UISprite>("pnlTable/imgTable").spriteName);
		Assert.Equal("$25,000", Text("pnlJackpot/btnJackpotLow/Label"));
		Assert.Equal("signalExcellent", Get<UISprite>("pnlTable/imgLatency").spriteName);
		Assert.False(Get<UIButton>("btnChat").isEnabled);
		Sit();
		Assert.Equal("$100,000", Text("sldBuyInAmount/Static"));
		Assert.Equal(4, Table.myPos);
		Assert.True(Get<UIButton>("btnChat").isEnabled);
		Until(() => Text("lblStatus") != "" && Text("btnSit4/pnlPlayer4/lblBank").StartsWith("$9"), "the stack drawn");
	}

	[Fact]
	public void CardsAreCleanedForTheRankRequest()
	{
		OpenTable();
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
		Until(() => Table.maxBuyIn > 0, "the table's limits");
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
		snapshot["response"]["p2chat"] = "hello";
		Feed(snapshot);
		Assert.Equal("Crafted", Text("lblTableName"));
		EngineHost.Wait(1f);
		Assert.Equal("Crafted", Text("lblTableName"));
		Assert.Equal("hello", Text("btnSit2/pnlPlayer2/pnlBlerb/lblStatic"));
		Assert.True(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
		EngineHost.Wait(4f);
		Assert.False(Shown("btnSit2/pnlPlayer2/pnlBlerb"));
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
		Click("btnRaise");
		Assert.True(Shown("pnlBetAction"));
		Assert.Null(EngineHost.Set("sldBetAmount", "0.5"));
		Click("btnBetConfirm");
		Until(() => Get<UISprite>("pnlTable/pnlAction4/imgAction").spriteName == "actraise", "my raise on the seat");
		Assert.Equal("pnlCheckAction", Turn());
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
		Until(() => Table.hand == 5, "the next round");

		while (Get<UISprite>("pnlControls/pnlWaiting/btnAutoFold").spriteName == "btnAutoFoldOff")
		{
			Until(() => Shown("pnlControls/pnlWaiting") || Table.activePlayerName == me, "a turn");
			if (Table.activePlayerName == me) Click(Turn() == "pnlCheckAction" ? "btnCheck" : "btnCall");
			else Click("pnlControls/pnlWaiting/btnAutoFold");
		}
		Until(() => Table.myAction == "fold", "the armed fold acts");
		Assert.Equal(1f, Get<UISprite>("btnSit4/pnlPlayer4/imgFold").alpha);

		Click("btnChat");
		Assert.True(Shown("wdgChat/pnlChat"));
		Type("btnText (3)/Label", "Nice hand!");
		Click("btnText (3)");
		Until(() => !Shown("wdgChat/pnlChat"), "the chat closes");
		Until(() => Text("btnSit4/pnlPlayer4/pnlBlerb/lblStatic") == "Nice hand!" && Shown("btnSit4/pnlPlayer4/pnlBlerb"), "my bubble");
		EngineHost.Wait(4.5f);
		Assert.False(Shown("btnSit4/pnlPlayer4/pnlBlerb"));

		foreach (string tier in new[] { "Low", "Med", "Hi" })
			Get<UISprite>("pnlJackpot/btnJackpot" + tier).spriteName = "buttonCheckSmallOff";
		Click("pnlJackpot/btnJackpotLow");
		Assert.Equal("buttonCheckSmallOn", Get<UISprite>("pnlJackpot/btnJackpotLow").spriteName);
		Click("pnlJackpot/btnJackpotMed");
		Assert.Equal("buttonCheckSmallOff", Get<UISprite>("pnlJackpot/btnJackpotLow").spriteName);
		Assert.Equal("buttonCheckSmallOn", Get<UISprite>("pnlJackpot/btnJackpotMed").spriteName);

		Click("btnBack");
		Assert.True(Shown("wdgMenu/pnlMenu"));
		Click("btnJump");
		Until(() => Text("lblTableName") == "River Bend", "the next table");
		Assert.Equal("101,", PlayerPrefs.GetString("JumpedTables"));
		Assert.Equal(102, Table.gameID);
	}
}

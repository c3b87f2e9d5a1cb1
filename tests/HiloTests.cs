/*
 * Plays the Hilo level, where the player stakes chips on whether the next card is higher or lower
 * than the shown one. The tests then check the bank after cash-out or a refused guess. Value turns
 * a card sprite name into a rank. Drawn waits for a fresh round, shown by a face-down second card
 * and a dollar amount in lblWin.
 */
using UnityEngine;
using Xunit;

public class HiloTests : GameTest
{
	public HiloTests(ServerFixture server) : base(server) { }

	static int Value(string card)
	{
		// The last character is the suit, so 10H gives 10 and QS gives 12; J through A become 11
		// to 14.
		string rank = card.Substring(0, card.Length - 1);
		return "JQKA".Contains(rank) ? 11 + "JQKA".IndexOf(rank) : int.Parse(rank);
	}

	string Card(string path) { return Get<UISprite>(path).spriteName; }

	void Drawn() { Until(() => Card("myCard2") == "facedown" && Text("lblWin").StartsWith("$"), "a new card"); }

	[Fact]
	public void GuessesWinOrLoseByTheNextCardAndFiveWinsCashOut()
	{
		SignUp(Unique("uma"));
		Click("btnHilo");
		Drawn();
		Assert.Equal("$0", Text("lblWin"));
		Click("btnStakeLo");
		Assert.Equal("$1,000", Text("lblStake"));
		// The stake steps by $1,000 and stays between $1,000 and $10,000. Twelve raises stop at
		// the top, and nine drops from there come back to the bottom.
		for (int i = 0; i < 12; i++) Click("btnStakeHi");
		Assert.Equal("$10,000", Text("lblStake"));
		for (int i = 0; i < 9; i++) Click("btnStakeLo");
		Assert.Equal("$1,000", Text("lblStake"));

		int guesses = 0, staked = 0;
		bool streak = false;
		while (Get<UISprite>("btnCashout").alpha < 1f)
		{
			Assert.True(++guesses < 300, "five wins in a row");
			int first = Value(Card("myCard1"));
			// The test guesses higher below rank 8. Equal ranks count as a loss in the won check.
			bool hi = first < 8;
			// A $1,000 stake is added only for a guess that starts a new streak; guesses made
			// during a winning streak add nothing.
			if (!streak) staked += 1000;
			Click(hi ? "btnHi" : "btnLo");
			Until(() => Text("lblWin").StartsWith("YOU"), "the result");
			int second = Value(Card("myCard2"));
			bool won = hi ? second > first : second < first;
			Assert.Equal(won ? "YOU WIN!" : "YOU LOSE", Text("lblWin"));
			Assert.Equal(won ? "wincard" : "wrongcard", Card("myCard2/win"));
			streak = won;
			Drawn();
		}
		Click("btnCashout");
		Assert.Equal("$0", Text("lblWin"));
		Assert.Equal(0f, Get<UISprite>("btnCashout").alpha);

		Click("btnStore");
		Assert.True(GameObject.Find("vBuyChips").activeSelf);
		Click("btnBuyChips6");
		Assert.Equal("Purchase cancelled...", Text("pnlNotify/StaticText"));
		Click("btnCloseBuyChips");
		Assert.False(GameObject.Find("vBuyChips").activeSelf);
		Click("btnBack");
		Assert.Equal("Home", EngineHost.Level);
		Assert.Equal((250000 - staked + 32000).ToString(), PlayerPrefs.GetString("playerBankAmount"));
	}

	[Fact]
	public void AGuessWithoutMoneyAsksToBuyChips()
	{
		string rich = Unique("vic");
		SignUp(rich);
		SignUp(Unique("wes"));
		Load("TransferChips");
		Type("txtUsername", rich);
		// Sending 249500 of the 250000 start leaves 500, which is below the $1,000 stake.
		Type("txtAmount", "249500");
		Click("btnSend");
		Click("btnHilo");
		Drawn();
		Click("btnHi");
		Assert.Equal("BUY CHIPS", Text("lblWin"));
		Assert.Equal(0f, Get<UISprite>("chipHi").alpha);
	}
}

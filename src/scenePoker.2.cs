/*
 * Runs a multiplayer poker table scene. Start finds the nine action panels and nine player panels,
 * builds the shared usr JSON payload, registers socket handlers, may ask to join a seat, and then
 * starts the poll and sync loops. Each loop either emits a socket event or awaits an HTTP call on
 * the poker helper, and the reply goes to pollServerResponse or syncServerResponse. Button
 * handlers send moves through sendAction, which also chains stand-up, leave and table-jump steps.
 * Update calls checkLatency every frame, which shows a signal icon and retries the connection
 * after five quiet seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using SocketIO;
using Boo.Lang.Runtime;
using UnityScript.Lang;

public partial class scenePoker : MonoBehaviour
{
	/// <summary>
	/// Places seat i's action panel at a fixed world-space offset from that seat's player panel. i
	/// is a boxed int, expected 0–8 as filled in Start. Nothing moves once displayedWinners is set,
	/// so winner layouts are kept. Seats 0 and 8 share the offset (+0.12, −0.45), as do seats 3 and
	/// 4. Any other i gets no offset, so the panel lands on the player panel's position.
	/// </summary>
	virtual public void ResetAction(object i)
	{
		if ( displayedWinners) { return; }
		float xpos;
		float ypos;
		xpos = playerPanel[((int) (RuntimeServices.UnboxInt32(i))) ].GetComponent< UIPanel >().transform.position.x;
		ypos = playerPanel[((int) (RuntimeServices.UnboxInt32(i))) ].GetComponent< UIPanel >().transform.position.y;
		if ( RuntimeServices.EqualityOperator(i, 0) ) {
			xpos = (float) (xpos + 0.12f);
			ypos = (float) (ypos + -0.45f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 1) ) {
			xpos = (float) (xpos + -0.15f);
			ypos = (float) (ypos + -0.35f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 2) ) {
			xpos = (float) (xpos + -0.2f);
			ypos = (float) (ypos + 0.05f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 3) ) {
			xpos = (float) (xpos + 0.1f);
			ypos = (float) (ypos + 0.1f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 4) ) {
			xpos = (float) (xpos + 0.1f);
			ypos = (float) (ypos + 0.1f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 5) ) {
			xpos = (float) (xpos + 0.4f);
			ypos = (float) (ypos + 0);
		}
		else if ( RuntimeServices.EqualityOperator(i, 6) ) {
			xpos = (float) (xpos + 0.45f);
			ypos = (float) (ypos + -0.2f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 7) ) {
			xpos = (float) (xpos + 0.4f);
			ypos = (float) (ypos + -0.35f);
		}
		else if ( RuntimeServices.EqualityOperator(i, 8) ) {
			xpos = (float) (xpos + 0.12f);
			ypos = (float) (ypos + -0.45f);
		}
		float xtmp;
		Vector3 ztmp;
		// A transform position is a struct, so it is copied, edited and written back. x and y are
		// set in two passes, which leaves z unchanged.
		ztmp = GameObject.Find(playerAction[((int) (RuntimeServices.UnboxInt32(i))) ].name).GetComponent< UIPanel >().transform.position;
		ztmp.x = (float) (xtmp = xpos);
		GameObject.Find(playerAction[((int) (RuntimeServices.UnboxInt32(i))) ].name).GetComponent< UIPanel >().transform.position =  ztmp;
		float ytmp;
		Vector3 ztmp_0;
		ztmp_0 = GameObject.Find(playerAction[((int) (RuntimeServices.UnboxInt32(i))) ].name).GetComponent< UIPanel >().transform.position;
		ztmp_0.y = (float) (ytmp = ypos);
		GameObject.Find(playerAction[((int) (RuntimeServices.UnboxInt32(i))) ].name).GetComponent< UIPanel >().transform.position =  ztmp_0;
	}

	/// <summary>
	/// Animates a chip for seat i. The target is the seat button's local position plus a per-seat
	/// offset plus (movex, movey). Example: seat 0 with its button at (0, −200) gives xpos −60 and
	/// ypos −290, so the target is (40, −390). The tween then runs from (100, 74) to that point
	/// over 2 seconds.
	/// </summary>
	virtual public void PayoutAction(int i)
	{
		float xpos;
		float ypos;
		xpos = GameObject.Find("btnSit" + i).GetComponent< UIButton >().transform.localPosition.x;
		ypos = GameObject.Find("btnSit" + i).GetComponent< UIButton >().transform.localPosition.y;
		int movex;
		int movey;
		int startx;
		int starty;
		starty = 74;
		startx = 100;
		movex = 100;
		movey = -100;
		if ( i == 0) { xpos = xpos + -60; ypos = ypos + -90; }
		else if ( i == 1) { xpos = xpos + -110; ypos = ypos + -30; }
		else if ( i == 2) { xpos = xpos + -95; ypos = ypos + 30; }
		else if ( i == 3) { xpos = xpos + -50; ypos = ypos + 80; }
		else if ( i == 4) { xpos = xpos + -70; ypos = ypos + 110; }
		else if ( i == 5) { xpos = xpos + 50; ypos = ypos + 60; }
		else if ( i == 6) { xpos = xpos + 90; ypos = ypos + 10; }
		else if ( i == 7) { xpos = xpos + 90; ypos = ypos + -50; }
		else if ( i == 8) { xpos = xpos + 50; ypos = ypos + -100; }
		// Switches the action icon to the chip sprite before the panel is shown.
		GameObject.Find(playerAction[i].name + "/imgAction").GetComponent< UISprite >().spriteName = "chip";
		float xtmp;
		Vector3 ztmp;
		// Sets the panel's world-space x and y to the start values. The tween below works in local
		// position.
		ztmp = GameObject.Find(playerAction[i].name).GetComponent< UIPanel >().transform.position;
		ztmp.x = (float) (xtmp = startx);
		GameObject.Find(playerAction[i].name).GetComponent< UIPanel >().transform.position =  ztmp;
		float ytmp;
		Vector3 ztmp_0;
		ztmp_0 = GameObject.Find(playerAction[i].name).GetComponent< UIPanel >().transform.position;
		ztmp_0.y = (float) (ytmp = starty);
		GameObject.Find(playerAction[i].name).GetComponent< UIPanel >().transform.position =  ztmp_0;
		UILabel winAmount;
		winAmount = GameObject.Find(playerAction[i].name + "/widget/lblAmount").GetComponent< UILabel >();
		object tmp;
		tmp = default(string);
		// If the seat's pot entry is not already a string, it is coerced to one before it is shown
		// in the label.
		if (!((tmp = winPots[i]) is String))
		{
			tmp = RuntimeServices.Coerce(tmp, typeof(string));
		}
		winAmount.text = (string) tmp;
		// Makes the panel fully visible while the shared win-pot panel fades out over 0.3 s.
		GameObject.Find(playerAction[i].name).GetComponent< UIPanel >().alpha = (float) 1;
		TweenAlpha.Begin(GameObject.Find("pnlTable/pnlWinPot"), 0.3f, (float) 0);
		Vector3 from;
		Vector3 to;
		TweenPosition tpos;
		from = (new Vector3(xpos + movex, ypos + movey, ((float) (0))));
		to = (new Vector3(startx, starty, ((float) (0))));
		// Begin sets up the tween, and from and to are then assigned explicitly. The chip
		// therefore travels from (startx, starty) toward the seat-based point, not from the
		// panel's current position.
		tpos = TweenPosition.Begin(GameObject.Find(playerAction[i].name), 2, from);
		tpos.delay = (float) 0;
		tpos.duration = (float) 2;
		tpos.from = to;
		tpos.to = from;
		tpos.Play(true);
	}

	virtual public void TestOpen(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Open received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// Handler for the "poker" socket event. It passes the payload to the same pollServerResponse
	/// used by HTTP polling, so both transports share one code path.
	/// </summary>
	virtual public void gotPoker(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Poker received: " + e.name + " " + e.data);
		pollServerResponse( e.data);
	}

	virtual public void gotChat(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotChat received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// A null payload is ignored. Any other payload goes to updateRank to refresh the hand meter.
	/// </summary>
	virtual public void gotRank(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotRank received: " + e.name + " " + e.data);
		if ( RuntimeServices.EqualityOperator(e.data, null) ) {
			return;
		}
		updateRank( e.data);
	}

	virtual public void gotJoinGame(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] gotJoinGame received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// The sync reply goes to syncServerResponse, which also restarts pollServer. This keeps the
	/// socket loop going.
	/// </summary>
	virtual public void gotSync(SocketIO.SocketIOEvent e)
	{
		syncServerResponse( e.data);
	}

	virtual public void gotPlayerMove(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Move received: " + e.name + " " + e.data);
	}

	virtual public void TestError(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Error received: " + e.name + " " + e.data);
	}

	virtual public void TestClose(SocketIO.SocketIOEvent e)
	{
		Debug.Log("[SocketIO] Close received: " + e.name + " " + e.data);
	}

	/// <summary>
	/// Chat preset button handler. The clicked button's Label text becomes the message.
	/// </summary>
	virtual public void btnChatText(GameObject go)
	{
		StartCoroutine(Text(go));
	}

	/// <summary>
	/// Closes the chat panel, sends the URL-escaped label text to chat.php and waits for the reply
	/// before logging poker.data.
	/// </summary>
	virtual public IEnumerator Text(GameObject go)
	{
		Debug.Log("btnText0");
		this.btnCloseChat();
		yield return StartCoroutine(poker.api("chat.php?txt=" + WWW.EscapeURL(go.transform.Find("Label").GetComponent< UILabel >().text)));
		Debug.Log("Chat: " + poker.data);
		this.Invoke("ClearChat", 3);
	}

	/// <summary>
	/// Sends an empty txt to chat.php.
	/// </summary>
	virtual public IEnumerator ClearChat()
	{
		yield return StartCoroutine(poker.api("chat.php?txt="));
	}

	/// <summary>
	/// Startup order matters. InitGameRoutine is started without waiting, and setup.php is awaited
	/// before the panels are looked up. The playerAction and playerPanel arrays must be filled here
	/// before ResetAction, PayoutAction or the CloseChatWindow methods run.
	/// </summary>
	virtual public IEnumerator Start()
	{
		StartCoroutine(new InitGameRoutine(this).GetEnumerator());
		checkLatency();
		yield return StartCoroutine(poker.api("setup.php?pos=0"));
		playerAction[0] = GameObject.Find("pnlTable/pnlAction0");
		playerAction[1] = GameObject.Find("pnlTable/pnlAction1");
		playerAction[2] = GameObject.Find("pnlTable/pnlAction2");
		playerAction[3] = GameObject.Find("pnlTable/pnlAction3");
		playerAction[4] = GameObject.Find("pnlTable/pnlAction4");
		playerAction[5] = GameObject.Find("pnlTable/pnlAction5");
		playerAction[6] = GameObject.Find("pnlTable/pnlAction6");
		playerAction[7] = GameObject.Find("pnlTable/pnlAction7");
		playerAction[8] = GameObject.Find("pnlTable/pnlAction8");
		playerPanel[0] = GameObject.Find("btnSit0/pnlPlayer0");
		playerPanel[1] = GameObject.Find("btnSit1/pnlPlayer1");
		playerPanel[2] = GameObject.Find("btnSit2/pnlPlayer2");
		playerPanel[3] = GameObject.Find("btnSit3/pnlPlayer3");
		playerPanel[4] = GameObject.Find("btnSit4/pnlPlayer4");
		playerPanel[5] = GameObject.Find("btnSit5/pnlPlayer5");
		playerPanel[6] = GameObject.Find("btnSit6/pnlPlayer6");
		playerPanel[7] = GameObject.Find("btnSit7/pnlPlayer7");
		playerPanel[8] = GameObject.Find("btnSit8/pnlPlayer8");
		JSONObject data;
		JSONObject data2;
		JSONObject betAmounts;
		string joinPos;
		data = new JSONObject();
		// data and data2 carry the game id, the user id and player 1. Both are appended to usr
		// below when sockets are used.
		data.SetField("gameid", PlayerPrefs.GetInt("gameID"));
		data.SetField("userid", PlayerPrefs.GetInt("userID"));
		data.SetField("player", 1);
		data2 = new JSONObject();
		data2.SetField("gameid", PlayerPrefs.GetInt("gameID"));
		data2.SetField("userid", PlayerPrefs.GetInt("userID"));
		data2.SetField("player", 1);
		// Default bet payload appended to usr: amount "2", type Raise, c 0.
		betAmounts = new JSONObject();
		betAmounts.SetField("betamount", "2");
		betAmounts.SetField("type", "Raise");
		betAmounts.SetField("c", (int) 0);
		gameID = strToInt(PlayerPrefs.GetString("gameID"));
		// The big blind is read from a per-table key. For example, gameID 12 gives
		// "TABLE12BIGBLIND".
		poker.setBigBlind(PlayerPrefs.GetFloat("TABLE" + PlayerPrefs.GetInt("gameID") + "BIGBLIND"));
		// Handlers are registered and usr is filled only in socket mode. usr is the object emitted
		// with every later socket request.
		if ( useSockets) {
			socket.On("open", TestOpen);
			socket.On("poker", gotPoker);
			socket.On("chat", gotChat);
			socket.On("sync", gotSync);
			socket.On("move", gotPlayerMove);
			socket.On("error", TestError);
			socket.On("close", TestClose);
			socket.On("joinGame", gotJoinGame);
			socket.On("rank", gotRank);
			usr.SetField("gameID", gameID);
			usr.Add(data);
			usr.Add(data2);
			usr.Add(betAmounts);
		}
		// The first table state is fetched over HTTP and awaited before any join attempt.
		yield return StartCoroutine(poker.api("get_poker.php?f=1"));
		// A join is attempted only when join_position exists. For gameType 0 the stored value is
		// read and then overwritten with "Did_Not_Join", so the key stays but holds that marker.
		if ( PlayerPrefs.HasKey("join_position")) {
			yield return StartCoroutine(poker.GetLang("Joining table...", "pnlNotify/StaticText"));
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
			joinPos = PlayerPrefs.GetString("join_position");
			if ( useSockets) {
				if ( PlayerPrefs.GetInt("gameType") == 0) {
					PlayerPrefs.SetString("join_position", "Did_Not_Join");
				}
				usr.SetField("join_position", joinPos);
				socket.Emit("get_joinGame", usr);
			}
		}
		// Both loops fire once here. pollServer is started again from syncServerResponse and
		// trySocket.
		StartCoroutine(pollServer());
		StartCoroutine(syncServer());
		yield break;
	}

	virtual public void Update()
	{
		checkLatency();
	}

	/// <summary>
	/// Each btnBuyENG handler passes its own store item id to buyChips.
	/// </summary>
	virtual public void btnBuyENG1()
	{
		buyChips("eng1");
	}

	virtual public void btnBuyENG2()
	{
		buyChips("eng2");
	}

	virtual public void btnBuyENG3()
	{
		buyChips("eng3");
	}

	virtual public void btnBuyENG4()
	{
		buyChips("eng4");
	}

	virtual public void btnBuyENG5()
	{
		buyChips("eng5");
	}

	virtual public void btnBuyENG6()
	{
		buyChips("eng6");
	}

	virtual public void btnCloseBuyChips()
	{
		NGUITools.SetActive(vBuyChips, false);
	}

	/// <summary>
	/// Hides the buy-in dialog and starts joinTable with 4.
	/// </summary>
	virtual public void btnBuyInOK()
	{
		NGUITools.SetActive(vBuyIn, false);
		StartCoroutine(joinTable(4));
	}

	virtual public void btnBuyIn()
	{
		NGUITools.SetActive(vBuyIn, true);
	}

	virtual public void btnCloseBuyIn()
	{
		NGUITools.SetActive(vBuyIn, false);
	}

	/// <summary>
	/// Opens the menu by tweening its height to 822 and fading it in. btnCancelBack reverses this.
	/// </summary>
	virtual public void btnBack()
	{
		TweenHeight.Begin(GameObject.Find("wdgMenu").GetComponent< UIWidget >(), 0.3f, 822);
		TweenAlpha.Begin(GameObject.Find("wdgMenu/pnlMenu"), 0.5f, (float) 1);
	}

	/// <summary>
	/// Sets standUp and leaveGame before folding. sendAction then chains leaveNow, and that "leave"
	/// call loads the lastlevel scene because leaveGame is set.
	/// </summary>
	virtual public void btnBackNow()
	{
		StartCoroutine(poker.GetLang("Leaving table...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
		standUp = true;
		leaveGame = true;
		StartCoroutine(sendAction("fold", 0));
	}

	virtual public void btnChat()
	{
		TweenHeight.Begin(GameObject.Find("wdgChat").GetComponent< UIWidget >(), 0.3f, 822);
		TweenAlpha.Begin(GameObject.Find("wdgChat/pnlChat"), 0.5f, (float) 1);
	}

	virtual public void btnCloseChat()
	{
		TweenHeight.Begin(GameObject.Find("wdgChat").GetComponent< UIWidget >(), 0.5f, 0);
		TweenAlpha.Begin(GameObject.Find("wdgChat/pnlChat"), 0.3f, (float) 0);
	}

	virtual public void btnCancelBack()
	{
		TweenHeight.Begin(GameObject.Find("wdgMenu").GetComponent< UIWidget >(), 0.5f, 0);
		TweenAlpha.Begin(GameObject.Find("wdgMenu/pnlMenu"), 0.3f, (float) 0);
	}

	virtual public void btnBuyChips()
	{
		NGUITools.SetActive(vBuyChips, true);
	}

	/// <summary>
	/// Shows a notice and hands the item to the store. The outcome arrives through onMarketPurchase
	/// or onMarketPurchaseCancelled.
	/// </summary>
	virtual public void buyChips(string item)
	{
		StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
		csInitStore.BuyItem(item);
	}

	virtual public void onMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem pvi)
	{
		StartCoroutine(poker.GetLang("Purchase cancelled...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, (float) 0);
	}

	/// <summary>
	/// Starts validation with the item id and the literal text "receipt". The payload is logged but
	/// not forwarded.
	/// </summary>
	virtual public void onMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, object extra)
	{
		Debug.Log("Store Purchase Complete");
		Debug.Log(payload);
		Debug.Log("Store Purchase End Debug");
		Debug.Log(pvi.ItemId);
		Debug.Log("Store Purchase End PVI");
		StartCoroutine(ValidatePurchase(pvi.ItemId, "receipt"));
	}

	/// <summary>
	/// The local poker shadows the scene's poker field, so purchase.php's reply lands in a separate
	/// instance. this.poker above still refers to the field.
	/// </summary>
	virtual public IEnumerator ValidatePurchase(string itemId, string receipt)
	{
		StartCoroutine(this.poker.GetLang("Purchase complete!", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
		Debug.Log("Validating Purchase");
		Poker poker;
		poker = new Poker();
		yield return StartCoroutine(poker.api("purchase.php?itemNo=" + itemId + "&receipt=" + receipt));
		this.OnPurchaseComplete(poker.data);
	}

	/// <summary>
	/// A reply of "NO" leaves the bank unchanged. Any other reply is stored as the playerBank
	/// string. The notice is faded out in both cases.
	/// </summary>
	virtual public void OnPurchaseComplete(object response)
	{
		if ( RuntimeServices.EqualityOperator(response, "NO") ) {
		}
		else {
			PlayerPrefs.SetString("playerBank", (string) ((string) RuntimeServices.Coerce(response, typeof(string))));
		}
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 0);
		Debug.Log(response);
	}

	/// <summary>
	/// Sets only standUp before folding. sendAction chains a leave without leaveGame, so the scene
	/// stays loaded and the notice is cleared.
	/// </summary>
	virtual public void btnStandUp()
	{
		StartCoroutine(poker.GetLang("Standing up...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
		standUp = true;
		StartCoroutine(sendAction("fold", 0));
	}

	/// <summary>
	/// Sets standUp and jumpTable before folding. The chained leave then calls jumpNow instead of
	/// clearing the notice.
	/// </summary>
	virtual public void btnJump()
	{
		btnCancelBack();
		StartCoroutine(poker.GetLang("Moving table...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
		standUp = true;
		jumpTable = true;
		StartCoroutine(sendAction("fold", 0));
	}

	virtual public void btnFold()
	{
		StartCoroutine(sendAction("fold", 0));
	}

	virtual public void btnCheck()
	{
		StartCoroutine(sendAction("check", 0));
	}

	virtual public void btnCall()
	{
		StartCoroutine(sendAction("call", 0));
	}

	/// <summary>
	/// Resets the slider to 0.02 and records "Bet". btnBetCancel and the bet URL's type field both
	/// use this recorded value.
	/// </summary>
	virtual public void btnBet()
	{
		GameObject.Find("sldBetAmount").GetComponent< UISlider >().value = (float) 0.02f;
		betAction = "Bet";
		showControls("pnlBetAction");
		showBetAmount(0.0f);
	}

	/// <summary>
	/// Bets the whole stack held in mypot.
	/// </summary>
	virtual public void btnAllin()
	{
		myBetAmount = mypot;
		StartCoroutine(sendAction("bet", myBetAmount));
	}

	virtual public void btnRaise()
	{
		GameObject.Find("sldBetAmount").GetComponent< UISlider >().value = (float) 0.02f;
		betAction = "Raise";
		showControls("pnlBetAction");
		showBetAmount(0.0f);
	}

	/// <summary>
	/// Returns to the check panel after a Bet and to the call panel after a Raise.
	/// </summary>
	virtual public void btnBetCancel()
	{
		GameObject.Find("pnlBetAction").GetComponent< UIPanel >().alpha = (float) 0;
		if ( betAction == "Bet") {
			showControls("pnlCheckAction");
		}
		else {
			showControls("pnlCallAction");
		}
	}

	virtual public void btnBetConfirm()
	{
		StartCoroutine(sendAction("bet", myBetAmount));
	}

	/// <summary>
	/// Sends one player action. It hides the controls, stops the timer on pnlPlayer4 and builds the
	/// query. Example: bet 50 with tablebet 100, playerbet 40 and betAction Raise gives
	/// "action=bet&amp;betamount=50&amp;type=Raise&amp;c=60". A fold with standUp set chains leave,
	/// and a leave with jumpTable set chains jump.
	/// </summary>
	virtual public IEnumerator sendAction(string action, float amount)
	{
		JsonData jdata;
		bool tmpb;
		tmpb = true;
		hideControls();
		resetWaitControls();
		stopTimer(GameObject.Find("pnlPlayer4"));
		waitTime = 0;
		string append;
		if ( action == "bet") {
			append = "action=bet&betamount=" + amount.ToString() + "&type=" + betAction + "&c=" + (tablebet - playerbet);
		}
		else {
			append = "action=" + action;
		}
		string url;
		url = "player_move.php?" + append;
		// A leave goes to sitout.php, with leaveGame appended as its bool text.
		if ( action == "leave") {
			url = "sitout.php?" + append + "&leaveGame=" + leaveGame;
		}
		// A jump builds a play.php query. It uses 9 players when CashGameSeats is 0 (otherwise 5)
		// and speed 10 when CashGameSpeed is 0 (otherwise 5).
		if ( action == "jump") {
			StartCoroutine(poker.GetLang("Jumping...", "pnlNotify/StaticText"));
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
			append = "action=process&type=s&budget=" + PlayerPrefs.GetString("JumpBudget");
			if ( PlayerPrefs.GetInt("CashGameSeats") == 0) {
				append = append + "&players=9";
			}
			else {
				append = append + "&players=5";
			}
			if ( PlayerPrefs.GetInt("CashGameSpeed") == 0) {
				append = append + "&speed=10";
			}
			else {
				append = append + "&speed=5";
			}
			string JumpedTables;
			// JumpedTables collects visited ids, separated by commas. For example, "" becomes
			// "12," and later "12,15,". The whole list is sent in the jump field.
			JumpedTables = PlayerPrefs.GetString("JumpedTables");
			JumpedTables = JumpedTables + (gameID + ",");
			PlayerPrefs.SetString("JumpedTables", JumpedTables);
			append = append + "&jump=" + JumpedTables;
			url = "play.php?" + append;
			Debug.Log(url);
		}
		Debug.Log("TEST " + url);
		// Only ordinary moves go over the socket, and they are not awaited. leave and jump always
		// use HTTP and are awaited, so poker.data below holds the last HTTP reply.
		if ( useSockets && action != "leave" && action != "jump") {
			usr.SetField("playerMove", "&" + append);
			socket.Emit("get_playermove",  usr);
		}
		else {
			yield return StartCoroutine(poker.api(url));
		}
		// An empty gameID clears the list and tries jumpNow again. A different id is saved with
		// its seats, the socket is closed and the Poker scene reloads. The same id only hides the
		// notice.
		if ( action == "jump") {
			jdata = JsonMapper.ToObject(poker.data.ToString());
			jumpTable = false;
			if ( jdata[("response")][("gameID")].ToString() == String.Empty) {
				PlayerPrefs.SetString("JumpedTables", String.Empty);
				jumpNow();
			}
			else if ( UnityBuiltins.parseInt(jdata[("response")][("gameID")].ToString()) != gameID) {
				PlayerPrefs.SetString("gameID", jdata[("response")][("gameID")].ToString());
				PlayerPrefs.SetString("seats", jdata[("response")][("seats")].ToString());
				unbindSocket();
				socket.Close();
				Application.LoadLevel("Poker");
			}
			else {
				TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 0);
			}
		}
		// standUp is cleared here so it is acted on once. leaveNow runs this method again with
		// "leave".
		if ( standUp == tmpb) {
			standUp = false;
			leaveNow();
			StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		}
		// A leave with jumpTable still set starts a jump. Otherwise the notice text is cleared and
		// the notice fades out.
		if ( action == "leave") {
			if ( jumpTable) {
				jumpNow();
			}
			else {
				GameObject.Find("pnlNotify/StaticText").GetComponent< UILabel >().text = String.Empty;
				TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 0);
			}
		}
		// Leaving the game, without a pending jump, loads the scene named in the lastlevel pref.
		if ( leaveGame && action == "leave" && !jumpTable) {
			unbindSocket();
			Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
		}
		// The bet trackers are cleared after every action, so the next c value starts from zero.
		callamount = 0;
		tablebet = 0;
		playerbet = 0;
		resetWaitControls();
		Debug.Log("ACTION Response: " + poker.data);
	}

	virtual public void jumpNow()
	{
		StartCoroutine(sendAction("jump", 0));
	}

	virtual public void leaveNow()
	{
		StartCoroutine(sendAction("leave", 0));
	}

	/// <summary>
	/// Turns the ticks since timeNow into seconds (10,000,000 ticks per second). When gameRunning
	/// is false, latency is forced to 0. The icon is excellent up to 1.5, good up to 2.5, poor up
	/// to 3 and connecting above 3.
	/// </summary>
	virtual public void checkLatency()
	{
		UISprite tmp;
		latency = (DateTime.Now.Ticks - timeNow) / 10000000;
		if ( !gameRunning) {
			latency = 0;
		}
		if ( latency <= 1.5f) {
			tmp = GameObject.Find("pnlTable/imgLatency").GetComponent< UISprite >();
			tmp.spriteName = "signalExcellent";
		}
		else if ( latency <= 2.5f) {
			tmp = GameObject.Find("pnlTable/imgLatency").GetComponent< UISprite >();
			tmp.spriteName = "signalGood";
		}
		else if ( latency <= 3) {
			tmp = GameObject.Find("pnlTable/imgLatency").GetComponent< UISprite >();
			tmp.spriteName = "signalPoor";
		}
		else {
			tmp = GameObject.Find("pnlTable/imgLatency").GetComponent< UISprite >();
			tmp.spriteName = "signalConnecting";
		}
		// Beyond 5 seconds a retry starts. trySocket resets timeNow, so the next frame measures
		// from zero again and does not retry on every frame.
		if ( latency > 5) {
			trySocket();
		}
	}

	/// <summary>
	/// Resets timeNow so latency counts from this request. In socket mode it waits speed seconds
	/// and emits get_sync, and the reply arrives through gotSync. In HTTP mode it awaits
	/// synchronize.php and handles the reply directly.
	/// </summary>
	virtual public IEnumerator syncServer()
	{
		checkLatency();
		timeNow = DateTime.Now.Ticks;
		if ( useSockets) {
			yield return new WaitForSeconds(speed);
			socket.Emit("get_sync",  usr);
		}
		else {
			yield return StartCoroutine(poker.api("synchronize.php?"));
			syncServerResponse( poker.data);
		}
	}

	/// <summary>
	/// The meter fill is value/20000, held below 1. For example, 5000 gives 0.25, and 25000 is
	/// capped at 0.99. The panel stays hidden while myPos is −1.
	/// </summary>
	virtual public void updateRank(object response)
	{
		JsonData h;
		h = JsonMapper.ToObject(response.ToString());
		float hand;
		hand = (float) UnityBuiltins.parseFloat(h[("value")].ToString());
		float result;
		UISprite tmp;
		result = (float) (hand / 20000);
		if ( !(result < 1)) {
			result = 0.99f;
		}
		tmp = GameObject.Find("pnlPlayer4/HandRank/HandMeter").GetComponent< UISprite >();
		tmp.fillAmount = result;
		GameObject.Find("pnlPlayer4/HandRank/Rank").GetComponent< UILabel >().text = h[("name")].ToString();
		if ( myPos == -1) {
			GameObject.Find("pnlPlayer4/HandRank").GetComponent< UIPanel >().alpha = (float) 0;
		}
		else {
			TweenAlpha.Begin(GameObject.Find("pnlPlayer4/HandRank"), 0.5f, (float) 1);
		}
	}

	/// <summary>
	/// A falsy response skips parsing, but waitTime is still reset and pollServer restarted. Lookup
	/// errors inside the try are caught and ignored, so the restart still runs.
	/// </summary>
	virtual public void syncServerResponse(object response)
	{
		JsonData data;
		if ( RuntimeServices.ToBool(response) ) {
			data = JsonMapper.ToObject(response.ToString());
			try {
				if ( data[("response")][("sitout")].ToString() == "sitout") {
					StartCoroutine(poker.GetLang(data[("response")][("message")].ToString(), "pnlNotify/StaticText"));
					TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, (float) 1);
				}
				if ( activePlayerPanel == String.Empty) {
					GameObject.Find("lblDebug").GetComponent< UILabel >().text = "No active " + data[("response")][("xtplayer")].ToString();
				}
				else {
					int time;
					time = strToInt(data[("response")][("xttime")].ToString());
					// The countdown starts only when a player panel is active and xttime is
					// between 1 and 45 inclusive.
					if ( time <= 45 && time > 0) {
						StartCoroutine(startTimer());
					}
				}
			}
			catch ( Exception) {
			}
		}
		waitTime = resetWaitTime;
		StartCoroutine(pollServer());
	}

	/// <summary>
	/// In socket mode it waits speed seconds before emitting get_poker, and the reply comes back
	/// through gotPoker. In HTTP mode it awaits get_poker.php and handles the reply here.
	/// </summary>
	virtual public IEnumerator pollServer()
	{
		if ( useSockets) {
			yield return new WaitForSeconds(speed);
			socket.Emit("get_poker",  usr);
		}
		else {
			yield return StartCoroutine(poker.api("get_poker.php?f=1"));
			pollServerResponse( poker.data);
		}
	}

	/// <summary>
	/// Passes a raw string payload to the same handler used by both polling transports.
	/// </summary>
	virtual public void SocketUpdate(string data)
	{
		pollServerResponse( data);
	}

	/// <summary>
	/// Once errorRetry exceeds 3, the socket is unbound and the Error scene loads. Otherwise it
	/// zeroes the latency, resets timeNow, counts the attempt and polls again.
	/// </summary>
	virtual public void trySocket()
	{
		try {
			if ( errorRetry > 3) {
				unbindSocket();
				Application.LoadLevel("Error");
			}
			else {
				latency = 0;
				timeNow = DateTime.Now.Ticks;
				errorRetry++;
				StartCoroutine(pollServer());
			}
		}
		catch ( Exception e) {
			Debug.Log("ERROR: " + e);
		}
	}

	/// <summary>
	/// Each CloseChatWindow method fades out the speech bubble under its own seat's player panel.
	/// They depend on playerPanel having been filled in Start.
	/// </summary>
	virtual public void CloseChatWindow1()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[1].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow2()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[2].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow3()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[3].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow4()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[4].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow5()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[5].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow6()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[6].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow7()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[7].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow8()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[8].name + "/pnlBlerb"), 0.3f, (float) 0);
	}

	virtual public void CloseChatWindow0()
	{
		TweenAlpha.Begin(GameObject.Find(playerPanel[0].name + "/pnlBlerb"), 0.3f, (float) 0);
	}
}

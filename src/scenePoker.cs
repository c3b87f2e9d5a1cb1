/*
 * Sets up the poker table scene when the component wakes, then lets socket events and NGUI buttons
 * drive the game through handler methods of this class. Awake finds the SocketIO object and maps
 * each server event to a handler. It wires the buy-chips, buy-in, jackpot and profile controls,
 * hides the panels, and builds nine seat panels, nine action panels and two dealt-card objects per
 * seat by copying scene objects. It also reads saved preferences. ResetActionTween depends on the
 * action-panel names that Awake assigns, so it only works after Awake has run.
 */
using UnityEngine;
using System;
using Soomla;
using Soomla.Store;

[System.Serializable]
public partial class scenePoker : MonoBehaviour {

	public bool useSockets = true;
	private NGUITools csNGUITools;
	private NGUIMath csNGUIMath;
	private Facebook.Unity.EP.engineFB csEngineFB;
	private Soomla.Store.Engine.InitStore csInitStore;
	private Soomla.Store.StoreEvents csStoreEvents;
	private EasyTTSUtil csEasyTTSUtil;
	/// <summary>
	/// Created and initialised in Awake, so it is null until Awake runs.
	/// </summary>
	public Poker poker;
	/// <summary>
	/// Taken from the GameObject named "SocketIO" in Awake, so the scene must contain that object
	/// with a SocketIOComponent.
	/// </summary>
	public SocketIO.SocketIOComponent socket;
	public JSONObject usr;
	public float speed = 0.05f;
	/// <summary>
	/// Indexed by seat from 0 to 8; Awake creates all nine entries, and the same index selects a
	/// seat in playerAction, playerDealCard1 and playerDealCard2.
	/// </summary>
	public GameObject[] playerPanel;
	public GameObject[] playerAction;
	public GameObject[] playerDealCard1;
	public GameObject[] playerDealCard2;

	/// <summary>
	/// Awake fills this from the "playerName" preference, replacing the empty default.
	/// </summary>
	public string myUsername = string.Empty;
	public int gameID;
	public int lastGameID;
	public int activePlayer;
	public string activePlayerPanel = string.Empty;
	public string activePlayerName = string.Empty;
	public int playerActive;

	public string tableType = string.Empty;
	/// <summary>
	/// Starts at -1, which is outside the 0..8 seat range used by the per-seat arrays.
	/// </summary>
	public int myPos = -1;
	public int shift;
	public int hand;
	public int lasthand;
	public float callamount;
	public float autoCall;
	public float tablebet;
	public float playerbet;
	public float mypot;
	public float mraise;
	public float winpot;
	public float smallBlind;
	public float bigBlind; 
	public string myCard1 = string.Empty;
	public string myCard2 = string.Empty;
	public float myBetAmount;
	public string action = string.Empty;
	public string myAction = string.Empty;
	public int dealer;
	public int lastPoints;
	public int points;
	public bool levelUp;
	public string betAction = string.Empty;
	/// <summary>
	/// Declared as object but starts as a UnityScript array, so code reading it must cast to
	/// whatever type it holds.
	/// </summary>
	public object winners = new UnityScript.Lang.Array();
	public int winnerCount;
	public object winCards;
	public UnityScript.Lang.Array winPots = new UnityScript.Lang.Array();
	public UnityScript.Lang.Array winTypes = new UnityScript.Lang.Array();

	public bool displayedWinners;
	
	public int dealtCards;
	public bool dealtFlop;
	public bool dealtTurn;
	public bool dealtRiver;
	public int waitTime;
	public int resetWaitTime;
	public string serialNumber = string.Empty;
	public string lastSerialNumber = string.Empty;
	/// <summary>
	/// timeNow and latency are both set from DateTime.Now.Ticks in Awake; a tick is 100
	/// nanoseconds.
	/// </summary>
	public long timeNow;
	public long latency;
	public long timeLastAction;
	public bool standUp;
	public bool leaveGame;
	public bool jumpTable;
	public string lastStatus = string.Empty;
	public long timeLastStatus;
	/// <summary>
	/// Holds "en" only until Awake replaces it with the stored "playerLanguage" preference. If that
	/// key is missing, PlayerPrefs returns an empty string.
	/// </summary>
	public string language = "en";
	public bool gameRunning = false;
	public int errorRetry = 0;
	
	public int serverTime;
	public GameObject vBuyChips;
	public GameObject vBuyIn;
	/// <summary>
	/// All twelve slots start as empty strings rather than null, so they can be read before any
	/// chat arrives.
	/// </summary>
	public string[] chats = new string[12] {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty};
	public int gameSpeed = 10;
	public float buyInAmount;
	public float maxBuyIn;
	public float minBuyIn;
	
	/// <summary>
	/// Runs before the first frame. It registers the socket handlers, wires the UI, and builds the
	/// per-seat objects. Later steps find the seat objects by the names given here, so the naming
	/// must stay ahead of the loop.
	/// </summary>
	public void Awake (){
		GameObject TheSocketObject = GameObject.Find("SocketIO");
		socket = (SocketIO.SocketIOComponent)TheSocketObject.GetComponent("SocketIOComponent");
		// Each server event name is mapped to the handler method that processes it; "open",
		// "error" and "close" are connection-state events.
		socket.On("open", TestOpen);
		socket.On("gotPoker", gotPoker);
		socket.On("gotSync", gotSync);
		socket.On("gotChat", gotChat);
		socket.On("gotRank", gotRank);
		socket.On("gotJoinGame", gotJoinGame);
		socket.On("error", TestError);
		socket.On("close", TestClose);
		// These views are cached once so later show and hide calls can skip the scene search.
		vBuyChips = GameObject.Find("viewBuyChips");
		vBuyIn = GameObject.Find("viewBuyIn");
		// The mapping is reversed: btnBuyChips6 calls btnBuyENG1, btnBuyChips5 calls btnBuyENG2,
		// and so on down to btnBuyChips1 calling btnBuyENG6.
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = go => btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = go => btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = go => btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = go => btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = go => btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = go => btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
		// A tween with zero duration moves the view to (446, -517, 0) at once. The view is then
		// deactivated, so it starts hidden in that position.
		TweenPosition.Begin(GameObject.Find("viewBuyChips"), 0f, new Vector3(446, -517, 0));
		NGUITools.SetActive(vBuyChips, false);
		// onChange belongs to UIProgressBar, UISlider's base class, so the slider is cast to reach
		// it. Every slider move calls setBuyInAmount.
		EventDelegate.Add(((UIProgressBar)((UISlider) GameObject.Find("sldBuyInAmount").GetComponent(typeof(UISlider)))).onChange, setBuyInAmount);
		// The close button and the cancel button both run btnCloseBuyIn, so they behave the same.
		UIEventListener.Get(GameObject.Find("btnCloseBuyIn")).onClick = go => btnCloseBuyIn();
		UIEventListener.Get(GameObject.Find("btnBuyInCancel")).onClick = go => btnCloseBuyIn();
		UIEventListener.Get(GameObject.Find("btnBuyInOK")).onClick = go => btnBuyInOK();
		// Same zero-duration placement and deactivation as the buy-chips view, using the same
		// coordinates.
		TweenPosition.Begin(vBuyIn, 0f, new Vector3(446, -517, 0));
		NGUITools.SetActive(vBuyIn, false);
		language = PlayerPrefs.GetString("playerLanguage");
		// Init is called right after construction so the engine is ready before any socket event
		// reaches a handler.
		poker = new Poker();
		poker.Init();
		csEngineFB = new Facebook.Unity.EP.engineFB();
		csEngineFB.init();
		// Sets the "lastlevel" preference to "Home" each time this scene wakes.
		PlayerPrefs.SetString("lastlevel", "Home");
		myUsername = PlayerPrefs.GetString("playerName");
		((UIPanel)((UnityEngine.GameObject) GameObject.Find("wdgMenu/pnlMenu")).GetComponent(typeof(UIPanel))).alpha = 0;
		// With its panel already transparent, the menu widget shrinks to height 0 over 0.3
		// seconds. The chat widget below gets the same treatment.
		TweenHeight.Begin((UIWidget)((UIWidget)GameObject.Find("wdgMenu").GetComponent(typeof(UIWidget))), 0.3f, 0);
		((UIPanel)((UnityEngine.GameObject) GameObject.Find("wdgChat/pnlChat")).GetComponent(typeof(UIPanel))).alpha = 0;
		TweenHeight.Begin((UIWidget)((UIWidget)GameObject.Find("wdgChat").GetComponent(typeof(UIWidget))), 0.3f, 0);
		timeNow = DateTime.Now.Ticks;
		latency = DateTime.Now.Ticks;
		((UIPanel)((UnityEngine.GameObject) GameObject.Find("pnlDebug")).GetComponent(typeof(UIPanel))).alpha = 0;
		// Fades the blerb panel to alpha 0 over 0.3 seconds.
		TweenAlpha.Begin(GameObject.Find("pnlPlayer/pnlBlerb"), 0.3f, 0f);
		// These three objects are the templates that get copied for each seat below.
		var parent = GameObject.Find("pnlPlayer");
		var parentAction = GameObject.Find("pnlAction");
		var parentDealCard = GameObject.Find("pnlDealCard");
		((UIPanel)parentAction.GetComponent(typeof(UIPanel))).alpha = 0;
		((UIPanel)parentDealCard.GetComponent(typeof(UIPanel))).alpha = 0;
		// Nine entries each, one per seat 0..8, matching the loop bound further down.
		playerPanel = new GameObject[9];
		playerAction = new GameObject[9];
		playerDealCard1 = new GameObject[9];
		playerDealCard2 = new GameObject[9];
		// NGUITools.AddChild(parent, prefab) puts a copy of the second argument under the first.
		// So each seat gets its own copy of pnlPlayer, parented to that seat's sit button.
		playerPanel[0] = NGUITools.AddChild(GameObject.Find("btnSit0"), parent);
		playerPanel[1] = NGUITools.AddChild(GameObject.Find("btnSit1"), parent);
		playerPanel[2] = NGUITools.AddChild(GameObject.Find("btnSit2"), parent);
		playerPanel[3] = NGUITools.AddChild(GameObject.Find("btnSit3"), parent);
		playerPanel[4] = NGUITools.AddChild(GameObject.Find("btnSit4"), parent);
		playerPanel[5] = NGUITools.AddChild(GameObject.Find("btnSit5"), parent);
		playerPanel[6] = NGUITools.AddChild(GameObject.Find("btnSit6"), parent);
		playerPanel[7] = NGUITools.AddChild(GameObject.Find("btnSit7"), parent);
		playerPanel[8] = NGUITools.AddChild(GameObject.Find("btnSit8"), parent);
		// Unique names are needed because the loop below finds each profile button by a path such
		// as "pnlPlayer3/btnProfile".
		playerPanel[0].name = "pnlPlayer0";
		playerPanel[1].name = "pnlPlayer1";
		playerPanel[2].name = "pnlPlayer2";
		playerPanel[3].name = "pnlPlayer3";
		playerPanel[4].name = "pnlPlayer4";
		playerPanel[5].name = "pnlPlayer5";
		playerPanel[6].name = "pnlPlayer6";
		playerPanel[7].name = "pnlPlayer7";
		playerPanel[8].name = "pnlPlayer8";
		// Copies of pnlAction placed under pnlTable, one per seat.
		playerAction[0] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[1] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[2] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[3] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[4] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[5] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[6] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[7] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		playerAction[8] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentAction);
		// ResetActionTween recovers the seat by stripping "pnlAction" from these names and parsing
		// the rest; for example, "pnlAction7" gives 7.
		playerAction[0].name = "pnlAction0";
		playerAction[1].name = "pnlAction1";
		playerAction[2].name = "pnlAction2";
		playerAction[3].name = "pnlAction3";
		playerAction[4].name = "pnlAction4";
		playerAction[5].name = "pnlAction5";
		playerAction[6].name = "pnlAction6";
		playerAction[7].name = "pnlAction7";
		playerAction[8].name = "pnlAction8";
		// Copies of pnlDealCard under pnlTable; this array holds each seat's first card.
		playerDealCard1[0] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[1] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[2] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[3] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[4] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[5] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[6] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[7] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard1[8] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		// Each name is the card number followed by the seat; for example, "playerDealCard13" is
		// card 1 of seat 3.
		playerDealCard1[0].name = "playerDealCard10";
		playerDealCard1[1].name = "playerDealCard11";
		playerDealCard1[2].name = "playerDealCard12";
		playerDealCard1[3].name = "playerDealCard13";
		playerDealCard1[4].name = "playerDealCard14";
		playerDealCard1[5].name = "playerDealCard15";
		playerDealCard1[6].name = "playerDealCard16";
		playerDealCard1[7].name = "playerDealCard17";
		playerDealCard1[8].name = "playerDealCard18";
		// A second set of dealt-card copies holds each seat's second card, named the same way with
		// card number 2.
		playerDealCard2[0] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[1] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[2] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[3] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[4] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[5] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[6] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[7] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[8] = NGUITools.AddChild(GameObject.Find("pnlTable"), parentDealCard);
		playerDealCard2[0].name = "playerDealCard20";
		playerDealCard2[1].name = "playerDealCard21";
		playerDealCard2[2].name = "playerDealCard22";
		playerDealCard2[3].name = "playerDealCard23";
		playerDealCard2[4].name = "playerDealCard24";
		playerDealCard2[5].name = "playerDealCard25";
		playerDealCard2[6].name = "playerDealCard26";
		playerDealCard2[7].name = "playerDealCard27";
		playerDealCard2[8].name = "playerDealCard28";
		((UIWidget) GameObject.Find("pnlTable/imgCard1").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard2").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard3").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard4").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard5").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard1/win").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard2/win").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard3/win").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard4/win").GetComponent(typeof(UISprite))).alpha = 0;
		((UIWidget) GameObject.Find("pnlTable/imgCard5/win").GetComponent(typeof(UISprite))).alpha = 0;
		((UIPanel) GameObject.Find("pnlLevelUp").GetComponent(typeof(UIPanel))).alpha = 0;
		((UIPanel) GameObject.Find("pnlTable/pnlWinner").GetComponent(typeof(UIPanel))).alpha = 0;
		// Moves the level-up panel instantly to (-180, 73, 0) while it is transparent.
		TweenPosition.Begin(GameObject.Find("pnlLevelUp"), 0, new Vector3(-180, 73, 0));
		// The three jackpot buttons and the jackpot-win OK button each call their own handler with
		// no arguments.
		UIEventListener.Get(GameObject.Find("pnlJackpot/btnJackpotLow")).onClick = go => btnJackpotLow();
		UIEventListener.Get(GameObject.Find("pnlJackpot/btnJackpotMed")).onClick = go => btnJackpotMed();
		UIEventListener.Get(GameObject.Find("pnlJackpot/btnJackpotHi")).onClick = go => btnJackpotHi();
		UIEventListener.Get(GameObject.Find("pnlJackpotWin/btnJackpotOK")).onClick = go => btnJackpotOK();	
		((UIPanel) GameObject.Find("pnlJackpotWin").GetComponent(typeof(UIPanel))).alpha = 0;
		// The jackpot-win panel is hidden and placed at the same position as the level-up panel.
		TweenPosition.Begin(GameObject.Find("pnlJackpotWin"), 0, new Vector3(-180, 73, 0));
		((UIPanel) GameObject.Find("pnlTable/pnlWinablePot").GetComponent(typeof(UIPanel))).alpha = 0;
		((UIPanel) GameObject.Find("pnlControls/pnlWaiting").GetComponent(typeof(UIPanel))).alpha = 0;
		int i;
		// Runs once for each of the nine seats. It hides the seat panel and resets its effects and
		// action state.
		for (i = 0; i < 9; i++) {
			((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).alpha = 0;
			// The three halo particle systems are stopped so none of them plays while the seat is
			// empty.
			playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().Stop();
			playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().Stop();
			// Vector3 is a struct, so the position is copied, changed and written back. Each seat
			// panel moves 0.2 world units right, then 0.1 down.
			var x = ((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position.x + 0.2f;
			var value = ((UIPanel)playerPanel[i].GetComponent(typeof(UIPanel))).transform.position;
			var valueLabelX = x;
			value.x = valueLabelX;
			((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position = value;
			var y = ((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position.y - 0.1f;
			var valueY = ((UIPanel)playerPanel[i].GetComponent(typeof(UIPanel))).transform.position;
			var valueLabelY = y;
			valueY.y = valueLabelY;
			((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position = valueY;
			((UIWidget) ((UISprite)playerPanel[i].transform.Find("imgDealer").GetComponent(typeof(UISprite)))).alpha = 0;
			((UIButton) ((UIButton)playerPanel[i].transform.Find("btnProfile").GetComponent(typeof(UIButton)))).isEnabled = false;
			((UIPanel)playerPanel[i].transform.Find("pnlCards").GetComponent(typeof(UIPanel))).alpha = 0;
			((UIWidget) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardA/win").GetComponent(typeof(UISprite)))).alpha = 0;
			((UIWidget) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardB/win").GetComponent(typeof(UISprite)))).alpha = 0;
			((UIWidget) ((UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite)))).alpha = 0;
			// The lambda does not capture i, so every seat's profile button makes the same
			// btnProfile() call with no seat argument.
			UIEventListener.Get(GameObject.Find(playerPanel[i].name + "/btnProfile")).onClick = go => btnProfile();
			// Each seat's action panel is reset by its index, 0 through 8.
			ResetAction(i);
			// Only seat 4 is enlarged to 1.5 times scale and nudged further. Added to the shift
			// above, its net move is x +0.3 and y -0.04 (-0.1 then +0.06).
			if (i == 4) {
				((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				var x1 = ((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position.x + 0.1f;
				var valueX1 = ((UIPanel)playerPanel[i].GetComponent(typeof(UIPanel))).transform.position;
				var valueLabelX1 = x1;
				valueX1.x = valueLabelX1;
				((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position = valueX1;
				var y1 = ((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position.y + 0.06f;
				var valueY1 = ((UIPanel)playerPanel[i].GetComponent(typeof(UIPanel))).transform.position;
				var valueLabelY1 = y1;
				valueY1.y = valueLabelY1;
				((UIPanel) playerPanel[i].GetComponent(typeof(UIPanel))).transform.position = valueY1;
				((UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite))).transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				// The winner sprite is scaled to 1.5 and raised 0.18, while the bank label is
				// lowered 0.1, to fit the enlarged panel.
				var y2 = ((UISprite) ((UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite)))).transform.position.y + 0.18f;
				var valueY2 = ((UISprite)((UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite)))).transform.position;
				var valueLabelY2 = y2;
				valueY2.y = valueLabelY2;
				((UISprite) ((UISprite)playerPanel[i].transform.Find("imgWinner").GetComponent(typeof(UISprite)))).transform.position = valueY2;
				var y3 = ((UILabel) ((UILabel)playerPanel[i].transform.Find("lblBank").GetComponent(typeof(UILabel)))).transform.position.y - 0.1f;
				var valueY3 = ((UILabel)((UILabel)playerPanel[i].transform.Find("lblBank").GetComponent(typeof(UILabel)))).transform.position;
				var valueLabelY3 = y3;
				valueY3.y = valueLabelY3;
				((UILabel) ((UILabel)playerPanel[i].transform.Find("lblBank").GetComponent(typeof(UILabel)))).transform.position = valueY3;
				// Three halo systems on seat 4 get start size 0.8; the all-in halo and the fire
				// effect get size 1.
				playerPanel[i].transform.Find("WinnerEffectHalo").GetComponent<ParticleSystem>().startSize = 0.8f;
				playerPanel[i].transform.Find("SideEffectHalo").GetComponent<ParticleSystem>().startSize = 0.8f;
				playerPanel[i].transform.Find("SplitEffectHalo").GetComponent<ParticleSystem>().startSize = 0.8f;
				playerPanel[i].transform.Find("AllInEffectHalo").GetComponent<ParticleSystem>().startSize = 1;
				playerPanel[i].transform.Find("fire").GetComponent<ParticleSystem>().startSize = 1;
				((UIPanel)playerPanel[i].transform.Find("pnlCards").GetComponent(typeof(UIPanel))).alpha = 0;
				// Both hole cards on seat 4 move down 0.3 and are scaled to 1.5 to match the
				// larger panel.
				var y4 = ((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)))).transform.position.y - 0.3f;
				var valueY4 = ((UISprite)((UISprite)playerPanel[i].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)))).transform.position;
				var valueLabelY4 = y4;
				valueY4.y = valueLabelY4;
				((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)))).transform.position = valueY4;
				var y5 = ((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)))).transform.position.y - 0.3f;
				var valueY5 = ((UISprite)((UISprite)playerPanel[i].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)))).transform.position;
				var valueLabelY5 = y5;
				valueY5.y = valueLabelY5;
				((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)))).transform.position = valueY5;
				((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardA").GetComponent(typeof(UISprite)))).transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				((UISprite) ((UISprite)playerPanel[i].transform.Find("pnlCards/cardB").GetComponent(typeof(UISprite)))).transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
			}
		}
		// When the "seats" preference is "5", sit buttons 1, 3, 5 and 7 are disabled. That leaves
		// seats 0, 2, 4, 6 and 8, which makes five.
		if (PlayerPrefs.GetString("seats") == "5") {
			((UIButton) GameObject.Find("btnSit1").GetComponent(typeof(UIButton))).isEnabled = false;
			((UIButton) GameObject.Find("btnSit3").GetComponent(typeof(UIButton))).isEnabled = false;
			((UIButton) GameObject.Find("btnSit5").GetComponent(typeof(UIButton))).isEnabled = false;
			((UIButton) GameObject.Find("btnSit7").GetComponent(typeof(UIButton))).isEnabled = false;
		}
		// The checkbox is the inverse of the stored value: a stored 1 unticks it, and any other
		// value ticks it. A missing key reads as 0, so it also ticks it. The voice checkbox
		// follows the same rule.
		if (PlayerPrefs.GetInt("Vibrate") != 1) ((UIToggle) GameObject.Find("chkVibrate").GetComponent(typeof(UIToggle))).value = true; else ((UIToggle) GameObject.Find("chkVibrate").GetComponent(typeof(UIToggle))).value = false;
		if (PlayerPrefs.GetInt("Voice") != 1) ((UIToggle) GameObject.Find("chkVoice").GetComponent(typeof(UIToggle))).value = true; else ((UIToggle) GameObject.Find("chkVoice").GetComponent(typeof(UIToggle))).value = false;
	}
	/// <summary>
	/// Meant to run as a tween-finished callback, since UITweener.current names the tweener whose
	/// callback is running. The owning object's name must be "pnlAction" followed by digits, or
	/// int.Parse throws.
	/// </summary>
	public void ResetActionTween (){
		var value = UITweener.current.name;
		var value1 = int.Parse(value.Replace("pnlAction",string.Empty));
		ResetAction(value1);
	}


 

}

/*
 * Drives the home screen of a card game: it wires NGUI buttons and sliders, loads the player
 * profile, league list and avatar over the network, and sells chip packs through the Soomla store.
 * Awake runs first, caching view references and registering listeners while those objects are
 * still active, then hides the buy-chips and league views. Start restores saved table settings,
 * hooks store events and fires the profile request. Each server call follows one pattern: a
 * coroutine yields on poker.api and then passes poker.data to a matching handler. Table
 * preferences live in PlayerPrefs and in the chk and budget fields, which PlayNow turns into a
 * play request query.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using Soomla.Store;
using Soomla.Store.Engine;
using Facebook.Unity.EP;

[System.Serializable]
public class sceneHomeLeague : MonoBehaviour
{
  private NGUITools csNGUITools;
  private InitStore csInitStore;
  private Soomla.Store.StoreEvents csStoreEvents;
  private Soomla.Store.StoreInfo csStoreInfo;
  private engineFB csEngineFB;
  public Poker poker;
  public GameObject vBuyChips;
  public GameObject vSitNGo;
  public GameObject vCashGame;
  public GameObject vLeagues;
  public GameObject vLeague;
  public GameObject vVenue;
  /// <summary>
  /// Chip budgets computed by the slider handlers; they stay 0 until a slider change fires, and
  /// PlayNow truncates them to int.
  /// </summary>
  public float budgetCashGameAmount = 0.0f;
  public float budgetSitNGoAmount = 0.0f;
  /// <summary>
  /// Table toggles: a true Seats flag asks for 9 players instead of 5, and a true Speed flag sends
  /// speed 5 instead of 10 in PlayNow. SetBetSettings seeds them from PlayerPrefs and the set
  /// methods flip them.
  /// </summary>
  public bool chkCashGameSeats = false;
  public bool chkCashGameSpeed = false;
  public bool chkSitNGoSeats = false;
  public bool chkSitNGoSpeed = false;
  public bool firstUpdate = true;
  public GameObject uiTable;
  public GameObject uiGrid;
  public GameObject uiRow;
  public GameObject[] tableRows;
  /// <summary>
  /// League id of the row last opened in viewLeague; joinLeague sends it to the server.
  /// </summary>
  public int viewLeagueId;
  
    /// <summary>
    /// Runs before Start, so the slider listeners registered here are already in place when
    /// SetBetSettings assigns slider values.
    /// </summary>
    public new void Awake() {
    tableRows = new GameObject[100];
    poker = new Poker();
    poker.Init();
    // The venue list request starts at once and does not wait for the profile, which Start
    // requests separately.
    StartCoroutine(getLeagueVenues());
    StartCoroutine (poker.GetLang ("CANCEL", "btnNotifyBack/StaticText"));
    
    csEngineFB = new engineFB();
    csEngineFB.init();
    
    // Setup Bet Size Settings
    EventDelegate.Add (GameObject.Find ("sldCashGameAmount").GetComponent<UISlider> ().onChange, setCashGameAmount);
    EventDelegate.Add (GameObject.Find ("sldSitNGoAmount").GetComponent<UISlider> ().onChange, setSitNGoAmount);
        
    // Buyin
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips6")).onClick = go => btnBuyENG1();
    // Button numbering runs opposite to product numbering: btnBuyChips6 buys eng1 and btnBuyChips1
    // buys eng6, matching the price labels Start writes.
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips5")).onClick = go => btnBuyENG2();
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips4")).onClick = go => btnBuyENG3();
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips3")).onClick = go => btnBuyENG4();
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips2")).onClick = go => btnBuyENG5();
    UIEventListener.Get(GameObject.Find("Chips/btnBuyChips1")).onClick = go => btnBuyENG6();
    UIEventListener.Get(GameObject.Find("Chips/btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
    UIEventListener.Get(GameObject.Find("Panel/btnCloseLeague")).onClick = go => btnCloseLeague();
    // These lookups must happen before the views are deactivated below, because GameObject.Find
    // only returns active objects.
    UIEventListener.Get(GameObject.Find("viewLeague/btnJoin")).onClick = go => btnJoin();
    UIEventListener.Get (GameObject.Find ("viewLeague/btnLeave")).onClick = go => btnLeave();
        
    // Show Settings
    vBuyChips = GameObject.Find("viewBuyChips");
    // Once viewBuyChips and viewLeague are deactivated, later code can only reach them through
    // these cached fields.
    vSitNGo = GameObject.Find("viewSitNGo");
    vCashGame = GameObject.Find("viewCashGame");
    vLeagues = GameObject.Find("viewLeagues");
    vLeague = GameObject.Find("viewLeague");
    
    // Hide Buyin/Venue
    TweenPosition.Begin(GameObject.Find("viewBuyChips"), 0.0f, new Vector3(446,-517,0));
    // The zero-duration tween above places the view before it is switched off, so it reappears at
    // that position when btnBuyChips activates it.
    NGUITools.SetActive(vBuyChips, false);
    
    TweenPosition.Begin(GameObject.Find("viewLeague"), 0.0f, new Vector3(446,-517,0));
    NGUITools.SetActive(vLeague, false);
    
    // Both panels start invisible; Start fades them in after 3 and 3.5 seconds.
    GameObject.Find("pnlSpecial").GetComponent<UIPanel>().alpha = 0f;
    GameObject.Find("pnlMiniGames").GetComponent<UIPanel>().alpha = 0f;
    
  }
  
  public new void Start() {
    
    // Must run after Awake registered the slider listeners, so the restored slider values
    // recompute the budget fields and labels.
    SetBetSettings();
    
    // Store
    csStoreEvents = new Soomla.Store.StoreEvents();
    // Handlers are assigned before the store is started, so a refresh that finishes during
    // start-up still updates the price labels.
    Soomla.Store.StoreEvents.OnMarketPurchase = onMarketPurchase;
    Soomla.Store.StoreEvents.OnMarketPurchaseCancelled = onMarketPurchaseCancelled;
    Soomla.Store.StoreEvents.OnMarketItemsRefreshFinished = items => onMarketItemsRefreshFinished();

    
    // Store     
    csInitStore = new Soomla.Store.Engine.InitStore();
    csInitStore.Start();

    // Prices are written now and again in onMarketItemsRefreshFinished. Label N shows product
    // eng(7-N), e.g. btnBuyChips2 shows eng5.
    vBuyChips.transform.FindChild("Chips/btnBuyChips1/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng6");
    vBuyChips.transform.FindChild("Chips/btnBuyChips2/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng5");
    vBuyChips.transform.FindChild("Chips/btnBuyChips3/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng4");
    vBuyChips.transform.FindChild("Chips/btnBuyChips4/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng3");
    vBuyChips.transform.FindChild("Chips/btnBuyChips5/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng2");
    vBuyChips.transform.FindChild("Chips/btnBuyChips6/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng1");
 
    // Clear last level
    PlayerPrefs.SetString("lastlevel", "Home");

    // Cached profile values fill the header at once; OnResponse overwrites them when the getUser
    // request returns.
    GameObject.Find("StaticPlayerName").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerName");
    GameObject.Find("lblPlayerRank").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerRank");
    GameObject.Find("lblBuyChips").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerBank") + " chips";
    StartCoroutine(loadAvatar (PlayerPrefs.GetString("playerAvatar")));
    
    // Only logs; no request below is skipped when the device is offline.
    if (Application.internetReachability == NetworkReachability.NotReachable) {
      Debug.Log("No internet");
    }
    // HOME screen buttons
    UIEventListener.Get(GameObject.Find("btnCashGamePlay")).onClick = go => btnCashGame();
    UIEventListener.Get(GameObject.Find("btnSitNGoPlay")).onClick = go => btnSitNGo();
    UIEventListener.Get(GameObject.Find("btnCashGame")).onClick = go => btnCashGameSettings();
    UIEventListener.Get(GameObject.Find("btnLeagues")).onClick = go => btnLeagues();
    UIEventListener.Get(GameObject.Find("btnLeagueSettings")).onClick = go => btnLeagueSettings();
    UIEventListener.Get(GameObject.Find("btnSitNGo")).onClick = go => btnSitNGoSettings();
    UIEventListener.Get(GameObject.Find("pnlControls/btnStore")).onClick = go => btnBuyChips();
    UIEventListener.Get(GameObject.Find("btnHilo")).onClick = go => btnHilo();
    UIEventListener.Get(GameObject.Find("btnHelp")).onClick = go => btnHelp();
    
    UIEventListener.Get(GameObject.Find("btnSitNGoPlayers")).onClick = go => setSitNGoSeats();
    UIEventListener.Get(GameObject.Find("btnSitNGoSpeed")).onClick = go => setSitNGoSpeed();
    
    UIEventListener.Get(GameObject.Find("btnCashGamePlayers")).onClick = go => setCashGameSeats();
    UIEventListener.Get(GameObject.Find("btnCashGameSpeed")).onClick = go => setCashGameSpeed();
    
    UIEventListener.Get(GameObject.Find("btnCashGameSettings")).onClick = go => btnCashGameLobby();
    UIEventListener.Get(GameObject.Find("btnSitNGoSettings")).onClick = go => btnSitNGoLobby();
    UIEventListener.Get(GameObject.Find("btnSpecial")).onClick = go => btnSpecial();
    
    UIEventListener.Get (GameObject.Find ("btnProfile")).onClick = go => btnProfile();
    
    // Start news/special tween
    TweenAlpha alpha = TweenAlpha.Begin(GameObject.Find("pnlSpecial"), 0.3f, 1f);
    // Delay and duration are reassigned after Begin, and Play(true) runs the tween forward from
    // the alpha 0 that Awake set.
    alpha.delay = 3f;
    alpha.duration = 0.3f;
    alpha.Play(true);
    
    alpha = TweenAlpha.Begin(GameObject.Find("pnlMiniGames"), 0.3f, 1f);
    alpha.delay = 3.5f;
    alpha.duration = 0.3f;
    alpha.Play(true);
    
    // The notify panel is shown while the profile request runs.
    StartCoroutine (poker.GetLang ("Please wait...", "pnlNotify/StaticText"));
    GameObject.Find ("pnlNotify").GetComponent<UIPanel>().alpha = 1f;

    // OnResponse refreshes the header and shows the leagues panel when this request returns.
    StartCoroutine(getUser());
    
  }
  
  /// <summary>
  /// Store refresh callback: rewrites the six price labels with the same reversed button-to-product
  /// mapping used in Start.
  /// </summary>
  public void onMarketItemsRefreshFinished()
  {
    vBuyChips.transform.FindChild("Chips/btnBuyChips1/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng6");
    vBuyChips.transform.FindChild("Chips/btnBuyChips2/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng5");
    vBuyChips.transform.FindChild("Chips/btnBuyChips3/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng4");
    vBuyChips.transform.FindChild("Chips/btnBuyChips4/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng3");
    vBuyChips.transform.FindChild("Chips/btnBuyChips5/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng2");
    vBuyChips.transform.FindChild("Chips/btnBuyChips6/Label").GetComponent<UILabel>().text = csInitStore.GetPrice("eng1");
  }

  
  public void btnCloseBuyChips() {
    NGUITools.SetActive (vBuyChips, false);
  }  

  public void btnCloseLeague() {
    NGUITools.SetActive (vLeague, false);
  }
  
  public void Update() {

  }
  
  public IEnumerator loadImage(string imageUrl, string imageObject) {
    Texture2D tex = null;
    string url = string.Empty;
    
    Debug.Log ("image => " + imageObject);
    
    // Set default
    Texture2D texImg = Resources.Load("league_flyer",typeof(Texture2D)) as Texture2D;
    GameObject.Find(imageObject).GetComponent<UITexture>().mainTexture = texImg;
    
    url = imageUrl;
    
    WWW www= new WWW(url);
    yield return www;
		try{
			tex = www.texture;
		}catch (Exception e){
			Debug.Log("Failed to load image");
		}
    GameObject.Find(imageObject).GetComponent<UITexture>().mainTexture = tex;
  }
  
  /// <summary>
  /// Picks the avatar source from its value: a name with .jpg after its first character, such as
  /// 12.jpg, is fetched from the server's avatars folder. Anything else, such as a numeric id or an
  /// empty string, is used as a Facebook Graph user id.
  /// </summary>
  public IEnumerator loadAvatar (string avatar)
  {
    Texture2D tex = null;
    string url = string.Empty;
    if (avatar.IndexOf (".jpg") > 0) {
      url = PlayerPrefs.GetString ("server") + "avatars/" + avatar;
    } else {
      url = "https://graph.facebook.com/" + avatar + "/picture?type=large";
    }

    WWW www = new WWW (url);
    yield return www;

    try {
      tex = www.texture;
    } catch (Exception e) {
      Debug.Log ("Failed to load image");
    }
    
    GameObject.Find("imgPlayerAvatar").GetComponent<UITexture>().mainTexture = tex;
    
    // Masking
    Texture2D mask = Resources.Load ("avatar_mask", typeof(Texture2D))as Texture2D;
    Shader shader = Shader.Find ("MaskedTexture");
    // Masking only happens when the MaskedTexture shader is found; without it the downloaded
    // texture stays on the avatar and no fail_pic fallback is applied.
    if (shader != null) {
      Material material = new Material (shader);
      // A failed download or an empty avatar swaps in fail_pic as the widget texture; the mask
      // material is still attached afterwards.
      if (tex != null)  { material.mainTexture = tex; } else { GameObject.Find("imgPlayerAvatar").GetComponent<UITexture>().mainTexture = Resources.Load("fail_pic",typeof(Texture2D)) as Texture2D; }
      if (avatar == string.Empty) { 
        GameObject.Find("imgPlayerAvatar").GetComponent<UITexture>().mainTexture = Resources.Load("fail_pic",typeof(Texture2D)) as Texture2D; 
      }
      material.SetTexture("_Mask", mask);
      GameObject.Find("imgPlayerAvatar").GetComponent<UITexture>().material = material;
    }
    
  }

  
  /// <summary>
  /// Store cancel callback: replaces the notify text and fades the panel out over half a second.
  /// </summary>
  public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
  {
    StartCoroutine (poker.GetLang ("Purchase cancelled...", "pnlNotify/StaticText"));
    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0f);
  }
  
  /// <summary>
  /// Purchase success callback from the store; validation continues in ValidatePurchase with the
  /// item id.
  /// </summary>
  public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, object extra)
  {
    Debug.Log ("Store Purchase Complete");
    Debug.Log (payload);    
    Debug.Log ("Store Purchase End Debug");    
    Debug.Log (pvi.ItemId);
    Debug.Log ("Store Purchase End PVI");
    
    StartCoroutine(ValidatePurchase(pvi.ItemId, "receipt"));
  }
  
  /// <summary>
  /// Shows the success text before the server call, then hands poker.data to OnPurchaseComplete
  /// once the purchase request has finished.
  /// </summary>
  public IEnumerator ValidatePurchase(string itemId, string receipt) {
    StartCoroutine (poker.GetLang ("Purchase complete!", "pnlNotify/StaticText"));
    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f);
    Debug.Log ("Validating Purchase");
    yield return StartCoroutine(poker.api ("purchase.php?itemNo=" + itemId + "&receipt=" + receipt));
    OnPurchaseComplete (poker.data);
  }
  
  /// <summary>
  /// A reply of exactly no leaves the bank unchanged. Any other reply is parsed as JSON and must
  /// carry response.playerBank and response.playerBankAmount; a parse or lookup error throws before
  /// the notify panel is faded.
  /// </summary>
  public void OnPurchaseComplete (object response)
  {
    if ("no".Equals(response)) {
      // Not valid
    } else {
      JsonData json = JsonMapper.ToObject (response.ToString ());
      PlayerPrefs.SetString ("playerBank", json ["response"] ["playerBank"].ToString ());
      PlayerPrefs.SetString ("playerBankAmount", json ["response"] ["playerBankAmount"].ToString ());
      GameObject.Find("lblBuyChips").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerBank") + " chips";
    }
    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0f);
    Debug.Log(response);
  }
  
  /// <summary>
  /// Opens an external page with the player name, device model and OS passed as escaped query
  /// values.
  /// </summary>
  public void btnSpecial() {
    Application.OpenURL("https://poker-site.example/?&pl=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")) + "&ref=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&op=" + WWW.EscapeURL(SystemInfo.operatingSystem));
  }
  
  public void btnBuyENG1()  { buyChips("eng1"); }
  public void btnBuyENG2()  { buyChips("eng2"); }
  public void btnBuyENG3()  { buyChips("eng3"); }
  public void btnBuyENG4()  { buyChips("eng4"); }
  public void btnBuyENG5()  { buyChips("eng5"); }
  public void btnBuyENG6()  { buyChips("eng6"); }
  
  /// <summary>
  /// Shows the notify panel before handing the product id to the store; the cancel callback or
  /// OnPurchaseComplete fades it later.
  /// </summary>
  public void buyChips (string item)
  {
    StartCoroutine (poker.GetLang ("Contacting store..", "pnlNotify/StaticText"));
    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f);
    csInitStore.BuyItem(item);
  }
  
  /// <summary>
  /// Stores the player's own name under playerProfile before loading the Profile scene.
  /// </summary>
  public void btnProfile ()
  {
    PlayerPrefs.SetString ("playerProfile", PlayerPrefs.GetString ("playerName"));
    Application.LoadLevel ("Profile");
  }
  
  public void btnHelp() {
    Application.LoadLevel ("Help");
  }
  
  public void btnHilo() {
    Application.LoadLevel ("Hilo");
  }
  
  /// <summary>
  /// GetInt returns 0 for a missing key, so a device with no guest flag takes the full logout path;
  /// a nonzero flag goes straight to Register.
  /// </summary>
  public void btnLogout ()
  {
    if (PlayerPrefs.GetInt ("guest") == 0) {
      StartCoroutine (Logout ());
    } else {
      Application.LoadLevel ("Register");
    }
  }

  
  /// <summary>
  /// Calls csEngineFB.logout first, then waits for the server logout request before loading Login.
  /// </summary>
  public IEnumerator Logout ()
  {
    csEngineFB.logout();
    yield return StartCoroutine(poker.api ("login.php?&usr=" + WWW.EscapeURL (PlayerPrefs.GetString ("playerName")) + "&action=logout"));
    Application.LoadLevel ("Login");
  }

  // Play
  public void btnCashGame() { GameObject.Find("btnCashGame/ButtonPress").GetComponent<ParticleSystem>().Play(true); StartCoroutine (PlayNow("s")); }
  public void btnSitNGo() { GameObject.Find("btnSitNGo/ButtonPress").GetComponent<ParticleSystem>().Play(true); StartCoroutine (PlayNow("t")); }
  public void btnLeagues() { showInfoPanel(vLeagues); }
  public void btnLeagueSettings() { Application.LoadLevel("Leagues"); }
  
  /// <summary>
  /// Builds the play request from the toggle fields. Defaults are 5 players and speed 10; the Seats
  /// flag raises players to 9 and the Speed flag lowers speed to 5. For example, a cash game with
  /// budget 6400.7, Seats on and Speed off sends type=s&amp;budget=6400&amp;players=9&amp;speed=10.
  /// </summary>
  public IEnumerator PlayNow (object gameType)
  {
    // loadVocab is a comma-separated list of loading phrases. A missing key yields one empty
    // entry, and Random.Range with int bounds excludes the upper bound, so the index is always
    // valid.
    string[] loadVocab = PlayerPrefs.GetString ("loadVocab").Split (","[0]);
    int budget = 0;
    int players = 5;
    int speed = 10;
    if ("s".Equals(gameType)) {
      budget = (int)budgetCashGameAmount;
      if (chkCashGameSeats) {
        players = 9;
      }
      if (chkCashGameSpeed) {
        speed = 5;
      }
    } else {
      budget = (int)budgetSitNGoAmount;
      if (chkSitNGoSeats) {
        players = 9;
      }
      if (chkSitNGoSpeed) {
        speed = 5;
      }
    }
    // JumpedTables is emptied before every new table request.
    PlayerPrefs.SetString ("JumpedTables", string.Empty);
    StartCoroutine (poker.GetLang (loadVocab [UnityEngine.Random.Range (0, loadVocab.Length)], "pnlNotify/StaticText"));
    TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1f);
    // The 0.5 s wait outlasts the 0.3 s fade-in started above.
    yield return new WaitForSeconds (0.5f);
    yield return StartCoroutine (poker.api ("play.php?action=process&type=" + gameType + "&budget=" + budget + "&players=" + players + "&speed=" + speed));
    Debug.Log ("play.php?action=process&type=" + gameType + "&budget=" + budget + "&players=" + players + "&speed=" + speed);    
    this.OnRequestFinished (poker.data);  
  }
  
  /// <summary>
  /// A non-empty gameID saves the table details to PlayerPrefs and loads the Poker scene. An empty
  /// one routes the server message through Alert, which ends in the buy-chips view. Missing keys or
  /// bad JSON land in the catch, which only fades the notify panel.
  /// </summary>
  public void OnRequestFinished (object response)
  {
    if (response != null && response.ToString () != string.Empty) {
      Debug.Log (response.ToString ());
      try {
        JsonData json = JsonMapper.ToObject (response.ToString ());
        if (json["response"]["gameID"].ToString () != string.Empty) {
          PlayerPrefs.SetString ("gameID", json ["response"] ["gameID"].ToString ());
          PlayerPrefs.SetString ("tabletype", json ["response"] ["tabletype"].ToString ());
          PlayerPrefs.SetString ("seats", json ["response"] ["seats"].ToString ());
          PlayerPrefs.SetString ("storeId", json ["response"] ["storeId"].ToString ());
          // socketSpeed goes through strToFloat, so an empty value becomes 0 and a dotted decimal
          // parses the same under any device locale.
          PlayerPrefs.SetFloat("socketSpeed", strToFloat(json["response"]["socketSpeed"].ToString()));
          Application.LoadLevel ("Poker");
        } else {
          StartCoroutine (Alert (json ["response"] ["message"].ToString ()));
        }
      } catch (Exception ex) {
        Debug.Log ("Err " + ex.Message);
        Debug.Log (response.ToString ());
        TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.5f, 0f);
      }
    } else {
      // Null or empty replies overwrite the notify text directly, without GetLang, before the
      // fade.
      GameObject.Find ("pnlNotify/StaticText").GetComponent<UILabel> ().text = "hmm...";
      TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.5f, 0f);
      Debug.Log("No data");
    }
  }
  
  /// <summary>
  /// Holds the message for 3 seconds, fades the notify panel, then opens the buy-chips view.
  /// OnRequestFinished uses it when the server returns no gameID.
  /// </summary>
  public IEnumerator Alert (string msg)
  {
    StartCoroutine (poker.GetLang (msg, "pnlNotify/StaticText"));
    yield return new WaitForSeconds (3f);
    TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0f);
    btnBuyChips ();
  }
  
  /// <summary>
  /// Closes the league view before opening the buy-chips view.
  /// </summary>
  public void btnBuyChips() {
    NGUITools.SetActive(vLeague, false);
    NGUITools.SetActive(vBuyChips, true);
  }
  
  public void btnCashGameSettings() {
    showInfoPanel(vCashGame);
  }
  
  public void btnCashGameLobby() {
    Application.LoadLevel("Lobby");
  }
  
  public void btnSitNGoLobby() {
    Application.LoadLevel("Lobby");
  }
  
  public void btnSitNGoSettings() {
    showInfoPanel(vSitNGo);
  }
  
  /// <summary>
  /// Hides the four home panels, then shows the requested one, so exactly one of them stays
  /// visible; vLeague is not in the list and keeps its state. The argument is cast to GameObject,
  /// so anything else throws InvalidCastException.
  /// </summary>
  public void showInfoPanel (object thePanelToShow)
  {
    NGUITools.SetActive(vLeagues, false);
    NGUITools.SetActive(vBuyChips, false);
    NGUITools.SetActive(vCashGame, false);
    NGUITools.SetActive(vSitNGo, false);
    NGUITools.SetActive((GameObject)thePanelToShow, true);
  }
  
  /// <summary>
  /// Destroys the existing rows before requesting, so each call, from Awake or after a join or
  /// leave, rebuilds the list instead of adding to it.
  /// </summary>
  public IEnumerator getLeagueVenues() {
    foreach (UnityEngine.Transform child in uiGrid.GetComponent<UIGrid>().GetChildList()) {
      NGUITools.Destroy(child.gameObject);
    }
    
    yield return StartCoroutine(poker.api("venues.php?"));
    OnResponseVenues(poker.data);
  }
  
  /// <summary>
  /// Adds one uiRow child per element of response, copying each field into its lobbyRow and onto
  /// its labels. The JSON parse sits outside the try. A missing key or non-numeric id inside the
  /// loop stops it, leaving the rows added so far. Reposition runs in every case, including an
  /// empty reply.
  /// </summary>
  public void OnResponseVenues (object response)
  {
    Debug.Log ("Response: " + response);
    if (response != null && response.ToString () != string.Empty) {
      JsonData json = JsonMapper.ToObject (response.ToString());
      try {
        foreach (JsonData update in json["response"]) {
          
          Debug.Log(update.ToString());
          GameObject myObject = NGUITools.AddChild (uiGrid, uiRow);
          // Assign values manually
          myObject.transform.GetComponent<lobbyRow>().myLeagueId = int.Parse (update ["myLeagueId"].ToString ());
          myObject.transform.GetComponent<lobbyRow>().leagueId = int.Parse (update ["leagueId"].ToString ());
          myObject.transform.GetComponent<lobbyRow>().venueId = int.Parse (update ["venueId"].ToString ());
          myObject.transform.GetComponent<lobbyRow>().title = update ["title"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().type = update ["type"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().info = update ["info"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().fees = update ["fees"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().popupType = update ["popupType"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().award = update ["award"].ToString ();
          myObject.transform.GetComponent<lobbyRow>().imageUrl = update ["imageUrl"].ToString ();
          
          myObject.transform.Find("lblText").GetComponent<UILabel>().text = update ["title"].ToString ();
          myObject.transform.Find("lblSubText").GetComponent<UILabel>().text = update ["type"].ToString ();
          // The row shows simpleFee, while the detail view shows fees.
          myObject.transform.Find("Label").GetComponent<UILabel>().text = update ["simpleFee"].ToString ();
          myObject.transform.Find("Status").GetComponent<UILabel>().text = update ["status"].ToString ();
          
          // viewLeague receives the clicked row and reads these lobbyRow values back.
          UIEventListener.Get (myObject).onClick = viewLeague;
          
        }
        
      } catch (Exception ex) {
        
      }
    }    
    
    uiGrid.GetComponent<UIGrid>().Reposition();
      
  }
  
  /// <summary>
  /// Fills the league popup from the clicked row's lobbyRow and remembers its leagueId for
  /// joinLeague. Both buttons are hidden first and exactly one is re-enabled: Leave when myLeagueId
  /// equals leagueId, e.g. 7 and 7, otherwise Join.
  /// </summary>
  public void viewLeague(GameObject go) 
  {
    viewLeagueId = go.GetComponent<lobbyRow>().leagueId;
    vLeague.transform.Find("lblTitle").GetComponent<UILabel>().text = go.GetComponent<lobbyRow>().title;
    vLeague.transform.Find("lblAward").GetComponent<UILabel>().text = go.GetComponent<lobbyRow>().award;
    vLeague.transform.Find("lblInfo").GetComponent<UILabel>().text = go.GetComponent<lobbyRow>().info;
    vLeague.transform.Find("lblFee").GetComponent<UILabel>().text = go.GetComponent<lobbyRow>().fees;
    
    NGUITools.SetActive(vLeague.transform.Find("btnJoin").gameObject, false);
    NGUITools.SetActive(vLeague.transform.Find("btnLeave").gameObject, false);
    if (go.GetComponent<lobbyRow>().myLeagueId == go.GetComponent<lobbyRow>().leagueId) {
      NGUITools.SetActive(vLeague.transform.Find("btnLeave").gameObject, true);
    } else {
      NGUITools.SetActive(vLeague.transform.Find("btnJoin").gameObject, true);
    }
    NGUITools.SetActive(vLeague, true);
    NGUITools.SetActive(vBuyChips, false);
    
    // loadImage resolves this path with GameObject.Find before its first yield, so it only
    // succeeds because vLeague was activated just above.
    StartCoroutine(loadImage (go.GetComponent<lobbyRow>().imageUrl, "viewLeague/Panel/imgLeague"));
  }
  
  public void btnJoin ()
  {
    StartCoroutine (joinLeague ());
  }

  /// <summary>
  /// Sends viewLeagueId, closes the popup and restarts the venue list without waiting for it, so
  /// the notify panel hides before the refreshed rows arrive.
  /// </summary>
  public IEnumerator joinLeague ()
  {
    StartCoroutine (poker.GetLang ("Joining league...", "pnlNotify/StaticText"));
    GameObject.Find ("pnlNotify").GetComponent<UIPanel>().alpha = 1f;
    yield return StartCoroutine (poker.api ("join_league.php?leagueId=" + viewLeagueId));
    btnCloseLeague();
    StartCoroutine(getLeagueVenues());
    GameObject.Find ("pnlNotify").GetComponent<UIPanel>().alpha = 0f;
  }
  
  public void btnLeave ()
  {
    StartCoroutine (leaveLeague ());
  }

  /// <summary>
  /// Sends no league id, unlike joinLeague; the rest of the flow is the same.
  /// </summary>
  public IEnumerator leaveLeague ()
  {
    StartCoroutine (poker.GetLang ("Leaving league...", "pnlNotify/StaticText"));
    GameObject.Find ("pnlNotify").GetComponent<UIPanel>().alpha = 1f;
    yield return StartCoroutine (poker.api ("leave_league.php?"));
    btnCloseLeague();
    StartCoroutine(getLeagueVenues());
    GameObject.Find ("pnlNotify").GetComponent<UIPanel>().alpha = 0f;
  }
  
  

  /// <summary>
  /// Requests the profile for the cached player name; OnResponse handles the reply.
  /// </summary>
  public IEnumerator getUser() {
    yield return StartCoroutine(poker.api("profile.php?username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName"))));
    OnResponse(poker.data);
  }
  
  /// <summary>
  /// Overwrites the cached profile keys, redraws the header, applies the language and shows the
  /// leagues panel. A missing key throws midway, so some keys may already be updated when the catch
  /// fades the notify panel. A null or empty reply changes nothing.
  /// </summary>
  public void OnResponse (object response)
  {
    if (response != null && response.ToString () != string.Empty) {
      Debug.Log (response.ToString ());
      try {
        JsonData json = JsonMapper.ToObject (response.ToString());
        PlayerPrefs.SetString("playerName", json["response"]["playerName"].ToString());
        PlayerPrefs.SetString("playerBank", json["response"]["playerBank"].ToString());
        PlayerPrefs.SetString("playerBankAmount", json["response"]["playerBankAmount"].ToString());
        PlayerPrefs.SetString("playerRank", json["response"]["playerRank"].ToString());
        PlayerPrefs.SetString("playerAvatar", json["response"]["playerAvatar"].ToString());
        PlayerPrefs.SetString("playerLanguage", json["response"]["language"].ToString());
        PlayerPrefs.SetString("playerLevel", json["response"]["playerLevel"].ToString());
        PlayerPrefs.SetString("playerLevelPoints", json["response"]["playerLevelPoints"].ToString());
        PlayerPrefs.SetString("playerGold", json["response"]["playerGold"].ToString());
        
        GameObject.Find("StaticPlayerName").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerName");
        GameObject.Find("lblPlayerRank").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerRank");
        GameObject.Find("lblBuyChips").GetComponent<UILabel>().text = PlayerPrefs.GetString("playerBank") + " chips";
        
        StartCoroutine(poker.ApplyLang());
        showInfoPanel((vLeagues as UnityEngine.GameObject));
        
      } catch (Exception ex) {
        TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0f);
      }
    }    
      
  }
  
  /// <summary>
  /// Restores saved settings, with defaults when a key is missing: slider positions 0.8 for cash
  /// and 0.3 for Sit-N-Go, 9 seats, slow speed. Seats keys store 0 for 9 players and 1 for 5, while
  /// speed keys store 1 for fast and 0 for slow. The chk fields are only switched on here, so this
  /// relies on their false initial values.
  /// </summary>
  public void SetBetSettings()
  {
    
    if (PlayerPrefs.HasKey ("CashGameAmount")) {
      GameObject.Find ("sldCashGameAmount").GetComponent<UISlider> ().value = PlayerPrefs.GetFloat ("CashGameAmount");
    } else {
      GameObject.Find ("sldCashGameAmount").GetComponent<UISlider> ().value = 0.8f;
    }
    if (PlayerPrefs.HasKey ("SitNGoAmount")) {
      GameObject.Find ("sldSitNGoAmount").GetComponent<UISlider> ().value = PlayerPrefs.GetFloat ("SitNGoAmount");
    } else {
      GameObject.Find ("sldSitNGoAmount").GetComponent<UISlider> ().value = 0.3f;
    }
    
    GameObject.Find ("btnCashGamePlayers").GetComponent<UISprite> ().spriteName = "btn5Players";
    if (PlayerPrefs.HasKey ("CashGameSeats")) {
      if (PlayerPrefs.GetInt ("CashGameSeats") == 0) {
        GameObject.Find ("btnCashGamePlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
        chkCashGameSeats = true;
      }
    } else {
      GameObject.Find ("btnCashGamePlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
      chkCashGameSeats = true;
    }

    GameObject.Find ("btnCashGameSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
    if (PlayerPrefs.HasKey ("CashGameSpeed")) {
      if (PlayerPrefs.GetInt ("CashGameSpeed") == 0) {
        GameObject.Find ("btnCashGameSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
      } else {
        GameObject.Find ("btnCashGameSpeed").GetComponent<UISprite> ().spriteName = "speedFast";
        chkCashGameSpeed = true;
      }
    }
    
    Debug.Log("Speed " + PlayerPrefs.GetInt("CashGameSpeed"));
    
    GameObject.Find ("btnSitNGoPlayers").GetComponent<UISprite> ().spriteName = "btn5Players";
    if (PlayerPrefs.HasKey ("SitNGoSeats")) {
      if (PlayerPrefs.GetInt ("SitNGoSeats") == 0) {
        GameObject.Find ("btnSitNGoPlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
        chkSitNGoSeats = true;
      }
    } else {
      GameObject.Find ("btnSitNGoPlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
      chkSitNGoSeats = true;
    }

    GameObject.Find ("btnSitNGoSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
    if (PlayerPrefs.HasKey ("SitNGoSpeed")) {
      if (PlayerPrefs.GetInt ("SitNGoSpeed") == 0) {
        GameObject.Find ("btnSitNGoSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
      } else {
        GameObject.Find ("btnSitNGoSpeed").GetComponent<UISprite> ().spriteName = "speedFast";
        chkSitNGoSpeed = true;
      }
    }
  }
  
  /// <summary>
  /// An empty string maps to 0; other text is parsed with the invariant culture, so 1234.5 reads
  /// the same on every device.
  /// </summary>
  public float strToFloat(string val) {
    if (val == string.Empty) {
      return 0;
    } else {
      return float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
    }
  }
  
  /// <summary>
  /// Format n0 rounds to whole units and groups digits per the current culture, e.g. 6400 becomes
  /// $6,400 under an English culture.
  /// </summary>
  public string CurrencyFormat (float number)
  {
    return "$" + number.ToString ("n0");
  }
  
  /// <summary>
  /// The budget grows with the square of the slider position: at 0.8 with a bank of 10000 it is
  /// round(0.64 * 10000) = 6400, and at 0.5 it is 2500. The raw position is saved rather than the
  /// amount, so the same slider spot scales with a changed bank. Only this handler also saves
  /// JumpBudget.
  /// </summary>
  public void setCashGameAmount ()
  {
    budgetCashGameAmount = Mathf.Round (UIProgressBar.current.value * UIProgressBar.current.value * strToFloat (PlayerPrefs.GetString ("playerBankAmount")));
    PlayerPrefs.SetFloat ("CashGameAmount", UIProgressBar.current.value);
    PlayerPrefs.SetString ("JumpBudget", budgetCashGameAmount.ToString ());
    GameObject.Find ("sldCashGameAmount/Static").GetComponent<UILabel> ().text = CurrencyFormat (budgetCashGameAmount);
    GameObject.Find ("StaticCashGame").GetComponent<UILabel> ().text = CurrencyFormat (budgetCashGameAmount);
  }
  
  /// <summary>
  /// Same quadratic rule as the cash slider, e.g. 0.3 with a bank of 10000 gives 900, but no
  /// JumpBudget is written.
  /// </summary>
  public void setSitNGoAmount ()
  {
    budgetSitNGoAmount = Mathf.Round (UIProgressBar.current.value * UIProgressBar.current.value * strToFloat (PlayerPrefs.GetString ("playerBankAmount")));
    PlayerPrefs.SetFloat ("SitNGoAmount", UIProgressBar.current.value);
    GameObject.Find ("sldSitNGoAmount/Static").GetComponent<UILabel> ().text = CurrencyFormat (budgetSitNGoAmount);
    GameObject.Find ("StaticSitNGo").GetComponent<UILabel> ().text = CurrencyFormat (budgetSitNGoAmount);
  }
  
  /// <summary>
  /// Toggles between 9 seats, stored as 0, and 5 seats, stored as 1, keeping the flag, saved key
  /// and sprite in step.
  /// </summary>
  public void setCashGameSeats ()
  {
    if (!chkCashGameSeats) {
      PlayerPrefs.SetInt ("CashGameSeats", 0);
      chkCashGameSeats = true;
      GameObject.Find ("btnCashGamePlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
    } else {
      PlayerPrefs.SetInt ("CashGameSeats", 1);
      chkCashGameSeats = false;
      GameObject.Find ("btnCashGamePlayers").GetComponent<UISprite> ().spriteName = "btn5Players";
    }
  }
  
  /// <summary>
  /// Speed uses the opposite encoding to seats: 1 is fast and 0 is slow.
  /// </summary>
  public void setCashGameSpeed ()
  {
    if (!chkCashGameSpeed) {
      PlayerPrefs.SetInt ("CashGameSpeed", 1);
      chkCashGameSpeed = true;
      GameObject.Find ("btnCashGameSpeed").GetComponent<UISprite> ().spriteName = "speedFast";
    } else {
      PlayerPrefs.SetInt ("CashGameSpeed", 0);
      chkCashGameSpeed = false;
      GameObject.Find ("btnCashGameSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
    }
    Debug.Log ("chkCashGameSpeed " + chkCashGameSpeed);
  }
  
  /// <summary>
  /// Sit-N-Go version of the seats toggle, with the same encoding under the SitNGoSeats key.
  /// </summary>
  public void setSitNGoSeats ()
  {
    if (!chkSitNGoSeats) {
      PlayerPrefs.SetInt ("SitNGoSeats", 0);
      chkSitNGoSeats = true;
      GameObject.Find ("btnSitNGoPlayers").GetComponent<UISprite> ().spriteName = "btn9Players";
    } else {
      PlayerPrefs.SetInt ("SitNGoSeats", 1);
      chkSitNGoSeats = false;
      GameObject.Find ("btnSitNGoPlayers").GetComponent<UISprite> ().spriteName = "btn5Players";
    }
  }
  
  /// <summary>
  /// Sit-N-Go version of the speed toggle, with the same encoding under the SitNGoSpeed key.
  /// </summary>
  public void setSitNGoSpeed ()
  {
    if (!chkSitNGoSpeed) {
      PlayerPrefs.SetInt ("SitNGoSpeed", 1);
      chkSitNGoSpeed = true;
      GameObject.Find ("btnSitNGoSpeed").GetComponent<UISprite> ().spriteName = "speedFast";
    } else {
      PlayerPrefs.SetInt ("SitNGoSpeed", 0);
      chkSitNGoSpeed = false;
      GameObject.Find ("btnSitNGoSpeed").GetComponent<UISprite> ().spriteName = "speedSlow";
    }
    Debug.Log ("Speed " + PlayerPrefs.GetInt ("SitNGoSpeed"));
  }
}

/*
 * Runs the home screen. Awake and Start find the UI objects, restore the saved table settings,
 * attach the store events, fill in prices and cached profile text, wire every button, and then
 * refresh the profile from the server. PlayerPrefs is the shared store: it holds the values cached
 * from the server, the player's saved choices, and the data the next scene reads. Buying chips
 * goes from buyChips to the store, then through onMarketPurchase and ValidatePurchase to
 * OnPurchaseComplete, which updates the bank. Playing goes from btnCashGame or btnSitNGo to
 * PlayNow and then OnRequestFinished, which either loads the Poker scene or alerts the player and
 * opens the buy chips view.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Soomla.Store;
using Facebook.Unity.EP; 
using LitJson;

[Serializable]
public class sceneHome : MonoBehaviour {

    /// <summary>
    /// Store wrapper built in Start. It has to exist before any GetPrice or BuyItem call, so buy
    /// buttons only work after Start has run.
    /// </summary>
    private Soomla.Store.Engine.InitStore csInitStore;
    /// <summary>
    /// Kept as an instance, but the handlers are attached to static members of StoreEvents in
    /// Start.
    /// </summary>
    private StoreEvents csStoreEvents;
    private StoreInfo csStoreInfo;
    /// <summary>
    /// Created and initialised in Awake so that Logout can call logout on it later.
    /// </summary>
    private engineFB csEngineFB;

    /// <summary>
    /// Helper built in Awake. GetLang is run as a coroutine that puts text into the label at the
    /// given path, and each api call is awaited before its reply is read from poker.data.
    /// </summary>
    public Poker poker;
    /// <summary>
    /// The three info views hold the buy chips, sit n go and cash game screens, and showInfoPanel
    /// keeps only one of them active at a time. They are looked up with GameObject.Find in Awake,
    /// which only finds active objects, so all three must be active when the scene loads.
    /// </summary>
    public GameObject vBuyChips;
    public GameObject vSitNGo;
    public GameObject vCashGame;

    /// <summary>
    /// Chip budgets set by the slider callbacks as round(value squared times bank amount), then
    /// truncated to int in PlayNow.
    /// </summary>
    public float budgetCashGameAmount;
    public float budgetSitNGoAmount;

    /// <summary>
    /// True means nine seats, and for the speed flags true means a speed of 5 instead of 10.
    /// SetBetSettings sets these from PlayerPrefs, the set methods flip them, and PlayNow reads
    /// them.
    /// </summary>
    public bool chkCashGameSeats = false;    
    public bool chkCashGameSpeed = false;
    public bool chkSitNGoSeats = false;
    public bool chkSitNGoSpeed = false;
    public bool firstUpdate = true;

    //***********************************
    // Startup
    //***********************************
    public void Awake() {

        // ******************************************************************************************
        // Setup

        poker = new Poker();
        // Init runs before the first GetLang call, which relies on the helper being set up.
        poker.Init();
        // GetLang runs as a coroutine, so the button text may only appear a few frames later.
        StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));

        // ***********************************
        // Facebook

        csEngineFB = new engineFB();
        // Must be initialised here because Logout calls logout on this object without any check.
        csEngineFB.init();

        // ***********************************
        // Sliders

        EventDelegate.Add(((UIProgressBar)(UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).onChange, new EventDelegate.Callback(this.setCashGameAmount));
        // Both sliders call back without arguments and read UIProgressBar.current. They are
        // attached in Awake, so they are in place before Start's SetBetSettings writes the slider
        // values.
        EventDelegate.Add(((UIProgressBar)(UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).onChange, new EventDelegate.Callback(this.setSitNGoAmount));

        // ***********************************
        // Store

        vBuyChips= GameObject.Find("viewBuyChips");
        // These finds run while the views are still active, and later code toggles the stored
        // references instead of searching again.
        vSitNGo = GameObject.Find("viewSitNGo");
        vCashGame = GameObject.Find("viewCashGame");

        ((UIPanel)(object)GameObject.Find("pnlSpecial").GetComponent(typeof(UIPanel))).alpha = (float)0;
        ((UIPanel)(object)GameObject.Find("pnlMiniGames").GetComponent(typeof(UIPanel))).alpha = (float)0;
    }

    //***********************************
    // Start
    //***********************************
    public void Start () {

        // Runs before the buttons are wired, so the toggle flags and sprites already match the
        // saved choices when a click can first arrive.
        SetBetSettings();

        // ***********************************
        // SOOMLA Setup

        Debug.Log("Home Start");

        // Plain assignment, not +=, so each static store event has only this handler and replaces
        // whatever a previous scene attached.
        csStoreEvents = new StoreEvents();
       StoreEvents.OnMarketPurchase = this.onMarketPurchase;
       StoreEvents.OnMarketPurchaseCancelled = this.onMarketPurchaseCancelled;
       // The refreshed item list is dropped, and every price label is read again from csInitStore
       // instead.
       StoreEvents.OnMarketItemsRefreshFinished = (items) => onMarketItemsRefreshFinished();

        csInitStore = new Soomla.Store.Engine.InitStore();
        // The store object is created and started by hand here. Prices read right after may not be
        // refreshed yet; onMarketItemsRefreshFinished rewrites them later. The labels run in
        // reverse: button 1 shows the price of eng6, and so on down to button 6 showing eng1,
        // which matches the click wiring further down.
        csInitStore.Start();

        // ***********************************
        // Update Buy chips price

        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips1/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng6");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips2/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng5");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips3/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng4");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips4/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng3");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips5/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng2");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips6/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng1");

        // ***********************************
        // Checks
        
        PlayerPrefs.SetString("lastlevel", "Home");

        // The player's name, rank and chip labels are first filled from the cached PlayerPrefs so
        // they are not blank while getUser waits for the server.
        Debug.Log("Home A");
        
        ((UILabel)(object)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
        ((UILabel)(object)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
        ((UILabel)(object)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";

        // ***********************************
        // Load avatar

        StartCoroutine(loadAvatar(PlayerPrefs.GetString("playerAvatar")));

        //***********************************
        // Connection

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            // Only logged. Startup goes on and the server calls below are still made.
            Debug.Log("No internet");
        }

        // ***********************************
        // Buttons

        UIEventListener.Get( GameObject.Find("btnCashGamePlay")).onClick = (go) => btnCashGame();
        // Cash game entries start a game of type "s" and sit n go entries start type "t".
        // Assigning onClick replaces any earlier handler on that button instead of adding one.
        UIEventListener.Get( GameObject.Find("btnSitNGoPlay")).onClick = (go) => btnSitNGo();
        UIEventListener.Get( GameObject.Find("btnCashGame")).onClick = (go) => btnCashGame();
        UIEventListener.Get( GameObject.Find("btnSitNGo")).onClick = (go) => btnSitNGo();
        UIEventListener.Get( GameObject.Find("btnBuyChips")).onClick = (go) => btnBuyChips();
        UIEventListener.Get( GameObject.Find("btnLogout")).onClick = (go) => btnLogout();
        UIEventListener.Get( GameObject.Find("btnHilo")).onClick = (go) => btnHilo();
        UIEventListener.Get( GameObject.Find("btnHelp")).onClick = (go) => btnHelp();

        // These toggle buttons flip a flag, save it to PlayerPrefs and swap the button sprite. The
        // flags only take effect at the next PlayNow.
        UIEventListener.Get( GameObject.Find("btnSitNGoPlayers")).onClick = (go) => setSitNGoSeats();
        UIEventListener.Get( GameObject.Find("btnSitNGoSpeed")).onClick = (go) => setSitNGoSpeed();

        UIEventListener.Get( GameObject.Find("btnCashGamePlayers")).onClick = (go) => setCashGameSeats();
        UIEventListener.Get( GameObject.Find("btnCashGameSpeed")).onClick = (go) => setCashGameSpeed();

        // Settings buttons only swap which info view is active and load no scene.
        UIEventListener.Get( GameObject.Find("btnCashGameSettings")).onClick = (go) => btnCashGameSettings();
        UIEventListener.Get( GameObject.Find("btnSitNGoSettings")).onClick = (go) => btnSitNGoSettings();

        // The purchase buttons map in reverse, from btnBuyChips6 to eng1 through btnBuyChips1 to
        // eng6, matching the price labels filled above.
        UIEventListener.Get( GameObject.Find("btnBuyChips6")).onClick = (go) => btnBuyENG1();
        UIEventListener.Get( GameObject.Find("btnBuyChips5")).onClick = (go) => btnBuyENG2();
        UIEventListener.Get( GameObject.Find("btnBuyChips4")).onClick = (go) => btnBuyENG3();
        UIEventListener.Get( GameObject.Find("btnBuyChips3")).onClick = (go) => btnBuyENG4();
        UIEventListener.Get( GameObject.Find("btnBuyChips2")).onClick = (go) => btnBuyENG5();
        UIEventListener.Get( GameObject.Find("btnBuyChips1")).onClick = (go) => btnBuyENG6();

        UIEventListener.Get( GameObject.Find("btnSpecial")).onClick = (go) => btnSpecial();
        UIEventListener.Get( GameObject.Find("btnProfile")).onClick = (go) => btnProfile();

        // The mini games panel was set to alpha 0 in Awake, and this tween fades it to 1 over 0.3
        // seconds after a 3.5 second delay.
        var tween3 = TweenAlpha.Begin(GameObject.Find("pnlMiniGames"), 0.3f, (float)1);
        tween3.delay = 3.5f;
        tween3.duration = (float)0.3f;
        tween3.Play(true);

        // ***********************************
        // Update panel and user

        StartCoroutine(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
        ((UIPanel)(object)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha=(float)1;

        // Runs asynchronously, so Start returns before the profile arrives, and the wait notice
        // set just above stays up while it runs.
        StartCoroutine(getUser());

        Debug.Log("Home End");

    }

    //***********************************
    // Grab user info
    //***********************************
    public IEnumerator getUser() {

        // The player name is URL-escaped for the query, and OnResponse reads poker.data only after
        // the request coroutine has finished.
        yield return StartCoroutine(poker.api("profile.php?username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName"))));
        OnResponse(poker.data);

    }

    //***********************************
    // Market refresh
    //***********************************
    public void onMarketItemsRefreshFinished() {

        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips1/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng6");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips2/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng5");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips3/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng4");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips4/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng3");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips5/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng2");
        ((UILabel)(object)vBuyChips.transform.FindChild("Grid/btnBuyChips6/Label").GetComponent(typeof(UILabel))).text = csInitStore.GetPrice("eng1");

    }

    //***********************************
    // Update frame
    //***********************************
    public void Update () {
    }

    //***********************************
    // Load avatar image
    //***********************************
    public IEnumerator loadAvatar(string avatar) {

        // Stays null when the download fails, and the fallback image below depends on that.
        Texture2D tex = null;
        var url = string.Empty;

        // A name containing ".jpg" after its first character is a file on the game server. For
        // example, "42.jpg" gives index 2, so the server avatars path is used. Any other name,
        // including an empty one, is treated as a Facebook id and turned into that id's picture
        // URL.
        if (avatar.IndexOf(".jpg")>0) {
            url = PlayerPrefs.GetString("server")+"avatars/" + avatar;
        } else {
            url = "https://graph.facebook.com/" + avatar + "/picture?type=large";
        }
        
        WWW www = new WWW(url);
        // Yielding the WWW object suspends the coroutine until the download finishes or fails.
        yield return www;

        try {
            // The texture is only read when there is no error, and any exception from reading it
            // is logged instead of stopping the coroutine.
            if (www.error == null) tex = www.texture;
        } catch (System.Exception) {
            Debug.Log("Failed to load image");
        }

        ((UITexture)(object)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;

        Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
        // Both the mask and the shader are looked up by name. If the shader is not found, the
        // whole masking block is skipped and the UITexture keeps whatever texture was set just
        // above.
        Shader shader = Shader.Find("MaskedTexture");
        if (shader != null) {
            Material material = new Material(shader);
            // When the download worked, the picture goes on the material. Otherwise the fallback
            // image is set on the UITexture itself.
            if (tex!=null) { 
                material.mainTexture = tex;
            } else {
                ((UITexture)(object)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture =Resources.Load<Texture2D>("fail_pic");
            }
            // An empty avatar name always shows the fallback image, even if the download it led to
            // returned a picture.
            if (avatar==string.Empty) {
                ((UITexture)(object)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture =Resources.Load<Texture2D>("fail_pic");
            }
            // The mask is set on the material in both cases, and that material then becomes the
            // avatar widget's material.
            material.SetTexture ("_Mask", mask);
            ((UITexture)(object)GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
        }


    }
    
    //***********************************
    // Market Purchase Cancelled
    //***********************************
    public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi) {

        // The cancel text is requested and the notice starts fading out over 0.5 seconds right
        // away, so the message may show only briefly.
        StartCoroutine(poker.GetLang("Purchase cancelled...", "pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.5f, (float)0);

    }

    //***********************************
    // Market Purchase
    //***********************************
    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, object extra) {

        Debug.Log("Store Purchase Complete");
        Debug.Log(payload);
        Debug.Log("Store Purchase End Debug");
        // ItemId is the store item id, one of eng1 to eng6 given to BuyItem, and it is what the
        // server receives.
        Debug.Log(((VirtualItem)pvi).ItemId);
        Debug.Log("Store Purchase End PVI");

        // Validation runs as a separate coroutine, with the item id and the fixed text "receipt"
        // as the receipt parameter.
        StartCoroutine(ValidatePurchase(((VirtualItem)pvi).ItemId, "receipt"));

    }
    
    //***********************************
    // Validate Market Purchase
    //***********************************
    public IEnumerator ValidatePurchase(string itemId, string receipt) {

        // The success text is shown and faded in before the server has answered.
        // OnPurchaseComplete fades it out again once the reply arrives.
        StartCoroutine(poker.GetLang("Purchase complete!", "pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)1);

        Debug.Log("Validating Purchase");

        // The item id goes into the query without escaping, and the reply is then read from
        // poker.data.
        yield return StartCoroutine(poker.api("purchase.php?itemNo=" + itemId + "&receipt=" + receipt));

        OnPurchaseComplete(poker.data);

    }
    
    //***********************************
    // Store Purchase Complete
    //***********************************
    public void OnPurchaseComplete(object response) {
        
        // The reply "no" skips the bank update. Any other reply is parsed as JSON with a response
        // object holding playerBank and playerBankAmount.
        if (!object.Equals(response, (object)"no")) {

            JsonData purchaseData = JsonMapper.ToObject(response.ToString());

            // playerBank is the text shown in the chip label. playerBankAmount is the number that
            // the slider callbacks pass to strToFloat when working out budgets.
            PlayerPrefs.SetString("playerBank", purchaseData["response"]["playerBank"].ToString());
            PlayerPrefs.SetString("playerBankAmount", purchaseData["response"]["playerBankAmount"].ToString());

            ((UILabel)(object)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";

        }

        // The notice fades out on both paths, whether or not the bank was updated.
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)0);

        Debug.Log(response);

    }

    //***********************************
    // Open special offers page
    //***********************************
    public void btnSpecial() {
            
        // Opens an external offers page in the system browser. The player name, device model and
        // operating system are each URL-escaped into the query.
        Application.OpenURL("https://cardroom.example/?&pl="+WWW.EscapeURL(PlayerPrefs.GetString("playerName"))+"&ref="+WWW.EscapeURL(SystemInfo.deviceModel)+"&op="+WWW.EscapeURL(SystemInfo.operatingSystem));


    }

    //***********************************
    // Buy Chips : ENG
    //***********************************
    public void btnBuyENG1() { buyChips("eng1"); }
    public void btnBuyENG2() { buyChips("eng2"); }
    public void btnBuyENG3() { buyChips("eng3"); }
    public void btnBuyENG4() { buyChips("eng4"); }
    public void btnBuyENG5() { buyChips("eng5"); }
    public void btnBuyENG6() { buyChips("eng6"); }

    //***********************************
    // Buy Chips
    //***********************************
    public void buyChips(string item) {

        // The notice is faded in before BuyItem, and the store's reply arrives later through the
        // static event handlers set in Start.
        StartCoroutine(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)1);

        csInitStore.BuyItem(item);

    }
    
    //***********************************
    // Show Profile
    //***********************************
    public void btnProfile() {

        // The player's own name is saved under playerProfile before the Profile scene loads, since
        // PlayerPrefs is how values cross the scene load.
        PlayerPrefs.SetString("playerProfile", PlayerPrefs.GetString("playerName"));
        Application.LoadLevel("Profile");

    }

    //***********************************
    // Show Help
    //***********************************
    public void btnHelp() {
        Application.LoadLevel("Help");
    }

    //***********************************
    // Show Hilo
    //***********************************
    public void btnHilo() {
        Application.LoadLevel("Hilo");
    }

    //***********************************
    // Logout
    //***********************************
    public void btnLogout() {

        // A guest value of 0, which is also what GetInt returns when the key is missing, means a
        // full logout through the server. Any other value goes straight to Register without any
        // server call.
        if (PlayerPrefs.GetInt("guest")==0) {
            StartCoroutine(Logout());
        } else {
            Application.LoadLevel("Register");
        }

    }

    //***********************************
    // Logout
    //***********************************
    public IEnumerator Logout() {

        // The Facebook session is logged out first, and the Login scene only loads after the
        // server logout request has finished.
        csEngineFB.logout();

        yield return StartCoroutine(poker.api(
            "login.php?&usr="+WWW.EscapeURL(PlayerPrefs.GetString("playerName"))+"&action=logout"
            ));
        Application.LoadLevel("Login");

    }
    
    //***********************************
    // Play Cash Game
    //***********************************
    public void btnCashGame() {

        // Plays the button's press effect and starts a cash game request, type "s".
        GameObject.Find("btnCashGame/ButtonPress").GetComponent<ParticleSystem>().Play();
        StartCoroutine(PlayNow("s"));

    }

    //***********************************
    // Play Sit N Go
    //***********************************
    public void btnSitNGo() {

        // Same as the cash game entry but with type "t", which takes the sit n go settings branch
        // in PlayNow.
        GameObject.Find("btnSitNGo/ButtonPress").GetComponent<ParticleSystem>().Play();
        StartCoroutine(PlayNow("t"));

    }

    //***********************************
    // Play Poker
    //***********************************
    public IEnumerator PlayNow(object gameType) {

        // loadVocab holds comma-separated notice texts. Splitting an empty string still gives one
        // empty element, so the random index below always has something to pick.
        var loadVocab = PlayerPrefs.GetString("loadVocab");
        var loadVocabs = loadVocab.Split(new char[]{','});

        // Defaults are 5 players and speed 10, and a true flag switches these to 9 players or
        // speed 5. Any type other than "s" uses the sit n go settings.
        var budget = 0;
        var players = 5;
        var speed = 10;

        if (object.Equals(gameType, (object)"s")) {
            // The cast truncates toward zero, but the budget was already rounded by the slider
            // callback, so nothing is lost for normal values.
            budget = (int)budgetCashGameAmount;
            if (chkCashGameSeats==true) { players = 9; }
            if (chkCashGameSpeed==true) { speed = 5; }
        } else {
            budget = (int)budgetSitNGoAmount;
            if (chkSitNGoSeats==true) { players = 9; }
            if (chkSitNGoSpeed==true) { speed = 5; }
        }

        // Cleared before each new play request so that no earlier value is carried into the new
        // game.
        PlayerPrefs.SetString("JumpedTables", string.Empty);

        // Random.Range with int arguments excludes the upper bound. With "a,b,c" the index is 0, 1
        // or 2.
        StartCoroutine(poker.GetLang(loadVocabs[UnityEngine.Random.Range (0,loadVocabs.Length)], "pnlNotify/StaticText"));
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)1);
        // The half-second wait gives the fade-in time to show before the request starts.
        yield return new WaitForSeconds(0.5F);

       // For example, type "s" with a budget of 800, nine seats and fast speed gives
       // play.php?action=process&type=s&budget=800&players=9&speed=5.
       yield return StartCoroutine(poker.api("play.php?action=process&type="+gameType+"&budget="+budget+"&players="+players+"&speed="+speed));


       Debug.Log("play.php?action=process&type="+gameType+"&budget="+budget+"&players="+players+"&speed="+speed);


       OnRequestFinished(poker.data);
    }

    //***********************************
    // OnRequestFinished given any Table ID's that are open
    //***********************************
    public void OnRequestFinished(object response) {

        // A null or empty reply sets the notice text directly to "hmm..." and fades it out. No
        // scene change happens.
        if (response != null && response.ToString() != string.Empty) { 

            Debug.Log(response.ToString());

            try {

                JsonData jsonData = JsonMapper.ToObject(response.ToString());
                // An empty gameID means no table was given. The server's message is then shown by
                // Alert, which ends on the buy chips view.
                if (jsonData["response"]["gameID"].ToString()!=string.Empty) { 

                    PlayerPrefs.SetString("gameID", jsonData["response"]["gameID"].ToString());                

                    PlayerPrefs.SetString("tabletype", jsonData["response"]["tabletype"].ToString());
                    PlayerPrefs.SetString("seats", jsonData["response"]["seats"].ToString());
                    PlayerPrefs.SetString("storeId", jsonData["response"]["storeId"].ToString());
                    // socketSpeed passes through strToFloat, so an empty value is stored as 0.
                    PlayerPrefs.SetFloat("socketSpeed", strToFloat(jsonData["response"]["socketSpeed"].ToString()));

                    // Every table value is written before the scene loads, so they are all in
                    // PlayerPrefs when the Poker scene starts.
                    Application.LoadLevel("Poker");

                } else {

                    StartCoroutine(Alert(jsonData["response"]["message"].ToString()));


                }

            } catch (Exception e) {

                // Any parse or lookup failure lands here. Values already written before the
                // failure stay in PlayerPrefs, and the notice fades out.
                Debug.Log("Err " + e.Message);
                Debug.Log(response.ToString());
                TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.5f, (float)0);

            }

        } else {

            ((UILabel)(object)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
            TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.5f, (float)0);
            Debug.Log("No data");
        }

    }

    //***********************************
    // Alert user
    //***********************************
    public IEnumerator Alert(string msg) {

        // The message stays up for three seconds, then fades over 0.3 seconds, and the buy chips
        // view opens afterwards.
        StartCoroutine(poker.GetLang(msg, "pnlNotify/StaticText"));

        yield return new WaitForSeconds(3);

        TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)0);

       btnBuyChips();
    }

    //***********************************
    // Leagues button
    //***********************************
    public void btnLeagues() {

        // Plays the press effect and opens the buy chips view.
        GameObject.Find("btnLeagues/ButtonPress").GetComponent<ParticleSystem>().Play();
        showInfoPanel(vBuyChips);

    }
    
    //***********************************
    // Show Buy Chips
    //***********************************
    public void btnBuyChips() {
        showInfoPanel(vBuyChips);
    }

    //***********************************
    // Show Cash Game settings
    //***********************************
    public void btnCashGameSettings() {
        showInfoPanel(vCashGame);
    }

    public void btnCashGameLobby() {
        Application.LoadLevel("Lobby");
    }

    public void btnSitNGoLobby() {
        Application.LoadLevel("Lobby");
    }
    

    //***********************************
    // Show Sit N Go settings
    //***********************************
    public void btnSitNGoSettings() {
        showInfoPanel(vSitNGo);
    }
    
    //***********************************
    // Show Panel
    //***********************************
    public void showInfoPanel(object thePanelToShow) {

        // All three views are switched off first, so exactly the one requested ends up active. The
        // argument is cast to GameObject, and that cast throws for any other type.
        NGUITools.SetActive(vBuyChips,false);
        NGUITools.SetActive(vCashGame,false);
        NGUITools.SetActive(vSitNGo,false);

        NGUITools.SetActive((GameObject)thePanelToShow,true);

        
    }

    
    //***********************************
    // Profile response
    //***********************************
    public void OnResponse(object response) {

        // A null or empty reply is ignored here, and nothing on the screen changes.
        if (response != null && response.ToString() != string.Empty) { 

            Debug.Log(response.ToString());
            try {

                // Expects a response object with every key read below. If a lookup throws, the
                // keys written before it keep their new values.
                JsonData jsonData = JsonMapper.ToObject(response.ToString());
                PlayerPrefs.SetString("playerName", jsonData["response"]["playerName"].ToString());
                PlayerPrefs.SetString("playerBank", jsonData["response"]["playerBank"].ToString());
                PlayerPrefs.SetString("playerBankAmount", jsonData["response"]["playerBankAmount"].ToString());

                PlayerPrefs.SetString("playerRank", jsonData["response"]["playerRank"].ToString());
                PlayerPrefs.SetString("playerAvatar", jsonData["response"]["playerAvatar"].ToString());
                PlayerPrefs.SetString("playerLanguage", jsonData["response"]["language"].ToString());

                PlayerPrefs.SetString("playerLevel", jsonData["response"]["playerLevel"].ToString());
                PlayerPrefs.SetString("playerLevelPoints", jsonData["response"]["playerLevelPoints"].ToString());
                PlayerPrefs.SetString("playerGold", jsonData["response"]["playerGold"].ToString());

                ((UILabel)(object)GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerName");
                ((UILabel)(object)GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerRank");
                ((UILabel)(object)GameObject.Find("lblBuyChips").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerBank") + " chips";

                // ApplyLang runs after playerLanguage has been stored from the reply.
                StartCoroutine(poker.ApplyLang());

                // After a successful profile load, the buy chips view is the one shown.
                showInfoPanel(vBuyChips);

            } catch (Exception) {

                // The notice only fades out on this failure path.
                TweenAlpha.Begin(GameObject.Find("pnlNotify"), (float)0.3f, (float)0);

            }

        }

    }

    /// <summary>
    /// Restores the slider positions and toggle states from PlayerPrefs. Sliders default to 0.8 for
    /// cash games and 0.3 for sit n go. A seat key that is missing or holds 0 gives nine seats and
    /// a true flag, while any other stored value leaves five. A speed key that is missing or holds
    /// 0 gives slow, and any other value gives fast with a true flag.
    /// </summary>
    public void SetBetSettings() {

        // GetFloat would return 0 for a missing key, so HasKey is checked to apply the non-zero
        // default instead.
        if (PlayerPrefs.HasKey("CashGameAmount")) {
            ((UIProgressBar)(UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = PlayerPrefs.GetFloat("CashGameAmount");
        } else {
            ((UIProgressBar)(UISlider)GameObject.Find("sldCashGameAmount").GetComponent(typeof(UISlider))).value = 0.8f;
        }

        if (PlayerPrefs.HasKey("SitNGoAmount")) {
            ((UIProgressBar)(UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).value = PlayerPrefs.GetFloat("SitNGoAmount");
        } else {
            ((UIProgressBar)(UISlider)GameObject.Find("sldSitNGoAmount").GetComponent(typeof(UISlider))).value = 0.3f;
        }

        ((UISprite)(object)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        // The sprite is first reset to five seats and only switched when the saved or default
        // choice is nine, matching how setCashGameSeats stores 0 for nine.
        if (PlayerPrefs.HasKey("CashGameSeats")) {
            if (PlayerPrefs.GetInt("CashGameSeats") == 0) {
                ((UISprite)(object)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
                chkCashGameSeats=true;
            }
        } else {
            ((UISprite)(object)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
            chkCashGameSeats=true;
        }

        ((UISprite)(object)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        // With no saved key the speed stays slow and the flag keeps its field value.
        if (PlayerPrefs.HasKey("CashGameSpeed")) {
            if (PlayerPrefs.GetInt("CashGameSpeed") == 0) {
                ((UISprite)(object)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
            } else {

                ((UISprite)(object)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
                chkCashGameSpeed=true;
            }
        } 
        Debug.Log("Speed "+PlayerPrefs.GetInt("CashGameSpeed"));

        ((UISprite)(object)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        // Same rule as the cash game seats: a missing key or 0 means nine seats.
        if (PlayerPrefs.HasKey("SitNGoSeats")) {
            Debug.Log("Check A");
            if (PlayerPrefs.GetInt("SitNGoSeats") == 0) {
                ((UISprite)(object)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
                chkSitNGoSeats=true;
            }
        } else {
            ((UISprite)(object)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
            chkSitNGoSeats=true;
        }

        ((UISprite)(object)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        // Same rule as the cash game speed: only a stored non-zero value means fast.
        if (PlayerPrefs.HasKey("SitNGoSpeed")) {
            Debug.Log("Check B");
            if (PlayerPrefs.GetInt("SitNGoSpeed") == 0) {
                ((UISprite)(object)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
            } else {
                ((UISprite)(object)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
                chkSitNGoSpeed=true;
            }
        } 

    }

    /// <summary>
    /// An empty string gives 0, and anything else goes through the UnityScript parseFloat builtin.
    /// </summary>
    public float strToFloat(string val) { return (!(val == string.Empty)?UnityScript.Lang.UnityBuiltins.parseFloat(val):0); }
    /// <summary>
    /// The "n0" format rounds to a whole number with group separators that follow the current
    /// culture. For example, 1234.4 shows as "$1,234" under an English culture.
    /// </summary>
    public string CurrencyFormat(float number) { return "$"+number.ToString("n0");}

    //***********************************
    // slider callback for Budget Game
    //***********************************
    public void setCashGameAmount() {

        // The budget is the slider value squared times the bank amount. With the slider at 0.5 and
        // a bank of 1000, that is 0.25 × 1000 = 250. Squaring gives small budgets more of the
        // slider's travel.
        budgetCashGameAmount = Mathf.Round(UIProgressBar.current.value * UIProgressBar.current.value * strToFloat(PlayerPrefs.GetString("playerBankAmount")));
        // The raw slider position is stored, not the budget, so SetBetSettings can put the slider
        // back where it was. JumpBudget is written only for the cash game.
        PlayerPrefs.SetFloat("CashGameAmount", UIProgressBar.current.value);
        PlayerPrefs.SetString("JumpBudget", budgetCashGameAmount.ToString());

        ((UILabel)(object)GameObject.Find("sldCashGameAmount/Static").GetComponent(typeof(UILabel))).text = CurrencyFormat(budgetCashGameAmount);
        ((UILabel)(object)GameObject.Find("StaticCashGame").GetComponent(typeof(UILabel))).text = CurrencyFormat(budgetCashGameAmount);

    }

    //***********************************
    // slider callback for Budget Tournament
    //***********************************
    public void setSitNGoAmount() {

        // Same budget rule as the cash game slider. No JumpBudget is written here.
        budgetSitNGoAmount = Mathf.Round(UIProgressBar.current.value * UIProgressBar.current.value * strToFloat(PlayerPrefs.GetString("playerBankAmount")));
        PlayerPrefs.SetFloat("SitNGoAmount", UIProgressBar.current.value);

        ((UILabel)(object)GameObject.Find("sldSitNGoAmount/Static").GetComponent(typeof(UILabel))).text = CurrencyFormat(budgetSitNGoAmount);
        ((UILabel)(object)GameObject.Find("StaticSitNGo").GetComponent(typeof(UILabel))).text = CurrencyFormat(budgetSitNGoAmount);

    }

    // *********************************************************************
    // Change of Playes (Cash)
    // *********************************************************************
    public void setCashGameSeats() { 

        // The stored value is 0 for nine seats and 1 for five, which is the encoding
        // SetBetSettings reads back.
        if ( ((bool)chkCashGameSeats )!= true) {
            PlayerPrefs.SetInt("CashGameSeats", 0);
            chkCashGameSeats=true;
            ((UISprite)(object)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        } else {
            PlayerPrefs.SetInt("CashGameSeats", 1);
            chkCashGameSeats=false;
            ((UISprite)(object)GameObject.Find("btnCashGamePlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        }

    }

    // *********************************************************************
    // Change of Speed (Cash)
    // *********************************************************************
    public void setCashGameSpeed() { 

        // Speed is stored the other way round: 1 means fast and 0 means slow.
        if ( ((bool)chkCashGameSpeed )!= true) {
            PlayerPrefs.SetInt("CashGameSpeed", 1);
            chkCashGameSpeed=true;
            ((UISprite)(object)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
        } else {
            PlayerPrefs.SetInt("CashGameSpeed", 0);
            chkCashGameSpeed=false;
            ((UISprite)(object)GameObject.Find("btnCashGameSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        }
        Debug.Log("chkCashGameSpeed "+chkCashGameSpeed);

    }

    // *********************************************************************
    // Change of Playes
    // *********************************************************************
    public void setSitNGoSeats() { 

        // Same seat encoding as the cash game: 0 means nine seats.
        if ( ((bool)chkSitNGoSeats )!= true) {
            PlayerPrefs.SetInt("SitNGoSeats", 0);
            chkSitNGoSeats=true;
            ((UISprite)(object)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn9Players";
        } else {
            PlayerPrefs.SetInt("SitNGoSeats", 1);
            chkSitNGoSeats = false;
            ((UISprite)(object)GameObject.Find("btnSitNGoPlayers").GetComponent(typeof(UISprite))).spriteName = "btn5Players";
        }

    }

    // *********************************************************************
    // Change of Speed
    // *********************************************************************
    public void setSitNGoSpeed() { 

        // Same speed encoding as the cash game: 1 means fast.
        if ( ((bool)chkSitNGoSpeed )!= true) {
            PlayerPrefs.SetInt("SitNGoSpeed", 1);
            chkSitNGoSpeed=true;
            ((UISprite)(object)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedFast";
        } else {
            PlayerPrefs.SetInt("SitNGoSpeed", 0);
            chkSitNGoSpeed = false;
            ((UISprite)(object)GameObject.Find("btnSitNGoSpeed").GetComponent(typeof(UISprite))).spriteName = "speedSlow";
        }
        Debug.Log("Speed "+PlayerPrefs.GetInt("SitNGoSpeed"));
    }

}

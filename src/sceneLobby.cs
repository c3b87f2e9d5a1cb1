/*
 * Runs the Unity lobby scene. It wires the NGUI buttons, loads the table list from the server
 * through Poker.api, builds one row per table in uiTable, and joins a game when a row is clicked.
 * Joining stores the server's game settings in PlayerPrefs and loads the Poker scene. Chip buying
 * goes through InitStore, and the purchase is confirmed through the store event callbacks and
 * purchase.php. The isReady flag is false while a table list request is pending. The pnlNotify
 * panel's alpha is used as the busy and message overlay throughout.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using Soomla.Store;
using Soomla.Store.Engine;

[Serializable]
public class sceneLobby : MonoBehaviour
{
	NGUITools csNGUITools;
	InitStore csInitStore;
	StoreEvents csStoreEvents;
	public Poker poker;
	public GameObject uiTable;
	public GameObject uiRow;
	public GameObject vBuyChips;
	public GameObject[] tableRows;
	/// <summary>
	/// Only when this is true do the tab buttons clear the rows and request a new list; loadLobby
	/// clears it and OnRequestFinished sets it again, even when parsing fails.
	/// </summary>
	public bool isReady;
	/// <summary>
	/// Runs as a coroutine. Button handlers and store callbacks are registered before InitStore
	/// starts and before any request is made, and poker.data is read only after the api coroutine
	/// has finished.
	/// </summary>
	public IEnumerator Start()
	{
		tableRows = new GameObject[100];
		PlayerPrefs.SetString("lastlevel", "Lobby");
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get(GameObject.Find("btnStore")).onClick = go => btnBuyChips();
		UIEventListener.Get(GameObject.Find("btnHoldem")).onClick = go => btnHoldem();
		UIEventListener.Get(GameObject.Find("btnSitNGo")).onClick = go => btnSitNGo();
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = go => btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = go => btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = go => btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = go => btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = go => btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = go => btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();

		csStoreEvents = new StoreEvents();
		// These are static delegates, so assigning them replaces any handler set earlier.
		StoreEvents.OnMarketPurchase = onMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled = onMarketPurchaseCancelled;

		csInitStore = new InitStore ();
		csInitStore.Start ();

		// A duration of 0 moves the buy panel to its position at once, before it is hidden.
		TweenPosition.Begin (this.vBuyChips, 0, new Vector3(446,-517,0));

		NGUITools.SetActive (this.vBuyChips, false);
		((UISprite)GameObject.Find ("btnSitNGo").GetComponent (typeof(UISprite))).spriteName = "btnTabOff";
		poker = new Poker();
		poker.Init();
		
		StartCoroutine (poker.GetLang ("CANCEL", "btnNotifyBack/StaticText"));
		StartCoroutine (poker.GetLang ("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel))).alpha = 1;
		// This first load sends no table parameter; the result is read from poker.data once the
		// request coroutine completes.
		yield return StartCoroutine (poker.api ("lobby.php?"));
		OnRequestFinished(poker.data);
	}

	public void Update()
	{

	}

	public void btnBuyENG1()
	{
		buyChips ("eng1");
	}
	public void btnBuyENG2()
	{
		buyChips ("eng2");
	}
	public void btnBuyENG3()
	{
		buyChips ("eng3");
	}
	public void btnBuyENG4()
	{
		buyChips ("eng4");
	}
	public void btnBuyENG5()
	{
		buyChips ("eng5");
	}
	public void btnBuyENG6()
	{
		buyChips ("eng6");
	}

	/// <summary>
	/// Shows "Contacting store.." and hands the item id to InitStore. The outcome arrives later
	/// through onMarketPurchase or onMarketPurchaseCancelled.
	/// </summary>
	public virtual void buyChips(string item)
	{
		StartCoroutine (poker.GetLang ("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin (GameObject.Find("pnlNotify"), 0.3f, 1);
		csInitStore.BuyItem (item);
	}
	public virtual void btnCloseBuyChips()
	{
		NGUITools.SetActive (this.vBuyChips, false);
	}
	public void btnBuyChips()
	{
		NGUITools.SetActive (this.vBuyChips, true);
	}
	public void btnBack()
	{
		Application.LoadLevel ("Home");
	}
	/// <summary>
	/// Requests the "t" table list. If a load is still pending, it only switches the Holdem tab
	/// sprite off.
	/// </summary>
	public void btnSitNGo()
	{
		if (isReady) {
			// Existing rows are destroyed first so the new list does not stack under the old one.
			foreach(Transform child in ((UITable) uiTable.GetComponent( typeof(UITable))).GetChildList()) {
				Destroy(child.gameObject);
			}
			((UISprite)GameObject.Find ("btnHoldem").GetComponent (typeof(UISprite))).spriteName = "btnTabOff";
			((UISprite)GameObject.Find ("btnSitNGo").GetComponent (typeof(UISprite))).spriteName = "btnTabOn";
			StartCoroutine (loadLobby ("t"));
		} else {
			((UISprite)GameObject.Find ("btnHoldem").GetComponent (typeof(UISprite))).spriteName = "btnTabOff";
		}


	}
	/// <summary>
	/// Requests the "s" table list and uses the same ready check and row clearing as btnSitNGo.
	/// </summary>
	public void btnHoldem()
	{
		if (isReady) {
			foreach(Transform child in ((UITable) uiTable.GetComponent( typeof(UITable))).GetChildList()) {
				Destroy(child.gameObject);
			}
			((UISprite)GameObject.Find ("btnHoldem").GetComponent (typeof(UISprite))).spriteName = "btnTabOn";
			((UISprite)GameObject.Find ("btnSitNGo").GetComponent (typeof(UISprite))).spriteName = "btnTabOff";
			StartCoroutine (loadLobby ("s"));
		} else {
			((UISprite)GameObject.Find ("btnSitNGo").GetComponent (typeof(UISprite))).spriteName = "btnTabOff";
		}

	}
	/// <summary>
	/// Clearing isReady before the request stops tab clicks from destroying rows while the response
	/// is being turned into rows.
	/// </summary>
	public virtual IEnumerator loadLobby(object table)
	{
		isReady = false;
		yield return StartCoroutine (poker.api ("lobby.php?table="+ table));
		OnRequestFinished(poker.data);
	}
	/// <summary>
	/// Expects JSON whose "response" is an array of tables and adds one uiRow child per entry. For
	/// example, seatsTaken 3 and seats 6 show as "3/6". A missing key or a non-integer gameID
	/// throws, which the empty catch swallows, so the rows already added stay and the rest are
	/// skipped. In every case the table is repositioned and the overlay is hidden.
	/// </summary>
	public virtual void OnRequestFinished(object response)
	{
		Debug.Log("Response: "+response);
		
		if (response != null && response.ToString() != string.Empty)
		{
			try{
				JsonData jd = JsonMapper.ToObject(response.ToString());
				foreach(JsonData i in jd["response"])
				{
					Debug.Log(i.ToString());
					GameObject go = NGUITools.AddChild(this.uiTable, this.uiRow);
					((lobbyRow)go.transform.GetComponent(typeof(lobbyRow))).gameId = int.Parse(i["gameID"].ToString());
					((UILabel)go.transform.Find("Table").GetComponent(typeof(UILabel))).text = i["tablename"].ToString();
					((UILabel)go.transform.Find("Seats").GetComponent(typeof(UILabel))).text = i["seatsTaken"].ToString() +"/"+ i["seats"].ToString();
					((UILabel)go.transform.Find("SB").GetComponent(typeof(UILabel))).text = i["sb"].ToString();
					((UILabel)go.transform.Find("BB").GetComponent(typeof(UILabel))).text = i["bb"].ToString();
					((UILabel)go.transform.Find("Stakes").GetComponent(typeof(UILabel))).text = i["stakes"].ToString();
					// The row's GameObject is passed to btnPlay, which reads the gameId stored on
					// its lobbyRow.
					UIEventListener.Get(go).onClick = btnPlay;
				}
			}catch(Exception)
			{
			}
		}
		
		this.isReady = true;
		((UITable)this.uiTable.GetComponent(typeof(UITable))).Reposition();
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = 0;
	}

	public virtual void btnPlay(GameObject go)
	{
		StartCoroutine (poker.GetLang ("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find ("pnlNotify").GetComponent (typeof(UIPanel))).alpha = 1;
		StartCoroutine(btnPlayNow (((lobbyRow)go.GetComponent(typeof(lobbyRow))).gameId));
	}

	public virtual IEnumerator btnPlayNow(object gameId)
	{
		yield return StartCoroutine (poker.api ("play.php?action=process&gameId="+gameId));
		Debug.Log ("play.php?action=process&gameId="+gameId);
		OnRequestLobbyFinished (poker.data);
	}

	/// <summary>
	/// A non-empty response.gameID saves the game settings for the Poker scene and loads it.
	/// Otherwise the server message is shown through Alert, which then opens the buy-chips panel. A
	/// parse error only logs and fades the overlay.
	/// </summary>
	public virtual void OnRequestLobbyFinished(object response)
	{
		if (response != null && response.ToString() != string.Empty) {
			Debug.Log (response.ToString ());
			try{
				JsonData jd = JsonMapper.ToObject(response.ToString());
				if (jd["response"]["gameID"].ToString() != string.Empty)
				{
					PlayerPrefs.SetString ("gameID", jd["response"]["gameID"].ToString());
					PlayerPrefs.SetString ("tabletype", jd["response"]["tabletype"].ToString());
					PlayerPrefs.SetString ("seats", jd["response"]["seats"].ToString());
					PlayerPrefs.SetString ("storeId", jd["response"]["storeId"].ToString());
					// Passing the value through strToFloat turns an empty string into 0 instead of
					// a parse error.
					PlayerPrefs.SetFloat ("socketSpeed",strToFloat(jd["response"]["socketSpeed"].ToString()));
					Application.LoadLevel ("Poker");
				}
				else
					StartCoroutine(Alert(jd["response"]["message"].ToString()));
			}
			catch(Exception e)
			{
				Debug.Log ("Err "+e.Message);
				Debug.Log(response.ToString());
				TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0);
			}
		} else {
			((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0);
			Debug.Log("No data");
		}
	}

	/// <summary>
	/// Uses the invariant culture, so "0.5" parses as 0.5 on any device locale. An empty string
	/// returns 0, and other non-numeric text throws a FormatException from float.Parse.
	/// </summary>
	public virtual float strToFloat(string val)
	{
		if (val != string.Empty)
			return float.Parse (val, System.Globalization.CultureInfo.InvariantCulture);
		else
			return 0;
	}
	
	/// <summary>
	/// The message stays for 3 seconds before the overlay fades.
	/// </summary>
	public virtual IEnumerator Alert(string msg)
	{
		StartCoroutine (poker.GetLang (msg, "pnlNotify/StaticText"));
		yield return new WaitForSeconds(3);

		TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0);
		btnBuyChips ();
	}

	public virtual void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		StartCoroutine (poker.GetLang ("Purchase cancelled...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0);
	}
	/// <summary>
	/// Only the item id goes on to validation. The fixed text "receipt" is sent as the receipt
	/// value, and payload is only logged.
	/// </summary>
	public virtual void onMarketPurchase(PurchasableVirtualItem pvi, string payload, object extra){
		Debug.Log("Store Purchase Complete");
		Debug.Log(payload);
		Debug.Log("Store Purchase End Debug");
		Debug.Log(pvi.ItemId);
		Debug.Log("Store Purchase End PVI");
		StartCoroutine (ValidatePurchase (pvi.ItemId, "receipt"));
	}

	/// <summary>
	/// The local Poker instance shadows the field, and its data is what OnPurchaseComplete
	/// receives.
	/// </summary>
	public virtual IEnumerator ValidatePurchase(string itemId, string receipt)
	{
		StartCoroutine (this.poker.GetLang ("Purchase complete!", "pnlNotify/StaticText"));
		TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 1);
		Debug.Log ("Validating Purchase");
		Poker poker = new Poker ();
		yield return StartCoroutine (poker.api("purchase.php?itemNo="+itemId+"&receipt="+receipt));
		OnPurchaseComplete (poker.data);
	}

	/// <summary>
	/// A response equal to "NO" leaves playerBank unchanged. Any other response is cast to string
	/// and stored as the new bank, and a non-string response would throw InvalidCastException.
	/// </summary>
	public virtual void OnPurchaseComplete(object response)
	{
		if (Equals(response, "NO")) { 

		} else {
			PlayerPrefs.SetString ("playerBank", (string)response);
		} 
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0);
		Debug.Log (response);
	}
}

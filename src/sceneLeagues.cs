/*
 * Drives a Unity league screen: it fetches a league list from the server, builds one table row per
 * league, starts a game for a chosen row, and sells chips through the Soomla store. Start wires
 * the NGUI buttons and store callbacks, hides the buy-chips panel, shows the pnlNotify overlay and
 * then requests venues.php. After each server call's coroutine yields, the code reads the shared
 * poker.data and hands it to a handler. Those handlers load the Poker scene, show a message, or
 * save the bank. pnlNotify is one overlay that every step fades in or out and retitles through
 * poker.GetLang.
 */
using Soomla;
using Soomla.Store;
using Soomla.Store.Engine;
using LitJson;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class sceneLeagues : MonoBehaviour
{
	private NGUITools csNGUITools;

	private Soomla.Store.Engine.InitStore csInitStore;

	private Soomla.Store.StoreEvents csStoreEvents;

	public Poker poker;

	public GameObject uiTable;

	public GameObject uiRow;

	public GameObject vBuyChips;

	public GameObject[] tableRows;

	public bool isReady;

	public sceneLeagues()
	{
	}

	public virtual IEnumerator Start()
	{
		this.tableRows = new GameObject[100];
		PlayerPrefs.SetString("lastlevel", "Leagues");
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => this.btnBack();
		UIEventListener.Get(GameObject.Find("btnStore")).onClick = go => this.btnBuyChips();
		// The button numbers run opposite to the item ids: btnBuyChips6 buys eng1, btnBuyChips5
		// buys eng2, down to btnBuyChips1, which buys eng6.
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = go => this.btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = go => this.btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = go => this.btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = go => this.btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = go => this.btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = go => this.btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => this.btnCloseBuyChips();
		this.csStoreEvents = new Soomla.Store.StoreEvents();
		// These are plain assignments to static members, so each replaces whatever handler was set
		// before; a purchase completed later still calls back into this instance.
		Soomla.Store.StoreEvents.OnMarketPurchase = (pvi, payload, extra) => this.onMarketPurchase(pvi, payload, extra);
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled = new System.Action<Soomla.Store.PurchasableVirtualItem>(this.onMarketPurchaseCancelled);
		this.csInitStore = new Soomla.Store.Engine.InitStore();
		this.csInitStore.Start();
		// The zero duration places vBuyChips at the given position at once, before the panel is
		// deactivated.
		TweenPosition.Begin(this.vBuyChips, 0f, new Vector3(446f, -517f, 0f));
		NGUITools.SetActive(this.vBuyChips, false);
		this.poker = new Poker();
		this.poker.Init();
		base.StartCoroutine_Auto(this.poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		base.StartCoroutine_Auto(this.poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = System.Convert.ToSingle(1);
		// The request runs to completion before OnRequestFinished reads poker.data, so the order
		// of these two lines matters.
		yield return base.StartCoroutine_Auto(this.poker.api("venues.php?t=1"));
		this.OnRequestFinished(this.poker.data);
	}

	public virtual void Update()
	{
	}

	public virtual void btnBuyENG1()
	{
		this.buyChips("eng1");
	}

	public virtual void btnBuyENG2()
	{
		this.buyChips("eng2");
	}

	public virtual void btnBuyENG3()
	{
		this.buyChips("eng3");
	}

	public virtual void btnBuyENG4()
	{
		this.buyChips("eng4");
	}

	public virtual void btnBuyENG5()
	{
		this.buyChips("eng5");
	}

	public virtual void btnBuyENG6()
	{
		this.buyChips("eng6");
	}

	public virtual void buyChips(string item)
	{
		base.StartCoroutine_Auto(this.poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, System.Convert.ToSingle(1));
		this.csInitStore.BuyItem(item);
	}

	public virtual void btnCloseBuyChips()
	{
		NGUITools.SetActive(this.vBuyChips, false);
	}

	public virtual void btnBuyChips()
	{
		NGUITools.SetActive(this.vBuyChips, true);
	}

	public virtual void btnBack()
	{
		Application.LoadLevel("Home");
	}

	public virtual IEnumerator loadLobby(object table)
	{
		// Stays false until OnRequestFinished finishes handling this lobby response.
		this.isReady = false;
		yield return base.StartCoroutine_Auto(this.poker.api("lobby.php?table=" + table));
		this.OnRequestFinished(this.poker.data);
	}

	public virtual void OnRequestFinished(object response)
	{
		Debug.Log("Response: " + response.ToString());
		// A null or falsy response skips parsing, but the table is still repositioned and the
		// overlay hidden below.
		if (RuntimeServices.ToBool(response))
		{
			JsonData jsonData = JsonMapper.ToObject(response.ToString());
			// Any exception from a missing key or a non-list "response" ends the loop silently.
			// Rows added before the failure stay in the table.
			try
			{
				IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(jsonData["response"]);
				while (enumerator.MoveNext())
				{
					object obj = enumerator.Current;
					if (!(obj is JsonData))
					{
						obj = RuntimeServices.Coerce(obj, typeof(JsonData));
					}
					JsonData jsonData2 = (JsonData)obj;
					Debug.Log(jsonData2.ToString());
					// Instantiates the uiRow prefab as a child of uiTable. Each league appends a
					// row and does not replace existing ones.
					GameObject gameObject = NGUITools.AddChild(this.uiTable, this.uiRow);
					((lobbyRow)gameObject.transform.GetComponent(typeof(lobbyRow))).leagueId = UnityBuiltins.parseInt(jsonData2["leagueId"].ToString());
					((UILabel)gameObject.transform.Find("League").GetComponent(typeof(UILabel))).text = jsonData2["title"].ToString();
					((UILabel)gameObject.transform.Find("Points").GetComponent(typeof(UILabel))).text = jsonData2["points"].ToString();
					((UILabel)gameObject.transform.Find("Members").GetComponent(typeof(UILabel))).text = jsonData2["players"].ToString();
					((UILabel)gameObject.transform.Find("MinLevel").GetComponent(typeof(UILabel))).text = jsonData2["minLevel"].ToString();
					((UILabel)gameObject.transform.Find("JoiningFees").GetComponent(typeof(UILabel))).text = jsonData2["simpleFee"].ToString();
				}
			}
			catch (Exception)
			{
			}
		}
		// Runs whether parsing succeeded or not, so the overlay never stays up after a league
		// request.
		this.isReady = true;
		((UITable)this.uiTable.GetComponent(typeof(UITable))).Reposition();
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = System.Convert.ToSingle(0);
	}

	public virtual void btnPlay(GameObject go)
	{
		base.StartCoroutine_Auto(this.poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = System.Convert.ToSingle(1);
		// The row's lobbyRow component supplies gameId. Its value is concatenated as-is into the
		// play.php query.
		base.StartCoroutine_Auto(this.btnPlayNow(((lobbyRow)go.GetComponent(typeof(lobbyRow))).gameId));
	}

	public virtual IEnumerator btnPlayNow(object gameId)
	{
		yield return base.StartCoroutine_Auto(this.poker.api("play.php?action=process&gameId=" + gameId));
		Debug.Log("play.php?action=process&gameId=" + gameId);
		this.OnRequestLobbyFinished(this.poker.data);
	}

	public virtual void OnRequestLobbyFinished(object response)
	{
		if (RuntimeServices.ToBool(response))
		{
			Debug.Log(response.ToString());
			try
			{
				JsonData jsonData = JsonMapper.ToObject(response.ToString());
				// An empty gameID means the server declined. Its message is shown, and Alert opens
				// the buy-chips panel three seconds later.
				if (jsonData["response"]["gameID"].ToString() == string.Empty)
				{
					base.StartCoroutine_Auto(this.Alert(jsonData["response"]["message"].ToString()));
				}
				else
				{
					// These PlayerPrefs values must be written before the Poker scene loads.
					PlayerPrefs.SetString("gameID", jsonData["response"]["gameID"].ToString());
					PlayerPrefs.SetString("tabletype", jsonData["response"]["tabletype"].ToString());
					PlayerPrefs.SetString("seats", jsonData["response"]["seats"].ToString());
					PlayerPrefs.SetString("storeId", jsonData["response"]["storeId"].ToString());
					// Goes through strToFloat so that an empty socketSpeed is stored as 0 instead
					// of failing to parse.
					PlayerPrefs.SetFloat("socketSpeed", this.strToFloat(jsonData["response"]["socketSpeed"].ToString()));
					Application.LoadLevel("Poker");
				}
			}
			catch (Exception ex)
			{
				// A missing key or malformed JSON lands here. The raw response is logged and the
				// overlay fades out without loading a scene.
				Debug.Log("Err " + ex.Message);
				Debug.Log(response.ToString());
				TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, System.Convert.ToSingle(0));
			}
		}
		else
		{
			((UILabel)GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = "hmm...";
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, System.Convert.ToSingle(0));
			Debug.Log("No data");
		}
	}

	/// <summary>
	/// Returns 0 for the empty string; otherwise, for example, "1.5" parses to 1.5.
	/// </summary>
	public virtual float strToFloat(string val)
	{
		if (val != string.Empty)
		{
			return UnityBuiltins.parseFloat(val);
		}
		return System.Convert.ToSingle(0);
	}

	public virtual IEnumerator Alert(string msg)
	{
		base.StartCoroutine_Auto(this.poker.GetLang(msg, "pnlNotify/StaticText"));
		// Keeps the message visible for three seconds before fading the overlay and opening the
		// buy panel.
		WaitForSeconds waitForSeconds = new WaitForSeconds(System.Convert.ToSingle(3));
		yield return waitForSeconds;
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, System.Convert.ToSingle(0));
		this.btnBuyChips();
	}

	public virtual void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
	{
		base.StartCoroutine_Auto(this.poker.GetLang("Purchase cancelled...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, System.Convert.ToSingle(0));
	}

	public virtual void onMarketPurchase(PurchasableVirtualItem pvi, string payload, object extra)
	{
		Debug.Log("Store Purchase Complete");
		Debug.Log(payload);
		Debug.Log("Store Purchase End Debug");
		Debug.Log(pvi.ItemId);
		Debug.Log("Store Purchase End PVI");
		// The item id and the literal text "receipt" go to validation; the store payload is only
		// logged above.
		base.StartCoroutine_Auto(this.ValidatePurchase(pvi.ItemId, "receipt"));
	}

	public virtual IEnumerator ValidatePurchase(string itemId, string receipt)
	{
		base.StartCoroutine_Auto(this.poker.GetLang("Purchase complete!", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, System.Convert.ToSingle(1));
		Debug.Log("Validating Purchase");
		// A separate Poker instance holds this response, so the purchase reply is kept apart from
		// this.poker.data used by the lobby calls.
		Poker poker = new Poker();
		yield return base.StartCoroutine_Auto(poker.api("purchase.php?itemNo=" + itemId + "&receipt=" + receipt));
		this.OnPurchaseComplete(poker.data);
	}

	public virtual void OnPurchaseComplete(object response)
	{
		// A reply of exactly "NO" leaves the stored playerBank unchanged. Any other reply is
		// coerced to a string and saved as the new bank.
		if (!object.Equals(response, "NO"))
		{
			PlayerPrefs.SetString("playerBank", (string)RuntimeServices.Coerce(response, typeof(string)));
		}
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, System.Convert.ToSingle(0));
		Debug.Log(response);
	}
}

/*
 * Runs a hi-lo card game screen in Unity. Start wires the NGUI buttons, sets up the in-app store,
 * resets the table and starts the first Draw. Each game request goes through poker.api to a server
 * script (draw, a hi or lo pick, cashout), and OnRequestFinished handles every reply by branching
 * on its JSON action and w fields. The isLoading flag blocks the hi, lo and cashout buttons while
 * a request or animation runs, and checkWin chains into DrawAgain and back to Draw, so rounds
 * repeat endlessly. Purchase results come back through the static store events and end in
 * OnPurchaseComplete.
 */
using System;
using System.Collections;
using UnityEngine;
using LitJson;
using UnityScript.Lang;

[System.Serializable]
public class sceneHilo : MonoBehaviour
{
	/// <summary>
	/// Created in Start; buyChips calls BuyItem on it, so a purchase before Start has run would hit
	/// a null reference.
	/// </summary>
	private Soomla.Store.Engine.InitStore csInitStore;
	private Soomla.Store.StoreEvents csStoreEvents;
	/// <summary>
	/// Draw replaces this with a fresh Poker each round, and the request coroutines read poker.data
	/// from whichever instance is current when they resume.
	/// </summary>
	public Poker poker;
	[System.NonSerialized]
	public static object uid;
	public GameObject vBuyChips;
	public GameObject myCard1;
	public GameObject myCard2;
	public GameObject chipLo;
	public GameObject chipHi;
	public GameObject lblStake;
	public GameObject lblWin;
	/// <summary>
	/// Scales every stake step and limit; Start sets it to 100, so stakes move in steps of 1,000
	/// between 1,000 and 10,000.
	/// </summary>
	public int multiplyer;
	public int initBet;
	public int winAmount;
	/// <summary>
	/// Stake sent with the next guess; after a win checkWin sets it to winAmount, so winnings ride
	/// on the next pick until reset or cashout restores initBet.
	/// </summary>
	public int betAmount;
	/// <summary>
	/// Incremented by each Draw and zeroed by reset; checkWin reveals the cashout button only on a
	/// win when it equals kCashOutPoint.
	/// </summary>
	public int cashOutLock;
	public int kCashOutPoint;
	public bool isLoading;
	public bool youWin;
	/// <summary>
	/// Sprite name of the first card from the draw reply, sent back as the a parameter of the pick
	/// request.
	/// </summary>
	public string cA;
	public string cB;
	public string cW;
	public sceneHilo()
	{
		kCashOutPoint = 5;
		cA = string.Empty;
		cB = string.Empty;
		cW = string.Empty;
	}
	public virtual void Awake()
	{
	}
	public virtual void Start()
	{
		multiplyer = 100;
		// 10 × 100 gives a starting stake of 1,000.
		initBet = (int)(10f * multiplyer);
		poker = new Poker();
		poker.Init();
		StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		StartCoroutine_Auto(poker.GetLang("Please wait...", "pnlNotify/StaticText"));
		// Handlers ignore the clicked object; each button maps to one method.
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get(GameObject.Find("btnStakeLo")).onClick = go => btnStakeLo();
		UIEventListener.Get(GameObject.Find("btnStakeHi")).onClick = go => btnStakeHi();
		UIEventListener.Get(GameObject.Find("btnLo")).onClick = go => btnLo();
		UIEventListener.Get(GameObject.Find("btnHi")).onClick = go => btnHi();
		UIEventListener.Get(GameObject.Find("btnStore")).onClick = go => btnBuyChips();
		UIEventListener.Get(GameObject.Find("btnCashout")).onClick = go => btnCashout();
		((UISprite)(UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = (float)0;
		((UISprite)(UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = (float)0;
		// Numbering runs in reverse: btnBuyChips6 buys eng1 and btnBuyChips1 buys eng6.
		UIEventListener.Get(GameObject.Find("btnBuyChips6")).onClick = go => btnBuyENG1();
		UIEventListener.Get(GameObject.Find("btnBuyChips5")).onClick = go => btnBuyENG2();
		UIEventListener.Get(GameObject.Find("btnBuyChips4")).onClick = go => btnBuyENG3();
		UIEventListener.Get(GameObject.Find("btnBuyChips3")).onClick = go => btnBuyENG4();
		UIEventListener.Get(GameObject.Find("btnBuyChips2")).onClick = go => btnBuyENG5();
		UIEventListener.Get(GameObject.Find("btnBuyChips1")).onClick = go => btnBuyENG6();
		UIEventListener.Get(GameObject.Find("btnCloseBuyChips")).onClick = go => btnCloseBuyChips();
		this.csStoreEvents = new Soomla.Store.StoreEvents();
		// These events are static, so assigning them replaces any handler set earlier by another
		// instance.
		Soomla.Store.StoreEvents.OnMarketPurchase = (pvi, payload, extra) => onMarketPurchase(pvi, payload, extra);
		Soomla.Store.StoreEvents.OnMarketPurchaseCancelled = this.onMarketPurchaseCancelled;
		this.csInitStore = new Soomla.Store.Engine.InitStore();
		this.csInitStore.Start();
		// A zero-duration tween places the chip shop at once before it is hidden.
		TweenPosition.Begin(vBuyChips, 0, new Vector3(446, -517, 0));
		NGUITools.SetActive(vBuyChips, false);
		// reset runs before Draw so betAmount and the stake label hold initBet when the first
		// round starts.
		reset();
		StartCoroutine_Auto(Draw());
	}
	public virtual void onMarketPurchaseCancelled(Soomla.Store.PurchasableVirtualItem pvi)
	{
		StartCoroutine_Auto(poker.GetLang("Purchase cancelled...", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.5f, 0);
	}
	public virtual void onMarketPurchase(Soomla.Store.PurchasableVirtualItem pvi, string payload, object extra)
	{
		Debug.Log("Store Purchase Complete");
		Debug.Log(payload);
		Debug.Log("Store Purchase End Debug");
		Debug.Log(pvi.ItemId);
		Debug.Log("Store Purchase End PVI");
		// Only the item id comes from the event; the receipt argument is the fixed text receipt,
		// and payload is only logged.
		StartCoroutine_Auto(ValidatePurchase(pvi.ItemId, "receipt"));
	}
	public virtual IEnumerator ValidatePurchase(string itemId, string receipt)
	{
		StartCoroutine_Auto(this.poker.GetLang("Purchase complete!", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1);
		Debug.Log("Validating Purchase");
		// Uses its own local Poker, and reads that instance's data once the request finishes.
		Poker poker = new Poker();
		// Builds, for example, purchase.php?itemNo=eng3&receipt=receipt.
		yield return StartCoroutine_Auto(poker.api(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("purchase.php?itemNo=", itemId), "&receipt="), receipt)));
		OnPurchaseComplete(poker.data);
	}
	public virtual void OnPurchaseComplete(object response)
	{
		// A reply of NO leaves playerBank unchanged; the notify panel is faded out in both cases.
		if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(response, "NO"))
		{
			// Some error
		}
		else
		{
			// Stores the server's reply text as the player's bank value.
			PlayerPrefs.SetString("playerBank", (string)Boo.Lang.Runtime.RuntimeServices.Coerce(response, typeof(string)));
		}
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0);
		Debug.Log(response);
	}
	public virtual void btnBuyENG1()
	{
		buyChips("eng1");
	}
	public virtual void btnBuyENG2()
	{
		buyChips("eng2");
	}
	public virtual void btnBuyENG3()
	{
		buyChips("eng3");
	}
	public virtual void btnBuyENG4()
	{
		buyChips("eng4");
	}
	public virtual void btnBuyENG5()
	{
		buyChips("eng5");
	}
	public virtual void btnBuyENG6()
	{
		buyChips("eng6");
	}
	/// <summary>
	/// Shows the notify panel, then hands the item to the store; the outcome arrives through
	/// onMarketPurchase or onMarketPurchaseCancelled.
	/// </summary>
	public virtual void buyChips(string item)
	{
		StartCoroutine_Auto(poker.GetLang("Contacting store..", "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1);
		this.csInitStore.BuyItem(item);
	}
	public virtual void btnCloseBuyChips()
	{
		NGUITools.SetActive(vBuyChips, false);
	}
	public virtual void btnBuyChips()
	{
		NGUITools.SetActive(vBuyChips, true);
	}
	public virtual void btnCashout()
	{
		Debug.Log("Cashout");
		if (isLoading)
		{
			// Busy processing please wait
		}
		else
		{
			StartCoroutine_Auto(CashoutNow());
		}
	}
	public virtual IEnumerator CashoutNow()
	{
		// Cleared again by OnRequestFinished on a cashout reply, an error or an empty reply.
		isLoading = true;
		yield return StartCoroutine_Auto(poker.api("hilo.php?action=cashout"));
		OnRequestFinished(poker.data);
	}
	public virtual void btnStakeLo()
	{
		// Steps down from betAmount, which may hold carried winnings: 4,000 becomes 3,000, while
		// 1,000 becomes 0 and is clamped back up to 1,000.
		betAmount = (int)(betAmount - (10f * multiplyer));
		if (!(betAmount >= (10f * multiplyer)))
		{
			betAmount = (int)(10f * multiplyer);
		}
		// Copying into initBet makes reset and cashout return to this stake.
		initBet = betAmount;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}
	public virtual void btnStakeHi()
	{
		// Upper clamp: 10,000 plus 1,000 gives 11,000, which is cut back to 10,000.
		betAmount = (int)(betAmount + (10f * multiplyer));
		if (!(betAmount <= (100f * multiplyer)))
		{
			betAmount = (int)(100f * multiplyer);
		}
		initBet = betAmount;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}
	public virtual void btnLo()
	{
		if (isLoading)
		{
			// Busy processing please wait
		}
		else
		{
			// Set before the request so a second click cannot start another pick; the chip's alpha
			// of 1 also tells checkWin which side was picked.
			isLoading = true;
			((UISprite)(UISprite)chipLo.GetComponent(typeof(UISprite))).alpha = (float)1;
			StartCoroutine_Auto(PickHiLo("lo"));
		}
	}
	public virtual void btnHi()
	{
		if (isLoading)
		{
			// Busy processing please wait
		}
		else
		{
			isLoading = true;
			((UISprite)(UISprite)chipHi.GetComponent(typeof(UISprite))).alpha = (float)1;
			StartCoroutine_Auto(PickHiLo("hi"));
		}
	}
	public virtual IEnumerator PickHiLo(object action)
	{
		((UISprite)(UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = (float)1;
		((UISprite)(UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = (float)0;
		// Builds hilo.php?action=hi (or lo), then &a= with the first card and &ba= with the
		// current stake.
		yield return StartCoroutine_Auto(poker.api(((object)(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition(Boo.Lang.Runtime.RuntimeServices.op_Addition("hilo.php?action=", action), "&a="), cA), "&ba="), betAmount)))));
		OnRequestFinished(poker.data);
	}
	public virtual IEnumerator Draw()
	{
		// Counts rounds since the last reset; the fifth draw makes it equal kCashOutPoint.
		cashOutLock++;
		((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "SHUFFLING";
		PlaySoundFile("shuffle");
		// Guesses stay blocked until the draw reply clears this flag.
		isLoading = true;
		((UISprite)(UISprite)myCard1.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = string.Empty;
		((UISprite)(UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = string.Empty;
		((UISprite)(UISprite)myCard1.GetComponent(typeof(UISprite))).spriteName = "facedown";
		((UISprite)(UISprite)myCard2.GetComponent(typeof(UISprite))).spriteName = "facedown";
		poker = new Poker();
		yield return StartCoroutine_Auto(poker.api("hilo.php?action=draw"));
		OnRequestFinished(poker.data);
	}
	/// <summary>
	/// Waits 1 s, fades both chips over 1 s, stops their effects, waits 1 s more, then starts the
	/// next Draw.
	/// </summary>
	public virtual IEnumerator DrawAgain()
	{
		yield return new WaitForSeconds((float)1);
		TweenAlpha.Begin(chipLo, (float)1, (float)0);
		TweenAlpha.Begin(chipHi, (float)1, (float)0);
		((ParticleSystem)chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Stop();
		((ParticleSystem)chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Stop();
		yield return new WaitForSeconds((float)1);
		StartCoroutine_Auto(Draw());
	}
	public virtual IEnumerator resetNow()
	{
		// After a loss the table returns to the starting stake 2 s later, while DrawAgain runs
		// alongside.
		yield return new WaitForSeconds((float)2);
		reset();
	}
	/// <summary>
	/// Leaves isLoading and the card faces untouched; only amounts, counters, chips, effects and
	/// buttons are restored.
	/// </summary>
	public virtual void reset()
	{
		cashOutLock = 0;
		winAmount = 0;
		betAmount = initBet;
		((UISprite)(UISprite)myCard1.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = string.Empty;
		((UISprite)(UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = string.Empty;
		((UISprite)(UISprite)chipLo.GetComponent(typeof(UISprite))).alpha = (float)0;
		((UISprite)(UISprite)chipHi.GetComponent(typeof(UISprite))).alpha = (float)0;
		((ParticleSystem)chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Stop();
		((ParticleSystem)chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Stop();
		((UISprite)(UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = (float)0;
		((UISprite)(UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = (float)0;
		((UILabel)lblStake.GetComponent(typeof(UILabel))).text = CurrencyFormat(initBet);
	}
	public virtual void btnBack()
	{
		// Returns to the scene whose name was stored under lastlevel.
		Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
	}
	public virtual string CurrencyFormat(float number)
	{
		// Formats with group separators and no decimals: 12345.6 gives $12,346 under an English
		// culture.
		return Boo.Lang.Runtime.RuntimeServices.op_Addition("$", number.ToString("n0"));
	}
	public virtual void OnRequestFinished(object response)
	{
		((UIPanel)GameObject.Find("pnlNotify").GetComponent(typeof(UIPanel))).alpha = (float)0;
		// A falsy reply such as null skips parsing and just unblocks the buttons.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(response))
		{
			Debug.Log(response.ToString());
			// Parsing happens before the try, so only errors while reading fields reach the catch
			// below.
			JsonData sdata = JsonMapper.ToObject(response.ToString());
			try
			{
				// Order matters: an empty action means the round is over, and w equal to n is
				// checked before any other action, so it means no funds whatever the action says.
				// A missing field throws and lands in the catch.
				if (sdata["response"]["action"].ToString() == string.Empty)
				{
					// Rest
					Debug.Log("Rest");
					reset();
					// reset and DrawAgain together start a fresh round after the server ends one.
					StartCoroutine_Auto(DrawAgain());
				}
				else if (sdata["response"]["w"].ToString() == "n")
				{
					Debug.Log("No money honey");
					isLoading = false;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "BUY CHIPS";
					reset();
				}
				else if (sdata["response"]["action"].ToString() == "buygame")
				{
					Debug.Log("Buy Gold");
					isLoading = false;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "BUY GAME";
					reset();
				}
				else if (sdata["response"]["action"].ToString() == "draw")
				{
					Debug.Log("Draw");
					PlaySoundFile("deal2");
					cA = sdata["response"]["a"].ToString();
					((UISprite)(UISprite)myCard1.GetComponent(typeof(UISprite))).spriteName = cA;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = CurrencyFormat(winAmount);
					isLoading = false;
				}
				else if (sdata["response"]["action"].ToString() == "cashout")
				{
					Debug.Log("cashout");
					PlaySoundFile("collectchips");
					winAmount = 0;
					betAmount = initBet;
					((UILabel)lblWin.GetComponent(typeof(UILabel))).text = CurrencyFormat(winAmount);
					((UISprite)(UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = (float)0;
					isLoading = false;
				}
				else
				{
					// Any other action is treated as the result of a hi or lo pick.
					cB = sdata["response"]["b"].ToString();
					cW = sdata["response"]["w"].ToString();
					((UISprite)(UISprite)myCard2.GetComponent(typeof(UISprite))).spriteName = cB;
					PlaySoundFile("deal2");
					// ba holds the new winnings; a value such as 1500.75 is truncated to 1500.
					winAmount = (int)UnityBuiltins.parseFloat(sdata["response"]["ba"].ToString());
					// isLoading stays set through checkWin and DrawAgain and is cleared only by
					// the next draw reply.
					StartCoroutine_Auto(checkWin());
				}
			}
			catch (Exception err)
			{
				Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("Err ", err.Message));
				Debug.Log(response.ToString());
				isLoading = false;
			}
		}
		else
		{
			Debug.Log("No data");
			isLoading = false;
		}
	}
	public virtual IEnumerator checkWin()
	{
		yield return new WaitForSeconds(0.5f);
		// Only a of the w codes counts as a loss; d and any other code are shown as a win.
		if (cW == "d")
		{
			((UISprite)(UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = "wincard";
			youWin = true;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU WIN!";
		}
		else if (cW == "a")
		{
			((UISprite)(UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = "wrongcard";
			youWin = false;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU LOSE";
		}
		else
		{
			((UISprite)(UISprite)myCard2.transform.Find("win").GetComponent(typeof(UISprite))).spriteName = "wincard";
			youWin = true;
			((UILabel)lblWin.GetComponent(typeof(UILabel))).text = "YOU WIN!";
		}
		if (youWin)
		{
			PlaySoundFile("collectchips");
			// The winnings become the stake for the next pick.
			betAmount = winAmount;
			// The chip with alpha 1 is the side chosen in btnLo or btnHi, so its effect plays.
			if (((UISprite)(UISprite)chipLo.GetComponent(typeof(UISprite))).alpha == 1)
			{
				((ParticleSystem)chipLo.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Play(true);
			}
			else
			{
				((ParticleSystem)chipHi.transform.Find("WinnerEffectChips").GetComponent<ParticleSystem>()).Play(true);
			}
			// With kCashOutPoint 5 the button appears on a win in the fifth round since reset;
			// PickHiLo hides it again when the next pick starts.
			if (cashOutLock == kCashOutPoint)
			{
				((UISprite)(UISprite)GameObject.Find("btnLocked").GetComponent(typeof(UISprite))).alpha = (float)0;
				((UISprite)(UISprite)GameObject.Find("btnCashout").GetComponent(typeof(UISprite))).alpha = (float)1;
				// Zeroing restarts the count, so cashout is offered again five rounds later.
				cashOutLock = 0;
			}
		}
		else
		{
			PlaySoundFile("crowd-groan");
			// After a loss both resetNow and DrawAgain run, so the stake drops back to initBet
			// around when the next shuffle starts.
			StartCoroutine_Auto(resetNow());
		}
		// Every result, win or loss, leads to another draw.
		StartCoroutine_Auto(DrawAgain());
	}
	public virtual void Update()
	{
	}
	public virtual void PlaySoundFile(string file)
	{
		try
		{
			Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("Playing Sound ", file));
			// Loads the clip from a Sounds folder under Resources; any exception is logged and not
			// rethrown.
			AudioClip sound = (AudioClip)Resources.Load(Boo.Lang.Runtime.RuntimeServices.op_Addition("Sounds/", file), typeof(AudioClip));
			NGUITools.PlaySound(sound, 1f, 1f);
		}
		catch (Exception e)
		{
			Debug.Log(Boo.Lang.Runtime.RuntimeServices.op_Addition("Playing Sound Error: ", e));
		}
	}
	public virtual void Main()
	{
	}
}

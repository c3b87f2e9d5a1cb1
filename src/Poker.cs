/*
 * Builds server requests from settings saved in PlayerPrefs and translates UILabel text into the
 * player's language. The api, ApplyLang and GetLang coroutines each reload server, key and uid
 * before building a URL of server, a query, uid and dealerKey. api leaves the response in data for
 * the caller to read once the coroutine ends. Translations are cached in PlayerPrefs under
 * language, dash and upper-cased text, so each text is fetched once per language.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class Poker : MonoBehaviour {
	public object server;
	public object key;
	public object uid;
	public object data;
	public object gameId;
	public object bigBlind;
	/// <summary>
	/// A zero-duration tween snaps pnlNotify to a fixed position and full opacity, then
	/// btnNotifyBack is wired to load the Welcome scene.
	/// </summary>
	public virtual void Init() {
		TweenPosition.Begin(GameObject.Find("pnlNotify"), 0f, new Vector3(-582.9998f, 285.9998f, 0f));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 1f);
		UIEventListener.Get(GameObject.Find("btnNotifyBack")).onClick = delegate(GameObject go) { btnNotifyBack(); };
	}
	public virtual void btnNotifyBack() {
		Application.LoadLevel("Welcome");
	}
	public virtual void Update() {
	}
	// A form's fields (a password) go in the POST body, so they stay out of the URL and its logs.
	public virtual IEnumerator api(object args, WWWForm form = null) {
		this.server = PlayerPrefs.GetString("server");
		this.key = PlayerPrefs.GetString("key");
		this.uid = PlayerPrefs.GetString("uid");
		// The uid is generated only when none is stored, then saved so later calls reuse it.
		if(string.Empty.Equals(this.uid)) {
			this.uid = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("uid",this.uid.ToString());
		};
		Debug.Log("API => "+args+"&uid="+uid.ToString());
		// args must already hold a query string because uid is appended with "&"; args
		// "table.php?id=3" gives server + "table.php?id=3&uid=U&dealerKey=K".
		string url = this.server.ToString() + args + "&uid=" + uid.ToString() + "&dealerKey=" + key.ToString();
		WWW www = (form == null) ? new WWW(url) : new WWW(url, form);
		// Yielding suspends until the request ends, so data is only set after that point.
		yield return www;
		if(www.error == null) {
			this.data = www.text;
		} else {
			Debug.Log("WWW Error: "+www.error);
			// data holds false rather than text on failure, so callers must tell the two apart.
			this.data = false;
		}
	}
	public virtual void setBigBlind(float amount) {
		this.bigBlind = amount;
	}
	/// <summary>
	/// An empty string returns 0 without parsing, so "" gives 0 and "2.5" gives 2.5.
	/// </summary>
	public virtual float strToFloat(string val) {
		return  (val == string.Empty)? 0 : UnityBuiltins.parseFloat(val);
	}
	public virtual int strToInt(string val) {
		return  (val == string.Empty)? 0 : UnityBuiltins.parseInt(val);
	}
	/// <summary>
	/// "n0" rounds to a whole number with group separators, so 1234.6 gives "$1,235" under an en-US
	/// culture.
	/// </summary>
	public virtual string CurrencyFormat(float number) {
		return "$"+number.ToString("n0");
	}
	public virtual IEnumerator ApplyLang() {
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 1f);
		this.server = PlayerPrefs.GetString("server");
		this.key = PlayerPrefs.GetString("key");
		this.uid = PlayerPrefs.GetString("uid");
		Debug.Log("Applying Language ");
		var lang = PlayerPrefs.GetString("playerLanguage");
		string prefKey = string.Empty;
		// English labels are left as they are; only the panel is hidden.
		if(lang == "en") {
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 0f);
			yield break;
		}
		var objectsInScene = new List<GameObject>();
		string text = string.Empty;
		// FindObjectsOfTypeAll also returns inactive objects, so hidden labels are translated too.
		foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject))) {
			if(go) {
				if(go.name.Contains("lbl") || go.name.Contains("Label")) {
					text = ((UILabel)go.GetComponent(typeof(UILabel))).text;
					// Texts with "$", such as CurrencyFormat output, and empty labels are not sent
					// for translation.
					if(text.Contains("$")||text.ToString() == string.Empty || text.Contains("Ã")) {
						continue;
					}
					Debug.Log("Translate: "+prefKey+" TEXT "+text);
					// Language "fr" and text "Big Blind" give the key "fr-BIG_BLIND".
					prefKey = lang+"-"+text.Replace(" ","_").ToUpper();
					if(!PlayerPrefs.HasKey(prefKey)) {
						Debug.Log("Key "+prefKey);
						Debug.Log("String "+text);
						string logUrl = this.server.ToString() + "translate.php?type=interface&tl="+lang+"&t="+WWW.EscapeURL(text)+"&uid="+uid.ToString();
						string url = logUrl+"&dealerKey="+key.ToString();
						Debug.Log(logUrl);
						WWW www = new WWW(url);
						// Each uncached label waits for its own request, so labels are translated
						// one after another.
						yield return www;
						if(www.error == null) {
							Debug.Log("Translated: "+prefKey+" TEXT "+www.text);
							PlayerPrefs.SetString(prefKey,www.text);
							((UILabel)go.GetComponent(typeof(UILabel))).text = www.text;
						} else {
							// On error the label keeps its text and nothing is cached, so the next
							// run asks again.
							Debug.Log(logUrl);
							Debug.Log("WWW Error: "+www.error);
							((UILabel)go.GetComponent(typeof(UILabel))).text = text;
						}
					} else {
						Debug.Log("Exists: "+prefKey);
						((UILabel)go.GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString(prefKey);
					}
				}
			}
		}
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0f, 0f);
	}
	/// <summary>
	/// Translates one string into the label on the object named Field, using type=dynamic; it does
	/// not skip empty or "$" text.
	/// </summary>
	public virtual IEnumerator GetLang(string langString, string Field) {
		Debug.Log("GetLang");
		this.server = PlayerPrefs.GetString("server");
		this.key = PlayerPrefs.GetString("key");
		this.uid = PlayerPrefs.GetString("uid");
		var lang = PlayerPrefs.GetString("playerLanguage");
		var prefKey = lang+"-"+langString.Replace(" ","_").ToUpper();
		if(lang == "en") {
			((UILabel)GameObject.Find(Field).GetComponent(typeof(UILabel))).text = langString;
		} else {
			if(!PlayerPrefs.HasKey(prefKey)) {
				Debug.Log("Key "+prefKey);
				Debug.Log("String "+langString);
				string logUrl = this.server.ToString() + "translate.php?type=dynamic&tl="+lang+"&t="+WWW.EscapeURL(langString)+"&uid="+uid.ToString();
				string url = logUrl+"&dealerKey="+key.ToString();
				Debug.Log(logUrl);
				WWW www = new WWW(url);
				yield return www;
				if(www.error == null) {
					Debug.Log("Translated: "+prefKey+" TEXT "+www.text+" FIELD "+Field);
					((UILabel)GameObject.Find(Field).GetComponent(typeof(UILabel))).text = www.text;
					// The label is set before caching, so a failed cache write still shows the
					// translation.
					PlayerPrefs.SetString(prefKey,www.text);
				} else {
					Debug.Log(logUrl);
					Debug.Log("WWW Error: "+www.error);
					((UILabel)GameObject.Find(Field).GetComponent(typeof(UILabel))).text = langString;
				}
			} else {
				((UILabel)GameObject.Find(Field).GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString(prefKey);
			}
		}
	}
}

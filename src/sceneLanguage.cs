/*
 * Language-selection screen: Start wires each language button to a setter that calls setLanguage
 * with a language code, an icon code and a display title. When no playerLanguage is saved yet, the
 * choice is written to PlayerPrefs at once and the Login scene loads. Otherwise a notice shows a
 * random saved vocabulary entry, the profile request runs through poker.api, and OnResponse saves
 * the returned loadVocab list with the choice before moving to Profile. The three string fields
 * carry the pending choice from setLanguage to OnResponse.
 */
using UnityEngine;
using System.Collections;
using LitJson;

[System.Serializable]
public class sceneLanguage : MonoBehaviour {
	/// <summary>
	/// Created in Awake; its data field holds the last api reply, which OnResponse reads.
	/// </summary>
	public Poker poker;
	/// <summary>
	/// These three fields are set by the latest button press and read by OnResponse after the
	/// request, so a second press during a pending request changes what the first reply saves.
	/// </summary>
	public string language;
	public string languageIcon;
	public string languageTitle;

	/// <summary>
	/// Empty defaults keep the fields non-null before any button is pressed.
	/// </summary>
	public sceneLanguage() {
		language = string.Empty;
		languageIcon = string.Empty;
		languageTitle = string.Empty;
	}
	
	public virtual void Awake () {
		poker = new Poker();
		// The notice panel starts invisible and a zero-duration tween moves it into place at once;
		// setLanguage later fades it in.
		GameObject.Find("pnlNotify").GetComponent<UIPanel>().alpha = 0;
		TweenPosition.Begin(GameObject.Find("pnlNotify"), 0, new Vector3(-582.9998f, 285.9998f, 0));
	}
	public virtual IEnumerator Start() {
		// Assigning onClick replaces any earlier handler instead of adding another.
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = delegate { btnBack(); };
		UIEventListener.Get(GameObject.Find("btnEN")).onClick = delegate { setEN(); };
		UIEventListener.Get(GameObject.Find("btnTR")).onClick = delegate { setTR(); };
		UIEventListener.Get(GameObject.Find("btnRU")).onClick = delegate { setRU(); };
		UIEventListener.Get(GameObject.Find("btnDE")).onClick = delegate { setDE(); };
		UIEventListener.Get(GameObject.Find("btnNL")).onClick = delegate { setNL(); };
		UIEventListener.Get(GameObject.Find("btnDA")).onClick = delegate { setDA(); };
		UIEventListener.Get(GameObject.Find("btnKO")).onClick = delegate { setKO(); };
		UIEventListener.Get(GameObject.Find("btnTH")).onClick = delegate { setTH(); };
		UIEventListener.Get(GameObject.Find("btnCS")).onClick = delegate { setCS(); };
		UIEventListener.Get(GameObject.Find("btnHR")).onClick = delegate { setHR(); };
		UIEventListener.Get(GameObject.Find("btnLB")).onClick = delegate { setLB(); };
		UIEventListener.Get(GameObject.Find("btnID")).onClick = delegate { setID(); };
		UIEventListener.Get(GameObject.Find("btnFR")).onClick = delegate { setFR(); };
		UIEventListener.Get(GameObject.Find("btnSE")).onClick = delegate { setSE(); };
		UIEventListener.Get(GameObject.Find("btnES")).onClick = delegate { setES(); };
		UIEventListener.Get(GameObject.Find("btnNO")).onClick = delegate { setNO(); };
		UIEventListener.Get(GameObject.Find("btnHI")).onClick = delegate { setHI(); };
		UIEventListener.Get(GameObject.Find("btnZH")).onClick = delegate { setZH(); };
		// On first launch there is no profile to return to, so the back button is hidden and
		// switched off.
		if(!PlayerPrefs.HasKey("playerLanguage")) {
			GameObject.Find("btnBack").GetComponent<UISprite>().alpha = 0;
			NGUITools.SetActive(GameObject.Find("btnBack"), false);
		}
		// Start ends only after the ApplyLang coroutine has finished.
		yield return StartCoroutine(poker.ApplyLang());
	}
	public virtual void Update() {
	}
	/// <summary>
	/// Each setter passes language code, icon code and title; the two codes may differ, e.g. setDA
	/// sends "da" and "dk".
	/// </summary>
	public virtual void setEN() {
		StartCoroutine(setLanguage("en","gb","English"));
	}
	public virtual void setTR() {
		StartCoroutine(setLanguage("tr","tr","Türk"));
	}
	public virtual void setRU() {
		StartCoroutine(setLanguage("ru","ru","русский"));
	}
	public virtual void setDE() {
		StartCoroutine(setLanguage("de","de","Deutsch"));
	}
	public virtual void setNL() {
		StartCoroutine(setLanguage("nl","nl","Nederlands"));
	}
	public virtual void setDA() {
		StartCoroutine(setLanguage("da","dk","Dansk"));
	}
	public virtual void setKO() {
		StartCoroutine(setLanguage("ko","kr","한국의"));
	}
	public virtual void setTH() {
		StartCoroutine(setLanguage("th","th","ไทย"));
	}
	public virtual void setCS() {
		StartCoroutine(setLanguage("cs","cz","Czeck"));
	}
	public virtual void setHR() {
		StartCoroutine(setLanguage("hr","hr","Hrvatski"));
	}
	public virtual void setLB() {
		StartCoroutine(setLanguage("ar","lb","العربية"));
	}
	public virtual void setID() {
		StartCoroutine(setLanguage("id","id","Indonesia"));
	}
	public virtual void setFR() {
		StartCoroutine(setLanguage("fr","fr","Français"));
	}
	public virtual void setSE() {
		StartCoroutine(setLanguage("sv","se","Svenska"));
	}
	public virtual void setES() {
		StartCoroutine(setLanguage("es","es","Español"));
	}
	public virtual void setNO() {
		StartCoroutine(setLanguage("no","no","Norsk"));
	}
	public virtual void setHI() {
		StartCoroutine(setLanguage("hi","in","हिन्दी"));
	}
	public virtual void setZH() {
		StartCoroutine(setLanguage("zh","cn","中国"));
	}
	public virtual IEnumerator setLanguage(string lang, string langIcon, string langTitle) {
		language = lang;
		languageIcon = langIcon;
		languageTitle = langTitle;
		// A saved language means this is a change from Profile, which needs a server call;
		// otherwise it is the first choice.
		if(PlayerPrefs.HasKey("playerLanguage")) {
			string loadVocab = PlayerPrefs.GetString("loadVocab");
			// For "a,b,c" the split gives three entries and Random.Range(0,3) returns 0, 1 or 2,
			// so any entry can be shown.
			string[] massload = loadVocab.Split(System.Convert.ToChar(","));
			StartCoroutine(poker.GetLang(""+massload[Random.Range(0,massload.Length)]+"","pnlNotify/StaticText"));
			TweenAlpha.Begin ( GameObject.Find("pnlNotify") , 0.3f , 1 );
			// Yielding here makes OnResponse run only after the reply is in poker.data.
			yield return StartCoroutine(poker.api("profile.php?username=" + WWW.EscapeURL(PlayerPrefs.GetString("playerName")) + "&language=" + lang + ""));
			OnResponse(poker.data);
		} else {
			// First-run path stores the choice locally with no server call.
			PlayerPrefs.SetString("playerLanguage",language);
			PlayerPrefs.SetString("playerLanguageIcon",languageIcon);
			PlayerPrefs.SetString("playerLanguageTitle",languageTitle);
			Application.LoadLevel("Login");
		}
	}
	public virtual void OnResponse(object response) {
		// A null or empty reply is ignored: nothing is saved and the scene stays.
		if(response != null && response.ToString().Length > 0) {
			// If parsing or the "response"/"loadVocab" lookup throws, nothing is saved, the scene
			// does not change and the notice asks the user to try again.
			try {
				var jd = JsonMapper.ToObject(response.ToString());
				// Stores the reply's vocabulary list, which the next setLanguage splits for its
				// notice.
				PlayerPrefs.SetString("loadVocab",(string) jd["response"]["loadVocab"].ToString());
				PlayerPrefs.SetString("playerLanguage",language);
				PlayerPrefs.SetString("playerLanguageIcon",languageIcon);
				PlayerPrefs.SetString("playerLanguageTitle",languageTitle);
				// Leaves the scene only after all four keys are saved.
				btnBack();
			} catch(System.Exception) {
				StartCoroutine(poker.GetLang("Please try again.", "pnlNotify/StaticText"));
			}
		}
	}
	public virtual void btnBack() {
		// Used both by the back button and after a successful save.
		Application.LoadLevel("Profile");
	}
}

/*
 * Lets the player choose an avatar from ten buttons, the first tied to a Facebook picture, saves
 * the choice on the server and returns to the Profile scene. Awake builds the shared Poker helper
 * and hooks the Facebook login callback. Start applies translated text, wires the buttons and
 * downloads every avatar image at once. A button runs btnAvatar, which either starts a Facebook
 * login that fbLoggedIn later resumes, or sends the profile request and leaves through OnResponse
 * and btnBack.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using Facebook.Unity.EP;
using System.Collections;
using UnityScript.Lang;

public class sceneAvatar : MonoBehaviour {
	
	/// <summary>
	/// Created in Awake; its IsLoggedIn decides whether the first button must log in before saving.
	/// </summary>
	private engineFB csEngineFB;
	
	/// <summary>
	/// Created and initialised in Awake, so Start and every button handler can use it for
	/// translated text and server calls.
	/// </summary>
	public Poker poker;
	
	/// <summary>
	/// Sent as facebookId with every profile request; it changes only when the Facebook path reads
	/// playerFBId.
	/// </summary>
	public string fbId = string.Empty;
	public string fbToken = string.Empty;
	public string fbUsername = string.Empty;
	public string fbUsernameFull = string.Empty;
	
	// Use this for initialization
	public virtual void Awake () {
		poker = new Poker();
		poker.Init();
		// Requests the translated word for the notice's back button; it runs alongside Awake and
		// is not awaited.
		StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		
		csEngineFB = new engineFB();
		csEngineFB.init();
		// engineFB reports login completion through this static callback, which resumes the
		// Facebook choice in fbLoggedIn.
		engineFB.OnLoggedIn = new System.Action(fbLoggedIn);
		string loadVocab = PlayerPrefs.GetString("loadVocab");
		// loadVocab is a comma-separated list, and one random entry fills the notice; with
		// "a,b,c", Range(0, 3) picks index 0, 1 or 2.
		string[] dataArray = loadVocab.Split(char.Parse(","));
		(GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel)) as UILabel).text = dataArray[UnityEngine.Random.Range(0, dataArray.Length)];
	}
	
	// Use this for initialization
	public virtual IEnumerator Start () {
		// Waits for the language pass to finish before wiring buttons, so no click reaches a
		// handler during it.
		yield return StartCoroutine_Auto(poker.ApplyLang());
		UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
		UIEventListener.Get(GameObject.Find("btnAvatar0")).onClick = go => btnAvatar0();
		UIEventListener.Get(GameObject.Find("btnAvatar1")).onClick = go => btnAvatar1();
		UIEventListener.Get(GameObject.Find("btnAvatar2")).onClick = go => btnAvatar2();
		UIEventListener.Get(GameObject.Find("btnAvatar3")).onClick = go => btnAvatar3();
		UIEventListener.Get(GameObject.Find("btnAvatar4")).onClick = go => btnAvatar4();
		UIEventListener.Get(GameObject.Find("btnAvatar5")).onClick = go => btnAvatar5();
		UIEventListener.Get(GameObject.Find("btnAvatar6")).onClick = go => btnAvatar6();
		UIEventListener.Get(GameObject.Find("btnAvatar7")).onClick = go => btnAvatar7();
		UIEventListener.Get(GameObject.Find("btnAvatar8")).onClick = go => btnAvatar8();
		UIEventListener.Get(GameObject.Find("btnAvatar9")).onClick = go => btnAvatar9();
		// The ten downloads start together and fill their images as each finishes, in no set
		// order.
		StartCoroutine_Auto(loadAvatar("btnAvatar0/imgAvatar", "avatar0.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar1/imgAvatar", "avatar1.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar2/imgAvatar", "avatar2.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar3/imgAvatar", "avatar3.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar4/imgAvatar", "avatar4.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar5/imgAvatar", "avatar5.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar6/imgAvatar", "avatar6.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar7/imgAvatar", "avatar7.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar8/imgAvatar", "avatar8.jpg"));
		StartCoroutine_Auto(loadAvatar("btnAvatar9/imgAvatar", "avatar9.jpg"));
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	public virtual void btnAvatar0 () {
		// "0" marks the Facebook choice rather than a file name, and btnAvatar treats it
		// specially.
		StartCoroutine_Auto(btnAvatar("0"));
	}
	
	public virtual void btnAvatar1 () {
		StartCoroutine_Auto(btnAvatar("avatar1.jpg"));
	}
	
	public virtual void btnAvatar2 () {
		StartCoroutine_Auto(btnAvatar("avatar2.jpg"));
	}
	
	public virtual void btnAvatar3 () {
		StartCoroutine_Auto(btnAvatar("avatar3.jpg"));
	}
	
	public virtual void btnAvatar4 () {
		StartCoroutine_Auto(btnAvatar("avatar4.jpg"));
	}
	
	public virtual void btnAvatar5 () {
		StartCoroutine_Auto(btnAvatar("avatar5.jpg"));
	}
	
	public virtual void btnAvatar6 () {
		StartCoroutine_Auto(btnAvatar("avatar6.jpg"));
	}
	
	public virtual void btnAvatar7 () {
		StartCoroutine_Auto(btnAvatar("avatar7.jpg"));
	}
	
	public virtual void btnAvatar8 () {
		StartCoroutine_Auto(btnAvatar("avatar8.jpg"));
	}
	
	public virtual void btnAvatar9 () {
		StartCoroutine_Auto(btnAvatar("avatar9.jpg"));
	}
	
	/// <summary>
	/// Saves the chosen avatar on the server and then leaves the scene; avatar is a file name, or
	/// "0" for the Facebook picture.
	/// </summary>
	public virtual IEnumerator btnAvatar (string avatar) {
		
		
		if(avatar == "0") {
			// Without a login, the notice shows a connecting message and login starts; fbLoggedIn
			// calls this method again once login completes, so the request is sent only then.
			if(!csEngineFB.IsLoggedIn) {
				StartCoroutine_Auto(poker.GetLang("Connecting to Facebook...", "pnlNotify/StaticText"));
				TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1.0f);
				csEngineFB.login();
				yield break;
			}
			// The id sent is the one saved under playerFBId.
			fbId = PlayerPrefs.GetString("playerFBId");
		}
		
		string loadVocab = PlayerPrefs.GetString("loadVocab");
		string[] dataArray = loadVocab.Split(char.Parse(","));
		// Shows a random loadVocab entry as a waiting message while the request runs.
		StartCoroutine_Auto(poker.GetLang(dataArray[UnityEngine.Random.Range(0, dataArray.Length)], "pnlNotify/StaticText"));
		TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1.0f);
		// The player name is URL-escaped because it can hold any text, while avatar and fbId are
		// appended as they stand; the reply is then read from poker.data.
		yield return StartCoroutine_Auto(poker.api("profile.php?username="+WWW.EscapeURL(PlayerPrefs.GetString("playerName"))+"&avatar="+avatar+"&facebookId="+fbId));
		OnResponse(poker.data);
	}
	
	public virtual void OnResponse (object response) {
		// The reply's content is not checked, so every completed request returns to Profile.
		btnBack();
	}
	
	public virtual void btnBack () {
		// Every exit from this scene, by the back button or a finished request, goes through here.
		Application.LoadLevel("Profile");		
	}
	
	public virtual void btnPicture () {
		// Plays the button's particle effect only when playerName and playerProfile hold the same
		// text.
		if(PlayerPrefs.GetString("playerName") == PlayerPrefs.GetString("playerProfile"))
			GameObject.Find("btnPicture/ButtonPress").GetComponent<ParticleSystem>().Play(true);
	}
	
	public virtual void fbLoggedIn () {
		// A declined sign-in only hides the notice; resuming would ask for the sign-in again.
		if(!csEngineFB.IsLoggedIn) {
			TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0f);
			return;
		}
		// Refreshes fbId from PlayerPrefs before resuming the Facebook choice.
		fbId = PlayerPrefs.GetString("playerFBId");
		StartCoroutine_Auto(btnAvatar("0"));
	}
	
	/// <summary>
	/// Downloads one picture into the UITexture found at imgObject, then, if the MaskedTexture
	/// shader exists, swaps in a material that masks it with avatar_mask.
	/// </summary>
	public virtual IEnumerator loadAvatar (string imgObject, string avatar) {
		Texture2D tex = null;
		string url = string.Empty;
		// A name containing ".jpg" after its first character is a server file, so "avatar3.jpg"
		// becomes server + "avatars/avatar3.jpg"; any other value is taken as a Facebook user id
		// for the Graph picture.
		if(avatar.IndexOf(".jpg") > 0)
			url = PlayerPrefs.GetString("server")+"avatars/"+avatar;
		else
			url = ("https://graph.facebook.com/"+avatar+"/picture?type=large");
		
    	WWW www = new WWW(url);
    	// Yielding the WWW suspends the coroutine until the download ends, whether or not it
    	// succeeded.
    	yield return www;
    	
    	// If the download failed or reading the texture throws, tex stays null and the fallback
    	// picture below is used.
    	try {
    		if(www.error == null) tex = www.texture;
    	} catch (System.Exception) {
    		Debug.Log("Failed to load image");
    	}
		
    	(GameObject.Find(imgObject).GetComponent(typeof(UITexture)) as UITexture).mainTexture = tex;
		
		
		
		Texture2D mask = Resources.Load< Texture2D >("avatar_mask");
		Shader shader = Shader.Find("MaskedTexture");
		// Without the shader, the image keeps its default material and shows tex as it is, which
		// may be null.
		if(shader != null) {
			Material material = new Material(shader);
			if(tex != null)
				material.mainTexture = tex;
			else 
				material.mainTexture = Resources.Load<Texture2D>("fail_pic");
			// The material takes the mask through its _Mask property, so this name must match the
			// shader's.
			material.SetTexture("_Mask", mask);
			(GameObject.Find(imgObject).GetComponent(typeof(UITexture)) as UITexture).material = material;
		}
	}
}

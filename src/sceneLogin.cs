/*
 * Runs the login scene: it switches between the login, forgot, create and Facebook/guest panels,
 * sends the server requests and acts on the replies. Each request coroutine waits on poker.api and
 * then passes poker.data to OnRequestFinished, or to OnRequestRecoverFinished for password
 * recovery. The shared isLogin flag decides which label a reply's message goes to. The Facebook
 * path runs btnLoginFacebook, then the engineFB login, then fbLoggedIn, getUser and fbGetUser,
 * which fills the create form and calls LoginWithFB. A success reply stores the player in
 * PlayerPrefs and loads the Home scene. Awake must run before Start, because Start's handlers rely
 * on poker and the panel fields that Awake fills.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using Boo.Lang.Runtime;
using LitJson;

[Serializable]
public class sceneLogin : MonoBehaviour
{
		/// <summary>
		/// Created in Awake, where its static OnLoggedIn and OnGetUser callbacks are pointed at
		/// this instance's methods.
		/// </summary>
		private Facebook.Unity.EP.engineFB csEngineFB;
		private NGUITools csNGUITools;

		/// <summary>
		/// btnLogin sets this to true and btnCreateAccount sets it to false; the guest and Facebook
		/// paths leave it as it was. OnRequestFinished reads it through RuntimeServices.ToBool to
		/// send messages to either lblLogin or the notify and create labels.
		/// </summary>
		public object isLogin;
		public Poker poker;

		/// <summary>
		/// Empty until fbGetUser runs. Once set, it is sent as facebookId by CreateAccount and
		/// makes OnRequestFinished schedule FBAlert.
		/// </summary>
		public string fbId = String.Empty;
		public string fbToken = String.Empty;

		/// <summary>
		/// Holds the Facebook name with spaces removed, cut to at most 7 characters; fbUsernameFull
		/// keeps the name as received.
		/// </summary>
		public string fbUsername = String.Empty;
		public string fbUsernameFull = String.Empty;
		public string fbEmail = String.Empty;

		public GameObject vLogin;
		public GameObject vForgot;
		public GameObject vCreate;
		public GameObject vFacebook;

		public void Awake ()
		{
				//***Global poker object

				poker = new Poker ();
				poker.Init ();

				//***My Poker Objects

				vLogin = GameObject.Find ("pnlLogin");
				vForgot = GameObject.Find ("pnlForgot");
				vCreate = GameObject.Find ("pnlCreate");
				vFacebook = GameObject.Find ("pnlFacebook");

				// A zero duration puts each panel at (-1530, 103) at once instead of animating it
				// there.
				TweenPosition.Begin (vLogin, 0f, new Vector3 (-1530f, 103f, 0f));
				TweenPosition.Begin (vForgot, 0f, new Vector3 (-1530f, 103f, 0f));
				TweenPosition.Begin (vCreate, 0f, new Vector3 (-1530f, 103f, 0f));
				TweenPosition.Begin (vFacebook, 0f, new Vector3 (-1530f, 103f, 0f));

				//*** To fix nuber bugs

				GameObject.Find ("btnLoginFacebookA").GetComponent<UIButton> ().isEnabled = false;
				GameObject.Find ("btnLoginFacebookA").GetComponent<UIButton> ().isEnabled = true;

				//*** Facebook configuration

				csEngineFB = new Facebook.Unity.EP.engineFB ();
				csEngineFB.init ();

				// From here on, a finished Facebook login calls fbLoggedIn and a user fetch calls
				// fbGetUser on this object.
				Facebook.Unity.EP.engineFB.OnLoggedIn = fbLoggedIn;
				Facebook.Unity.EP.engineFB.OnGetUser = fbGetUser;

		}

		/// <summary>
		/// Hides all four panels, then shows only the one passed in. Passing null leaves all four
		/// hidden, which is how btnCloseWindows works.
		/// </summary>
		public void showInfoPanel (GameObject thePanelToShow)
		{

				Debug.Log ("ShowInfoPanel");

				NGUITools.SetActive (vLogin, false);
				Debug.Log ("ShowInfoPanel A");
				NGUITools.SetActive (vForgot, false);
				Debug.Log ("ShowInfoPanel B");
				NGUITools.SetActive (vCreate, false);
				Debug.Log ("ShowInfoPanel C");
				NGUITools.SetActive (vFacebook, false);
				Debug.Log ("ShowInfoPanel D");

				// UnityEngine.Object converts to false when null or destroyed, so a null argument
				// skips the show step.
				if (thePanelToShow) {
						Debug.Log ("ShowInfoPanel E");
						NGUITools.SetActive (thePanelToShow, true);
				}
				Debug.Log ("ShowInfoPanel F");


		}	

		public void btnCloseWindows ()
		{

				showInfoPanel (null);

		}	

		//facebook

		public void fbLoggedIn ()
		{

				// If the login failed, the notify panel fades back to alpha 0 over 0.3 s, undoing
				// the fade-in started in btnLoginFacebook.
				if (csEngineFB.IsLoggedIn) {
						csEngineFB.getUser ();

				} else {
						//show alert

						TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0f);

				}

		}

		public void fbGetUser (string theFbId, string theFbUsername, string theFbEmail)
		{

				StartCoroutine (poker.GetLang ("Checking your account now " + theFbUsername + ".", "pnlNotify/StaticText"));

				fbUsernameFull = theFbUsername;

				fbId = theFbId;
				PlayerPrefs.SetString ("playerFBId", theFbId);
				// Example: "Ann Marie Lee" becomes "AnnMarieLee" and then "AnnMari"; a name
				// shorter than 7 characters is kept whole by Math.Min.
				string compactUsername = theFbUsername.Replace (" ", String.Empty);
				fbUsername = compactUsername.Substring (0, Math.Min (7, compactUsername.Length));
				fbEmail = theFbEmail;

				// The create form is prefilled with the Facebook name, email and, as password, the
				// Facebook id. If the server later answers FBCREATE, btnCreateAccount reads
				// exactly these fields.
				showInfoPanel (vCreate);

				GameObject.Find ("txtCreateUsername").GetComponent<UIInput> ().value = fbUsername;	
				GameObject.Find ("txtCreateEmail").GetComponent<UIInput> ().value = fbEmail;		
				GameObject.Find ("txtCreatePassword").GetComponent<UIInput> ().value = fbId;

				StartCoroutine (LoginWithFB ());

				Debug.Log ("Facebook getUser Callback => " + fbUsername);			
		}

		public IEnumerator LoginWithFB ()
		{

				WWWForm form = new WWWForm ();
				// The Facebook id goes twice: as the POST field pas and as facebookId in the query
				// string.
				form.AddField ("pas", fbId);
				yield return StartCoroutine (poker.api (
						"login.php?action=login&usr=" + WWW.EscapeURL (fbUsername) + 
						"&facebookId=" + fbId +
						"&deviceName=" + WWW.EscapeURL (SystemInfo.deviceName) +
						"&deviceModel=" + WWW.EscapeURL (SystemInfo.deviceModel) + 
						"&deviceOp=" + WWW.EscapeURL (SystemInfo.operatingSystem)
				, form));
				// Runs only after the api coroutine has finished, and handles whatever poker.data
				// then holds.
				OnRequestFinished (poker.data);
		}

		/// <summary>
		/// Returning IEnumerator makes Unity run Start as a coroutine, so ApplyLang can be awaited
		/// after the buttons are wired.
		/// </summary>
		public IEnumerator Start ()
		{

				//*** Buttons

				UIEventListener.Get (GameObject.Find ("btnLogin")).onClick = delegate { btnLogin (); };
				UIEventListener.Get (GameObject.Find ("btnCreateAccount")).onClick = delegate { btnCreateAccount (); };
				UIEventListener.Get (GameObject.Find ("btnLoginFacebookB")).onClick = delegate { btnLoginFacebook (); };
				
				UIEventListener.Get (GameObject.Find ("btnLoginA")).onClick = delegate { btnLoginA (); };
				// Both Facebook buttons, btnLoginFacebookA and btnLoginFacebookB, lead to the same
				// handler.
				UIEventListener.Get (GameObject.Find ("btnLoginFacebookA")).onClick = delegate { btnLoginFacebook (); };

				UIEventListener.Get (GameObject.Find ("btnPlayAsGuest")).onClick = delegate { btnPlayAsGuest (); };
				UIEventListener.Get (GameObject.Find ("btnRegister")).onClick = delegate { btnRegister (); };
				UIEventListener.Get (GameObject.Find ("btnForgot")).onClick = delegate { btnForgot (); };
				
				UIEventListener.Get (GameObject.Find ("btnCloseLogin")).onClick = delegate { btnCloseWindows (); };
				UIEventListener.Get (GameObject.Find ("btnCloseFacebook")).onClick = delegate { btnCloseFacebook (); };
          
				UIEventListener.Get (GameObject.Find ("btnCloseForgot")).onClick = delegate { btnCloseWindows (); };
				UIEventListener.Get (GameObject.Find ("btnCloseCreate")).onClick = delegate { btnCloseWindows (); };
				
				UIEventListener.Get (GameObject.Find ("btnRecover")).onClick = delegate { btnRecover (); };

				// Hides every panel at startup, so none shows until a button is pressed.
				btnCloseWindows ();

				//*** Language plugin

				yield return StartCoroutine (poker.ApplyLang ());

		}

		//facebook

		public void btnCloseFacebook ()
		{
				
				// Closing the Facebook panel counts as choosing guest play: it stores guest = 1
				// and starts guest account creation.
				btnCloseWindows ();

				PlayerPrefs.SetInt ("guest", 1);
				StartCoroutine (CreateGuestAccount ());
		}

		public void btnForgot ()
		{

				showInfoPanel (vForgot);

		}

		public void btnRegister ()
		{

				showInfoPanel (vCreate);

		}

		public void btnPlayAsGuest ()
		{

				showInfoPanel (vFacebook);

		}

		public void btnLoginA ()
		{

				showInfoPanel (vLogin);

		}

		public void Update ()
		{

		}

		public void btnLoginFacebook ()
		{

				StartCoroutine (poker.GetLang ("Connecting to Facebook", "pnlNotify/StaticText"));
				TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 1f);


				csEngineFB.login ();

		}

		public void btnLogin ()
		{

				// Set before the request starts, so OnRequestFinished routes its messages to
				// lblLogin.
				isLogin = true;

				Debug.Log ("Login-in");
				StartCoroutine (poker.GetLang ("Checking credentials...", "pnlNotify/StaticText"));
        
				StartCoroutine (Login ());

		}

		public IEnumerator Login ()
		{
        
				string username = GameObject.Find ("txtLoginUsername").GetComponent<UIInput> ().value;
				string password = GameObject.Find ("txtLoginPassword").GetComponent<UIInput> ().value;
    
				WWWForm form = new WWWForm ();
				// The password travels as a POST field, while the escaped username and device
				// details go in the query string.
				form.AddField ("pas", password);
				yield return StartCoroutine (poker.api (
						"login.php?action=login&usr=" + WWW.EscapeURL (username) + 
						"&deviceName=" + WWW.EscapeURL (SystemInfo.deviceName) +
						"&deviceModel=" + WWW.EscapeURL (SystemInfo.deviceModel) + 
						"&deviceOp=" + WWW.EscapeURL (SystemInfo.operatingSystem)
				, form));
				OnRequestFinished (poker.data);
		}

		public void btnRecover ()
		{
				StartCoroutine (GetAccount ());
		}

		public IEnumerator GetAccount ()
		{

				//*** User input
				string email = GameObject.Find ("txtForgotEmail").GetComponent<UIInput> ().value;
				Debug.Log (email);

				yield return StartCoroutine (poker.api (
						"forgot.php?email=" + WWW.EscapeURL (email)
				));
				OnRequestRecoverFinished (poker.data);


		}

		/// <summary>
		/// The reply is parsed only when RuntimeServices.ToBool accepts it. The text of its
		/// response.error field is then shown in lblForgot, and a parse failure or missing key
		/// shows "Please try again." instead.
		/// </summary>
		public void OnRequestRecoverFinished (object response)
		{

				//*** Debug result 
				Debug.Log ("Response: " + response.ToString ());

				if (RuntimeServices.ToBool (response)) {

						try {
								JsonData jsonObject = JsonMapper.ToObject (response.ToString ());
								Debug.Log ("Login Response Try");
								StartCoroutine (poker.GetLang (jsonObject ["response"] ["error"].ToString (), "lblForgot"));
						} catch (Exception) {
				
								//*** Error in result
								StartCoroutine (poker.GetLang ("Please try again.", "lblForgot"));

						}
				}

		}

		public void btnCreateAccount ()
		{
				isLogin = false;

				Debug.Log ("Create Account");
				StartCoroutine (poker.GetLang ("Validating...", "pnlNotify/StaticText"));

				StartCoroutine (CreateAccount ());

		}

		public IEnumerator CreateAccount ()
		{

				//*** User input

				string username = GameObject.Find ("txtCreateUsername").GetComponent<UIInput> ().value;
				string password = GameObject.Find ("txtCreatePassword").GetComponent<UIInput> ().value;
				string email = GameObject.Find ("txtCreateEmail").GetComponent<UIInput> ().value;
				// This is the name of the system language enum value, for example "English", sent
				// as country without escaping.
				string country = Application.systemLanguage.ToString ();
				// PlayerPrefs.GetString returns an empty string when the key is not set, so
				// language may be sent empty.
				string language = PlayerPrefs.GetString ("playerLanguage");

				WWWForm form = new WWWForm ();
				form.AddField ("password", password);
				// The password goes as a POST field. fbId is empty unless fbGetUser ran, which
				// makes this request serve both plain sign-up and Facebook sign-up.
				yield return StartCoroutine (poker.api (
						"create.php?action=createplayer&user=" + WWW.EscapeURL (username) +
						"&language=" + language +
						"&deviceName=" + WWW.EscapeURL (SystemInfo.deviceName) +
						"&email=" + WWW.EscapeURL (email) + "&myTime=0&country=" + country + 
						"&av=avatar1.jpg&facebookId=" + fbId +
						"&deviceModel=" + WWW.EscapeURL (SystemInfo.deviceModel) + 
						"&deviceOp=" + WWW.EscapeURL (SystemInfo.operatingSystem)
				, form));

				OnRequestFinished (poker.data);
		}

		public IEnumerator CreateGuestAccount ()
		{

				// Sets the alpha directly rather than tweening, so the notify panel shows at once.
				StartCoroutine (poker.GetLang ("Creating account...", "pnlNotify/StaticText"));
				GameObject.Find ("pnlNotify").GetComponent<UIPanel> ().alpha = 1f;

				string country = Application.systemLanguage.ToString ();
				string language = PlayerPrefs.GetString ("playerLanguage");

				// The guest request has no form: it sends guest=1 with empty user, password, email
				// and facebookId.
				yield return StartCoroutine (poker.api (
						"create.php?action=createplayer&guest=1" +
						"&user=" + 
						"&password=" + 
						"&language=" + language +
						"&deviceName=" + WWW.EscapeURL (SystemInfo.deviceName) +
						"&email=&myTime=0&country=" + country + 
						"&av=avatar1.jpg&facebookId=" +
						"&deviceModel=" + WWW.EscapeURL (SystemInfo.deviceModel) + 
						"&deviceOp=" + WWW.EscapeURL (SystemInfo.operatingSystem)
				));

				OnRequestFinished (poker.data);

		}

		/// <summary>
		/// Branches on the reply's response.playerName. "NA" shows the error in lblCreateAccount,
		/// "NOUSER" shows it in lblLogin, and "FBCREATE" starts account creation. Any other value
		/// is treated as success: six PlayerPrefs values are saved and Home is loaded. Invalid JSON
		/// or a missing key is caught and shows "Please try again."
		/// </summary>
		public void OnRequestFinished (object response)
		{

				//*** Debug result 
				Debug.Log ("Response: " + response.ToString ());


				//*** verify response

				if (RuntimeServices.ToBool (response)) {

						try {
								JsonData jsonObject = JsonMapper.ToObject (response.ToString ());
								Debug.Log ("Login Response Try");

								if (jsonObject ["response"] ["playerName"].ToString () == "NA") {
										Debug.Log ("playerName NA");
										GameObject.Find ("lblCreateAccount").GetComponent<UILabel> ().text = jsonObject ["response"] ["error"].ToString ();
								} else if (jsonObject ["response"] ["playerName"].ToString () == "NOUSER") {
										Debug.Log ("playerName NOUSER");
										GameObject.Find ("lblLogin").GetComponent<UILabel> ().text = jsonObject ["response"] ["error"].ToString ();
								} else if (jsonObject ["response"] ["playerName"].ToString () == "FBCREATE") {	
										// btnCreateAccount sets isLogin to false and posts the
										// prefilled form, so its reply comes back through this
										// same method.
										btnCreateAccount ();
								} else {
										Debug.Log ("playerName Valid");
								
										if (RuntimeServices.ToBool (isLogin)) {
												StartCoroutine (poker.GetLang ("Welcome!", "lblLogin"));
										} else {

												StartCoroutine (poker.GetLang ("Account created!", "pnlNotify/StaticText"));
												GameObject.Find ("pnlNotify").GetComponent<UIPanel> ().alpha = 1f;
										}
			

										//*** Save on PlayerPrefs

										PlayerPrefs.SetString ("playerName", jsonObject ["response"] ["playerName"].ToString ());
										PlayerPrefs.SetString ("playerBank", jsonObject ["response"] ["playerBank"].ToString ());
										PlayerPrefs.SetString ("playerBankAmount", jsonObject ["response"] ["playerBankAmount"].ToString ());
										PlayerPrefs.SetString ("playerRank", jsonObject ["response"] ["playerRank"].ToString ());
										PlayerPrefs.SetString ("playerAvatar", jsonObject ["response"] ["playerAvatar"].ToString ());
										PlayerPrefs.SetString ("loadVocab", jsonObject ["response"] ["loadVocab"].ToString ());
			
										Debug.Log ("Response: " + jsonObject ["response"] ["playerName"].ToString ());


										//*** Bye Bye
										Application.LoadLevel ("Home");
						
								}	

						} catch (Exception) {
								//*** Error in result
								Debug.Log ("Error in TRY");
								if (RuntimeServices.ToBool (isLogin))
										StartCoroutine (poker.GetLang ("Please try again.", "lblLogin"));
								else
										StartCoroutine (poker.GetLang ("Please try again.", "pnlNotify/StaticText"));
						}
				} else {
						//*** Empty answer;
						Debug.Log ("Empty data");
						if (RuntimeServices.ToBool (isLogin)) {
								// The English text is set at once; the GetLang coroutine then
								// writes to the same label.
								GameObject.Find ("lblLogin").GetComponent<UILabel> ().text = "Account not found.";
								StartCoroutine (poker.GetLang ("Account not found.", "lblLogin"));
						} else {
								GameObject.Find ("lblCreateAccount").GetComponent<UILabel> ().text = "Please try again.";
								StartCoroutine (poker.GetLang ("Please try again.", "lblCreateAccount"));
						}
				}

				// Each reply to a Facebook-linked attempt schedules the notify panel to fade,
				// whatever the reply said.
				if (fbId != String.Empty)
						StartCoroutine (FBAlert ());

		}

		public IEnumerator FBAlert ()
		{

				// The notify text stays visible for 5 seconds, then fades to alpha 0 over 0.3 s.
				yield return new WaitForSeconds (5f);
				TweenAlpha.Begin (GameObject.Find ("pnlNotify"), 0.3f, 0f);

		}


}

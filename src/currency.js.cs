/*
 * Runs the startup scene: it stores the server settings and a default language, then logs in
 * through a shared Poker helper and routes to the next scene by the reply. Start writes the
 * preferences before the first server call and then launches the Connect coroutine. Connect waits
 * for Poker.api and passes poker.data to OnRequestFinished, which advances the progress bar,
 * stores the player fields and loads Home, Login or Language. On a failure it resets the bar and
 * enables btnRetry, whose click runs Connect again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class sceneWelcome : MonoBehaviour {
    public Poker poker;
    [System.NonSerialized]
    public static object  uid;

    /// <summary>
    /// The retry button starts disabled and is enabled only by a failed login path in
    /// OnRequestFinished.
    /// </summary>
    public virtual void Awake() {
        (GameObject.Find("btnRetry").GetComponent("UIButton") as UIButton).isEnabled = false;
    }
    public virtual void Start() {
        poker = new Poker();
        poker.Init();
        // The listener discards the clicked GameObject and just calls btnRetry.
        UIEventListener.Get(GameObject.Find("btnRetry")).onClick = go => btnRetry();

        // These preferences are rewritten on every start, so stored values never outlive a launch;
        // the environment variable, when set, replaces the default server.
        PlayerPrefs.SetString("server", System.Environment.GetEnvironmentVariable("POKER_SERVER") ?? "https://cardgame.example/api2.5/");
        PlayerPrefs.SetString("panel", "https://cardgame.example/account/");
        PlayerPrefs.SetString("key", "YOUR_LOGIN_KEY");

        // Only a first run picks a language; a system language with no branch here leaves the key
        // unset, and a NOUSER reply then sends the player to the Language scene.
        if (!PlayerPrefs.HasKey("playerLanguage")) {
            if (Application.systemLanguage == SystemLanguage.English) 
                PlayerPrefs.SetString("playerLanguage", "en");
            if (Application.systemLanguage == SystemLanguage.Arabic) 
                PlayerPrefs.SetString("playerLanguage", "ar");
            if (Application.systemLanguage == SystemLanguage.Czech) 
                PlayerPrefs.SetString("playerLanguage", "cs");
            if (Application.systemLanguage == SystemLanguage.French) 
                PlayerPrefs.SetString("playerLanguage", "fr");
            if (Application.systemLanguage == SystemLanguage.German) 
                PlayerPrefs.SetString("playerLanguage", "de");
            if (Application.systemLanguage == SystemLanguage.Indonesian) 
                PlayerPrefs.SetString("playerLanguage", "id");
            if (Application.systemLanguage == SystemLanguage.Chinese) 
                PlayerPrefs.SetString("playerLanguage", "ze");
            if (Application.systemLanguage == SystemLanguage.Turkish) 
                PlayerPrefs.SetString("playerLanguage", "tr");
            if (Application.systemLanguage == SystemLanguage.Spanish) 
                PlayerPrefs.SetString("playerLanguage", "es");
            if (Application.systemLanguage == SystemLanguage.Korean) 
                PlayerPrefs.SetString("playerLanguage", "ko");
            if (Application.systemLanguage == SystemLanguage.Thai) 
                PlayerPrefs.SetString("playerLanguage", "th");
        }
        // Asked once the server address, key and language are stored.
        StartCoroutine( poker.GetLang("CANCEL", "btnNotifyBack/StaticText") );



        // Overwritten unconditionally on every start.
        PlayerPrefs.SetString("lastlevel", "Home");

        if (Application.internetReachability == NetworkReachability.NotReachable)
            Debug.Log("No internet");
        (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0.3F;
		// The bar goes from 0.3 here to 0.7 when a reply arrives and to 1 after it parses; a
		// failure drops it to 0.
		StartCoroutine(Connect());
    }
    /// <summary>
    /// Disabling the button first keeps a second click from starting a parallel login while this
    /// request is pending.
    /// </summary>
    public virtual IEnumerator  Connect () {
        (GameObject.Find("btnRetry").GetComponent("UIButton") as UIButton).isEnabled = false;
        // OnRequestFinished reads poker.data only after the api coroutine has finished.
        yield return StartCoroutine(poker.api("login.php?action=process"));
        OnRequestFinished(poker.data);
    }
    public virtual void  btnRetry () {
        StartCoroutine(Connect());
    }
    public virtual void  OnRequestFinished ( object response ) {
        (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0.7F;
        // A response that counts as false, such as null, skips parsing and shows the retry path.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(response)) {
             (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0.8F;
            Debug.Log(response.ToString());
            
            // Any exception while parsing the JSON or reading its fields lands in the catch, which
            // enables retry.
            try {
                 LitJson.JsonData jsonObject = LitJson.JsonMapper.ToObject(response.ToString());
                (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0.9F;
                (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 1F;
                // NOUSER means no player is signed in, so the stored name is cleared before
                // leaving for Login or Language.
                if (jsonObject["response"]["playerName"].ToString() == "NOUSER") {
                    PlayerPrefs.SetString("playerName", string.Empty);

                    if (PlayerPrefs.HasKey("playerLanguage")) 
                        Application.LoadLevel("Login");
                    else
                        Application.LoadLevel("Language");
                }
                else {
                    // Each field is read from the response object, and every one must be present
                    // before Home loads.
                    PlayerPrefs.SetString("playerName", jsonObject["response"]["playerName"].ToString());
                    PlayerPrefs.SetString("playerBank", jsonObject["response"]["playerBank"].ToString());
                    PlayerPrefs.SetString("playerBankAmount", jsonObject["response"]["playerBankAmount"].ToString());
                    PlayerPrefs.SetString("playerRank", jsonObject["response"]["playerRank"].ToString());
                    PlayerPrefs.SetString("playerAvatar", jsonObject["response"]["playerAvatar"].ToString());
                    PlayerPrefs.SetString("loadVocab", jsonObject["response"]["loadVocab"].ToString());
                    Debug.Log("Response: " + jsonObject["response"]["playerName"].ToString());
                    Application.LoadLevel("Home");
                }
            }
            catch (System.Exception ex) {
                (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0F;
                (GameObject.Find("btnRetry").GetComponent("UIButton") as UIButton).isEnabled = true;
                Debug.Log("Err " + ex.Message);
                Debug.Log(response.ToString());
            }
        }
        else {
            (GameObject.Find("btnRetry").GetComponent("UIButton") as UIButton).isEnabled = true;
            (GameObject.Find("prgBar").GetComponent("UIProgressBar") as UIProgressBar).value = 0F;
            // Sets the notify panel's alpha to 0 with zero duration, hiding it at once.
            TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0, 0);
            Debug.Log("No data");
        }
    }
    
    // Update is called once per frame
    public virtual void  Update () {
    }
}

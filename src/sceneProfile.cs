/*
 * Shows a player's profile. Awake builds the Poker helper, puts a random line in the notice panel
 * and starts the Facebook engine. Start wires the buttons and fetches the profile named by the
 * "playerProfile" preference. The reply fills the stat labels, flag and level bar, stores the
 * vocabulary list and avatar name in PlayerPrefs, then loads the avatar image and starts the
 * language pass. The buttons switch to other scenes, and logout first signs out of Facebook and
 * then the server; Poker is built in Awake because Start's fetch and the later handlers all use
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using LoL = LitJson.JsonMapper;

[Serializable]
public class sceneProfile : MonoBehaviour
{
    public Poker poker;
    /// <summary>
    /// Created in Awake and used by Logout to sign out of Facebook.
    /// </summary>
    private Facebook.Unity.EP.engineFB csEngineFB;
    public void Awake()
    {

        poker = new Poker();
        poker.Init();
        // GetLang is started but not waited on, so it runs alongside the rest of Awake.
        StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
        // "loadVocab" is written by OnResponse, so the line shown here comes from an earlier
        // profile reply; with no saved value the split yields one empty string and the label is
        // cleared.
        string temp = PlayerPrefs.GetString("loadVocab");
        // Random.Range with int arguments excludes the upper bound, so for three words the index
        // is 0, 1 or 2.
        string[] newVocab = temp.Split(new Char[] { "," [0]});
        ((UILabel) GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = newVocab[UnityEngine.Random.Range(0,newVocab.Length)];
        csEngineFB = new Facebook.Unity.EP.engineFB();
        csEngineFB.init();
    }
    public void Start()
    {
        UIEventListener.Get(GameObject.Find("btnBack")).onClick = go => btnBack();
        UIEventListener.Get (GameObject.Find ("btnPicture")).onClick = go => btnPicture();
        UIEventListener.Get (GameObject.Find ("btnLanguage")).onClick = go => btnLanguage();
        UIEventListener.Get (GameObject.Find ("btnSend")).onClick = go => btnSend();
        UIEventListener.Get (GameObject.Find ("btnLogout")).onClick = go => btnLogout();
        // Only a saved language other than "en" replaces the button's sprite and caption; an unset
        // preference reads as empty and keeps the scene's defaults.
        if (PlayerPrefs.GetString("playerLanguage") != "en" && PlayerPrefs.GetString("playerLanguage") != String.Empty)
        {
            ((UISprite) GameObject.Find("btnLanguage").GetComponent(typeof(UISprite))).spriteName = PlayerPrefs.GetString("playerLanguageIcon");
            ((UILabel) GameObject.Find("btnLanguage/Static").GetComponent(typeof(UILabel))).text = PlayerPrefs.GetString("playerLanguageTitle");
        }
        StartCoroutine_Auto(getUser());
    }
    public void Update()
    {
    }
    public IEnumerator getUser()
    {
        // Yield return waits for the api coroutine to end, so poker.data is read only after the
        // request completes.
        yield return StartCoroutine_Auto(poker.api(RuntimeServices.op_Addition("profile.php?username=", WWW.EscapeURL(PlayerPrefs.GetString("playerProfile")))));
        OnResponse(poker.data);
    }
    public void OnResponse(object response)
    {
        // Only a response that Boo's ToBool counts as true is parsed; otherwise the labels keep
        // their scene values.
        if (RuntimeServices.ToBool(response))
        {
            Debug.Log(response.ToString());
            LitJson.JsonData jsonObject = LitJson.JsonMapper.ToObject(response.ToString());
            // An exception on any line keeps the labels set before it and silently skips the rest,
            // including the saved preferences, the avatar load and the language pass.
            try
            {
                ((UILabel) GameObject.Find("lblPlayerHandsPlayed").GetComponent(typeof(UILabel))).text = jsonObject["response"]["handsplayed"].ToString();
                ((UILabel) GameObject.Find("lblPlayerHandsWon").GetComponent(typeof(UILabel))).text = jsonObject["response"]["handsperc"].ToString();
                ((UILabel) GameObject.Find("StaticPlayerName").GetComponent(typeof(UILabel))).text = jsonObject["response"]["playerName"].ToString();
                ((UILabel) GameObject.Find("lblPlayerBank").GetComponent(typeof(UILabel))).text = jsonObject["response"]["playerBank"].ToString();
                ((UILabel) GameObject.Find("lblPlayerRank").GetComponent(typeof(UILabel))).text = jsonObject["response"]["playerRank"].ToString();
                ((UILabel) GameObject.Find("lblPlayerTPlayed").GetComponent(typeof(UILabel))).text = jsonObject["response"]["tournamentsplayed"].ToString();
                ((UILabel) GameObject.Find("lblPlayerTWon").GetComponent(typeof(UILabel))).text = jsonObject["response"]["tournamentswon"].ToString();
                ((UILabel) GameObject.Find("lblPlayerGold").GetComponent(typeof(UILabel))).text = jsonObject["response"]["gold"].ToString();
                ((UILabel) GameObject.Find("lblCountry").GetComponent(typeof(UILabel))).text = jsonObject["response"]["countryName"].ToString();
                // An empty country code falls back to the player's language code as the flag
                // sprite name.
                if (jsonObject["response"]["country"].ToString() == String.Empty)
                {
                    ((UISprite) GameObject.Find("imgFlag").GetComponent(typeof(UISprite))).spriteName = PlayerPrefs.GetString("playerLanguage");
                }
                else
                {
                    ((UISprite) GameObject.Find("imgFlag").GetComponent(typeof(UISprite))).spriteName = jsonObject["response"]["country"].ToString();
                }
                // Saved for Awake, which picks the notice line from this comma-separated list on
                // the next visit.
                PlayerPrefs.SetString("loadVocab", jsonObject["response"]["loadVocab"].ToString());
                ((UILabel) GameObject.Find("lblLevel").GetComponent(typeof(UILabel))).text = jsonObject["response"]["level"].ToString();
                ((UISlider) GameObject.Find("prgLevel").GetComponent(typeof(UISlider))).value = poker.strToFloat(jsonObject["response"]["levelPrg"].ToString());
                PlayerPrefs.SetString("playerAvatar", jsonObject["response"]["playerAvatar"].ToString());
                StartCoroutine_Auto(loadAvatar(jsonObject["response"]["playerAvatar"].ToString()));
                // Started only after every label holds its value from the reply.
                StartCoroutine_Auto(poker.ApplyLang());
            }
            catch (Exception)
            {
            }
        }
    }
    public void btnSend()
    {
        Application.LoadLevel("TransferChips");
    }
    public void btnBack()
    {
        Application.LoadLevel(PlayerPrefs.GetString("lastlevel"));
    }
    public void btnLogout()
    {
        // A "guest" value of 0, which sceneRegister sets after sign-up, takes the server logout
        // path; any other value sends the player to the Register scene instead.
        if (PlayerPrefs.GetInt("guest") == 0)
        {
            StartCoroutine_Auto(Logout());
        }
        else
        {
            Application.LoadLevel("Register");
        }
    }
    public IEnumerator Logout()
    {
        // Facebook sign-out comes first, then the server logout request with the escaped player
        // name, which is waited on before the Login scene loads.
        csEngineFB.logout();
        yield return StartCoroutine_Auto(poker.api(RuntimeServices.op_Addition(RuntimeServices.op_Addition("login.php?&usr=", WWW.EscapeURL(PlayerPrefs.GetString("playerName"))), "&action=logout")));
        Application.LoadLevel("Login");
    }
    public void btnPicture()
    {
        // Only the player's own profile, where the viewed name equals the logged-in name, opens
        // the Avatar scene; on anyone else's profile the button does nothing.
        if (PlayerPrefs.GetString("playerName") == PlayerPrefs.GetString("playerProfile"))
        {
            Application.LoadLevel("Avatar");
        }
    }
    public void btnLanguage()
    {
        Application.LoadLevel("Language");
    }
    public IEnumerator loadAvatar(string avatar)
    {
        Texture2D tex = null;
        string url = String.Empty;
        // IndexOf must find ".jpg" after the first character: "12.jpg" becomes the server's
        // "avatars/12.jpg", while "1000123" or an empty name becomes the Facebook graph picture
        // URL for that id.
        if (avatar.IndexOf(".jpg") > 0)
        {
            url = RuntimeServices.op_Addition(RuntimeServices.op_Addition(PlayerPrefs.GetString("server"), "avatars/"), avatar);
        }
        else
        {
            url = RuntimeServices.op_Addition(RuntimeServices.op_Addition("https://graph.facebook.com/", avatar), "/picture?type=large");
        }
        WWW www = new WWW(url);

        // Yielding the WWW waits for the download to finish before its error and texture are read.
        yield return www;

        try
        {
            // On a download error tex stays null.
            if (www.error == null)
            {
                tex = www.texture;
            }
        }
        catch (Exception)
        {
            Debug.Log("Failed to load image");
        }
        ((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = tex;
        Texture2D mask = Resources.Load<Texture2D>("avatar_mask");
        Shader shader = Shader.Find("MaskedTexture");
        // Without the "MaskedTexture" shader, the widget keeps the downloaded texture, or null,
        // and gets no mask material.
        if (shader != null)
        {
            var material = new Material(shader);
            // A missing texture or an empty avatar name puts the "fail_pic" resource on the widget
            // instead.
            if (tex != null)
            {
                material.mainTexture = tex;
            }
            else
            {
                ((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
            }
            if (avatar == string.Empty)
            {
                ((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).mainTexture = Resources.Load<Texture2D>("fail_pic");
            }
            // The "avatar_mask" resource goes in the "_Mask" slot, and this material then replaces
            // the widget's.
            material.SetTexture("_Mask", mask);
            ((UITexture) GameObject.Find("imgPlayerAvatar").GetComponent(typeof(UITexture))).material = material;
        }
    }
}

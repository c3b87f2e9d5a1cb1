/*
 * Signs up a new account. Start wires the buttons and applies the language, and the Register
 * button shows a notice panel and sends the entered details to the server. A refused reply shows
 * the server's error, which fades out after five seconds; a successful one marks the player as
 * registered and opens the Welcome scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using LoL = LitJson.JsonMapper;

[Serializable]
public class sceneRegister : MonoBehaviour
{
    public Poker poker;
    public IEnumerator Start()
    {
        UIEventListener.Get(GameObject.Find("btnRegister")).onClick = go => btnRegister();
        UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();
        poker = new Poker();
        poker.Init();
        yield return StartCoroutine_Auto(poker.ApplyLang());
    }
    public void Update()
    {
    }
    public void btnRegister()
    {
        StartCoroutine_Auto(poker.GetLang("Registering account...", "pnlNotify/StaticText"));
        // Fades the notice panel in to full opacity over 0.3 seconds, so the status text is
        // visible during the request.
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 1);
        StartCoroutine_Auto(RegisterAccount());
    }
    public IEnumerator RegisterAccount()
    {
        String username = ((UIInput) GameObject.Find("txtCreateUsername").GetComponent(typeof(UIInput))).value;
        String password = ((UIInput) GameObject.Find("txtCreatePassword").GetComponent(typeof(UIInput))).value;
        String email = ((UIInput) GameObject.Find("txtCreateEmail").GetComponent(typeof(UIInput))).value;
        // The password travels in the POST form, while the username, email and device details go
        // URL-escaped in the query string.
        WWWForm form = new WWWForm();
        form.AddField("password", password);
        // Yield return waits for the api coroutine, so poker.data is read only after it ends.
        yield return StartCoroutine_Auto(poker.api(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("create.php?action=register&user=", WWW.EscapeURL(username)), "&email="), WWW.EscapeURL(email)), "&deviceName="), WWW.EscapeURL(SystemInfo.deviceName)), "&email="), WWW.EscapeURL(email)), "&deviceModel="), WWW.EscapeURL(SystemInfo.deviceModel)), "&deviceOp="), WWW.EscapeURL(SystemInfo.operatingSystem)), form));
        OnRequestFinished(poker.data);
    }
    public void btnCancel()
    {
        Application.LoadLevel("Home");
    }
    public void OnRequestFinished(object response)
    {
        Debug.Log(RuntimeServices.op_Addition("Response: ", response.ToString()));
        if (RuntimeServices.ToBool(response))
        {
            LitJson.JsonData jsonObject = LitJson.JsonMapper.ToObject(response.ToString());
            try
            {
                Debug.Log("Login Response Try");
                // A playerName of "NA" marks a refused registration; the server's error replaces
                // the notice text, and the panel fades out five seconds later.
                if (jsonObject["response"]["playerName"].ToString() == "NA")
                {
                    Debug.Log("playerName NA");
                    ((UILabel) GameObject.Find("pnlNotify/StaticText").GetComponent(typeof(UILabel))).text = jsonObject["response"]["error"].ToString();
                    StartCoroutine_Auto(dismissNotification());
                }
                else
                {
                    // Setting guest to 0 is what makes sceneProfile's logout sign out through the
                    // server.
                    PlayerPrefs.SetInt("guest", 0);
                    Application.LoadLevel("Welcome");
                }
            }
            catch (Exception)
            {
            }
        }
    }
    public IEnumerator dismissNotification()
    {
        // Waits five seconds, then fades the panel back to transparent over 0.3 seconds.
        yield return new WaitForSeconds(5);
        TweenAlpha.Begin(GameObject.Find("pnlNotify"), 0.3f, 0);
    }
}

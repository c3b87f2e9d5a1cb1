/*
 * Password recovery screen: Recover sends the typed email to the server's forgot endpoint and
 * shows the translated reply in lblNotify, while Cancel returns to Login. Start wires both
 * buttons, then creates Poker and applies translated text.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;
using LitJson;

public class sceneForgot : MonoBehaviour {
	
	public Poker poker;
	
	// Use this for initialization
	public virtual IEnumerator Start () {
		UIEventListener.Get(GameObject.Find("btnRecover")).onClick = go => btnRecover();
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();
		poker = new Poker();
		poker.Init();
		StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		yield return StartCoroutine_Auto(poker.ApplyLang());
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	public virtual void btnRecover () {
		StartCoroutine_Auto(GetAccount());
	}
	
	public virtual IEnumerator GetAccount () {
		// Reads the email at the moment Recover is pressed, so later edits do not affect a request
		// already sent.
		string email = (GameObject.Find("txtCreateEmail").GetComponent(typeof(UIInput)) as UIInput).value;
		UnityEngine.Debug.Log(email);
		
		// The email is URL-escaped so characters such as & or + do not break the query; the reply
		// is read from poker.data after the call.
		yield return StartCoroutine_Auto(poker.api("forgot.php?email="+WWW.EscapeURL(email)));
		OnRequestFinished(poker.data);
	}
	
	public virtual void btnCancel () {
		Application.LoadLevel("Login");
	}
	
	public virtual void OnRequestFinished (object response) {
		UnityEngine.Debug.Log("Response: "+response.ToString());
		
		// Replies the Boo runtime converts to false leave lblNotify unchanged.
		if(RuntimeServices.ToBool(response)) {
			// A reply that is not JSON or misses response.error asks the user to try again.
			try {
				JsonData getData = JsonMapper.ToObject(response.ToString());      
				UnityEngine.Debug.Log("Login Response Try");
				// The server's response.error text is shown in lblNotify through the language
				// lookup.
				StartCoroutine_Auto(poker.GetLang(getData["response"]["error"].ToString(), "lblNotify"));
			} catch (Exception) {
				StartCoroutine_Auto(poker.GetLang("Please try again.", "lblNotify"));
			}
		}	
	}
}

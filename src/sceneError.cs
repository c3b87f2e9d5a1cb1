/*
 * Error screen: Retry reloads the Poker scene and Cancel goes to Welcome, while Start sets up
 * translated text.
 */
using UnityEngine;
using System.Collections;

public class sceneError : MonoBehaviour {
	
	public Poker poker;
	
	// Use this for initialization
	public virtual IEnumerator Start () {
		// Buttons are wired before Poker is created; both handlers only load scenes, so they work
		// even while the language pass runs.
		UIEventListener.Get(GameObject.Find("btnRetry")).onClick = go => btnRetry();
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();
		poker = new Poker();
		poker.Init();
		StartCoroutine_Auto(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		yield return StartCoroutine_Auto(poker.ApplyLang());
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
	
	public virtual void btnRetry () {
		Application.LoadLevel("Poker");
	}
	
	public virtual void btnCancel () {
		Application.LoadLevel("Welcome");
	}
}

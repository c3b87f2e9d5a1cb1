/*
 * Sets up a screen: builds a Poker helper, requests the CANCEL label for the back button, makes
 * btnCancel load Home, then waits for ApplyLang.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class sceneHelp : MonoBehaviour
{
	public Poker poker;
	public virtual IEnumerator Start ()
	{
		poker = new Poker();
		poker.Init();
		StartCoroutine(poker.GetLang("CANCEL", "btnNotifyBack/StaticText"));
		UIEventListener.Get(GameObject.Find("btnCancel")).onClick = go => btnCancel();
		yield return StartCoroutine(poker.ApplyLang());
	}
	
	public virtual void Update ()
	{
	}
	
	public virtual void btnCancel () {
	    // Loading Home replaces this scene.
	    Application.LoadLevel ("Home");
	}
	
	public virtual void Main ()
	{
	}
	
}

using UnityEngine;

public class Folded : MonoBehaviour {
	
	/// <summary>
	/// Flag only; nothing here sets or reads it.
	/// </summary>
	public bool hasFolded;
	
	// Use this for initialization
	public virtual void Start () {
	
	}
	
	// Update is called once per frame
	public virtual void Update () {
	
	}
}

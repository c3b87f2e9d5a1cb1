/*
 * Awake marks its game object to survive every later scene load.
 */
using UnityEngine;

public class DoNotDestroy : MonoBehaviour {
	
	public virtual void Awake () {
		DontDestroyOnLoad(transform.gameObject);
	}
	
	public virtual void Start () {
	
	}
	
	public virtual void Update () {
	
	}
}

using UnityEngine;

public class CircularProgress : MonoBehaviour {
	
	/// <summary>
	/// Seconds the timer takes to fill its sprite once Run starts it.
	/// </summary>
	public float timeToComplete = 10f;
	private float elapsed;
	private bool running;
	
	public virtual void Run () {
		elapsed = 0;
		running = true;
		((UISprite)GetComponent(typeof(UISprite))).fillAmount = 0;
	}
	
	public virtual void Stop () {
		running = false;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if (!running) return;
		elapsed += Time.deltaTime;
		((UISprite)GetComponent(typeof(UISprite))).fillAmount = Mathf.Clamp01(elapsed / timeToComplete);
		if (elapsed >= timeToComplete) running = false;
	}
}

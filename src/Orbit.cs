using System;
using UnityEngine;

public class Orbit : MonoBehaviour {
	
	/// <summary>
	/// Degrees a second the object turns around its parent.
	/// </summary>
	public float speed = 72f;
	
	// Update is called once per frame
	public virtual void Update () {
		double angle = speed * Time.deltaTime * Math.PI / 180.0;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)(p.x * Math.Cos(angle) - p.y * Math.Sin(angle)), (float)(p.x * Math.Sin(angle) + p.y * Math.Cos(angle)), p.z);
	}
}

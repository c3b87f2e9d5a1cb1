/*
 * Flies along local z at fireballSpeed units per second (toward -z by default) and, on any trigger
 * contact, replaces itself with an explosion.
 */
using UnityEngine;

public class fireball : MonoBehaviour {
	
	public float fireballSpeed = -6.0f;
	public Transform explosion;
	private Transform particleTransform;
	
	// Update is called once per frame
	public virtual void Update () {
		transform.Translate(new Vector3(0, 0, fireballSpeed) * Time.deltaTime);
	}
	
	public virtual void OnTriggerEnter (Collider other) {
		Destroy(gameObject);
		// Destroy is deferred to the end of the frame, so this position is still valid.
		particleTransform = Instantiate(explosion, transform.position, Quaternion.identity) as Transform;
		Destroy(particleTransform.gameObject, 1.2f);
	}
}

/*
 * Plays a one-second warp flash and then destroys itself. The flash spins faster every frame and
 * fades in as its alpha follows elapsed seconds. It grows for 0.7 seconds and shrinks after 0.85.
 */
using UnityEngine;

public class ShipWarp : MonoBehaviour {
	protected float startTime;
	protected Vector3 rotateAcc = new Vector3(0, 0, 100);
	protected SpriteRenderer sp;

	// Use this for initialization
	private void Start () {
		startTime = Time.time;
		sp = GetComponent<SpriteRenderer>();
	}
	
	// Update is called once per frame
	private void Update () {
		float t = Time.time - startTime;
		// The spin speed compounds by 1% per frame.
		rotateAcc *= 1.01f;
		transform.eulerAngles += rotateAcc * Time.deltaTime;
		sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, t);

		if (t < 0.7f) {
			transform.localScale *= 1 + Time.deltaTime * 8;
		}

		if (t > 0.85f) {
			transform.localScale *= 1 - Time.deltaTime * 12;
		}

		if (t > 1) {
			Destroy(gameObject);
		}
	}
}

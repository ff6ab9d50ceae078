/*
 * Wanders under physics by pushing its rigidbody in a random direction while alive, and picks a
 * new direction and speed on every collision.
 */
using UnityEngine;

public class Alien : MonoBehaviour {

	public Room room;
	public Ship ship;
	public Vector2 walkDir = Vector2.zero;

	public float walkSpeed = 5f;

	protected Rigidbody2D body;

	public bool isAlive = true;

	void Start () {
		walkSpeed = Random.Range (0f, 3f);
		walkDir = Random.insideUnitCircle.normalized;

		body = GetComponent<Rigidbody2D> ();
	}

	/// <summary>
	/// Update checks isAlive, so starving also stops all further pushing.
	/// </summary>
	public void Starve()
	{
		isAlive = false;
		SetColor(Color.gray * 0.6f);
		GetComponentInChildren<Light>().enabled = false;
	}


	void Update () {
		if (isAlive)
		{
			// Force is added only while the body is slower than walkSpeed, so a walkSpeed of 0
			// adds none.
			if (body.velocity.magnitude < walkSpeed)
				body.AddForce (walkDir);
		}
	}

	public void SetColor(Color color){
		GetComponent<SpriteRenderer> ().color = color;
		GetComponentInChildren<Light> ().color = color;
	}

	public void OnCollisionEnter2D(Collision2D coll)
    {
        // Takes the contact normal, adds a random vector of length 0.5, then renormalizes.
        walkDir = (coll.contacts[0].normal + Random.insideUnitCircle.normalized / 2f).normalized;
        walkSpeed = Random.Range(0f, 3f);
    }
}

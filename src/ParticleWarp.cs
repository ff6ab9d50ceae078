/*
 * One-shot warp effect. It picks a random start colour, stops emitting after 1.5 seconds, and
 * destroys itself at 4 seconds, giving already-emitted particles 2.5 seconds more.
 */
using UnityEngine;

public class ParticleWarp : MonoBehaviour {

    protected float startTime;

    // Use this for initialization
    void Start () {
        startTime = Time.time;
        // Red is 0, and green and blue are each random between 0.4 and 1.4.
        GetComponent<ParticleSystem>().startColor = new Color(0, Random.value + 0.4f, Random.value + 0.4f);
    }
	
	// Update is called once per frame
	void Update () {
        float progress = Time.time - startTime;
        if (progress > 1.5f)
        {
            GetComponent<ParticleSystem>().Stop();
        }

        if (progress > 4)
        {
            Destroy(gameObject);
        }
    }
}

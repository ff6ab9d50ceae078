using UnityEngine;

public class SkyCamera : MonoBehaviour {
	public Skybox skybox;
	public Camera cam;

	public float targetFov = 40, changeSpeed = 10;

	// Use this for initialization
	private void Start () {
		cam = GetComponent<Camera>();
		skybox = GetComponent<Skybox>();
	}
	
	// Update is called once per frame
	private void Update () {
		// Unscaled time keeps the zoom moving while timeScale is 0. Snapping to the target lets
		// callers wait for an exact field of view.
		if (cam.fieldOfView <= targetFov) { // Zoom out
			cam.fieldOfView += Time.unscaledDeltaTime * changeSpeed;
			if (cam.fieldOfView >= targetFov) {
				cam.fieldOfView = targetFov;
			}
		}
		else if(cam.fieldOfView > targetFov) { // Zoom in
			cam.fieldOfView -= Time.unscaledDeltaTime * changeSpeed;
			if (cam.fieldOfView <= targetFov) {
				cam.fieldOfView = targetFov;
			}
		}
	}
}

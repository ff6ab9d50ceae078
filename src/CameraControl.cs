/*
 * Orthographic camera controller. The scroll wheel zooms toward the cursor, WASD pans at a speed
 * that scales with zoom, right-drag pans, and Escape toggles the main menu.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {

	public float zoomLevel;
	public float minZoom = 1f;
	public float maxZoom = 50f;
	public float panSpeed = 1f;
	public float zoomSpeed = 1f;

	public Vector3 startDrag;

	public GameObject mainMenu;

	void Start () {
		zoomLevel = GetComponent<Camera> ().orthographicSize;
	}
	
	void Update () {
		// zoomLevel is checked before zooming, and ZoomOrthoCamera also clamps, so the size always
		// stays within minZoom to maxZoom.
		if(Input.GetAxis("Mouse ScrollWheel") < 0f && zoomLevel < maxZoom)
		{
			ZoomOrthoCamera( Camera.main.ScreenToWorldPoint(Input.mousePosition) ,  -1f);
		}
		if(Input.GetAxis("Mouse ScrollWheel") > 0f && zoomLevel > minZoom)
		{
			ZoomOrthoCamera( Camera.main.ScreenToWorldPoint(Input.mousePosition) , 1f);
		}

		if(Input.GetKeyDown(KeyCode.A) || Input.GetKey(KeyCode.A))
        {
            // Pan distance is multiplied by zoomLevel, so at size 20 the camera covers twice the
            // world distance per second that it covers at size 10.
            Camera.main.transform.position += new Vector3(-1, 0, 0) * Time.deltaTime * zoomLevel * panSpeed;
        }
        if (Input.GetKeyDown(KeyCode.S) || Input.GetKey(KeyCode.S))
        {
            Camera.main.transform.position += new Vector3(0, -1, 0) * Time.deltaTime * zoomLevel * panSpeed;
        }
        if (Input.GetKeyDown(KeyCode.W) || Input.GetKey(KeyCode.W))
        {
            Camera.main.transform.position += new Vector3(0, 1, 0) * Time.deltaTime * zoomLevel * panSpeed;
        }
        if (Input.GetKeyDown(KeyCode.D) || Input.GetKey(KeyCode.D))
        {
            Camera.main.transform.position += new Vector3(1, 0, 0) * Time.deltaTime * zoomLevel * panSpeed;
        }
		
		if (Input.GetMouseButtonDown(1)){
			startDrag = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		// Dragging is ignored while time is stopped, as it is when the main menu is open. Moving
		// the camera by the cursor's world offset brings the grabbed point back under the cursor,
		// so startDrag stays valid for the whole drag.
		if (Input.GetMouseButton(1) && Time.timeScale>0)
		{
			Vector3 dif = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			transform.position -= dif - startDrag;
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            mainMenu.SetActive(!mainMenu.activeSelf);
        }
    }

	void ZoomOrthoCamera(Vector3 zoomTowards, float amount){
		// With size 10, amount 1 and zoomSpeed 1 the multiplier is 0.1. The camera moves 10%
		// toward the cursor and the size drops to 9, so a point 5 units away ends up 4.5 away,
		// which is the same 0.5 fraction of the view.
		float multiplier = (1.0f / GetComponent<Camera> ().orthographicSize * amount * zoomSpeed);
		transform.position += (zoomTowards - transform.position) * multiplier;

		GetComponent<Camera> ().orthographicSize -= amount * zoomSpeed;	
		GetComponent<Camera> ().orthographicSize = Mathf.Clamp (GetComponent<Camera> ().orthographicSize, minZoom, maxZoom);
		zoomLevel = GetComponent<Camera> ().orthographicSize;
	}
}

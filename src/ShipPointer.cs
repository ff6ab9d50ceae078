/*
 * Keeps an arrow at the screen edge that points toward its ship while the ship is out of view. The
 * frustum planes are shared by all pointers. The first pointer to update in a frame computes them,
 * and LateUpdate clears them so the next frame uses the camera's new view.
 */
using UnityEngine;

public class ShipPointer : MonoBehaviour {

	#region Attributes

	public Ship ship;
	public UnityEngine.UI.Image image;
	public RectTransform rect;

	public static Plane[] planes;

	#endregion

	#region Unity functions

	public void Start() {
		rect = GetComponent<RectTransform>();
	}

	public void Update() {
		if (ship == null || (ship.isFixed && ship != ShipType.inst.sanctuaryStation)) {
			image.enabled = false;
			return;
		}

		#region Visibility

		if (planes == null) {
			planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
		}

		// Any overlap of the ship's bounds with the camera view hides the arrow.
		if (GeometryUtility.TestPlanesAABB(planes, ship.GetBounds())) {
			image.enabled = false;
			return;
		}
		image.enabled = true;

		#endregion

		#region Color

		image.color = ship.color;

		#endregion

		Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, ship.rooms[0].transform.position);
		// The box is inset 15 pixels on each side. On a 1920x1080 screen it is centred at
		// (960,540) with size (1890,1050).
		Bounds screenBounds = new Bounds(new Vector2(Screen.width / 2, Screen.height / 2), new Vector2(Screen.width - 30, Screen.height - 30)); // Gets screen bounds

		// The ray runs from the off-screen ship toward the screen centre, so IntersectRay returns
		// the distance to the box edge that faces the ship.
		Ray ray = new Ray(screenPos, screenBounds.center - (Vector3) screenPos);

		float end = 0;
		screenBounds.IntersectRay(ray, out end);

		transform.position = ray.GetPoint(end);

		RotateTo(screenPos);
	}

	/// <summary>
	/// Turns the arrow about the z axis toward the target. A target straight to the right gives 0
	/// degrees, and one straight up gives 90.
	/// </summary>
	public void RotateTo(Vector3 pos) {
		var dir = pos - transform.position;
		var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
	}

	public void LateUpdate() { // Clear Frustum planes
		planes = null;
	}

	#endregion
}

// A stand-in for the Unity engine: cameras, and placeholders for rendering, sound and 2D physics that
// keep state only. Nothing is drawn or heard and no collision is detected.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Screen points map through the orthographic view: the screen centre is the camera's x, y and the
	/// screen's height spans 2 × orthographicSize; screen z is the distance in front of the camera.
	/// </summary>
	public class Camera : Behaviour {
		internal const float nearClip = 0.3f, farClip = 1000;
		internal static Camera mainCamera;
		public bool orthographic;
		public float orthographicSize = 5, fieldOfView = 60;

		/// <summary>
		/// The camera whose GameObject has the tag "MainCamera".
		/// </summary>
		public static Camera main {
			get {
				if (!mainCamera) {
					mainCamera = Engine.components.OfType<Camera>().FirstOrDefault(c => !c.destroyed && c.gameObject.tag == "MainCamera");
				}
				return mainCamera;
			}
		}

		float unitsPerPixel {
			get { return 2 * orthographicSize / Screen.height; }
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen) {
			var p = transform.position;
			return new Vector3(p.x + (screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (screen.y - Screen.height / 2f) * unitsPerPixel, p.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world) {
			var p = transform.position;
			return new Vector3((world.x - p.x) / unitsPerPixel + Screen.width / 2f, (world.y - p.y) / unitsPerPixel + Screen.height / 2f, world.z - p.z);
		}
	}

	public static class RectTransformUtility {
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) {
			return cam.WorldToScreenPoint(worldPoint);
		}
	}

	public class Sprite : Object {
	}

	public class Material : Object {
	}

	public class AudioClip : Object {
	}

	public class Renderer : Component {
		public int sortingLayerID, sortingOrder;
	}

	public class SpriteRenderer : Renderer {
		public Color color = Color.white;
		public Sprite sprite;
	}

	public class LineRenderer : Renderer {
		public Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white, endColor = Color.white;

		public void SetPosition(int index, Vector3 position) {
			positions[index] = position;
		}

		public void SetColors(Color start, Color end) {
			startColor = start;
			endColor = end;
		}
	}

	/// <summary>
	/// Plays nothing: each clip is recorded in played, for the host to show.
	/// </summary>
	public class AudioSource : Behaviour {
		public static List<AudioClip> played = new List<AudioClip>();

		public void PlayOneShot(AudioClip clip) {
			played.Add(clip);
		}
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float intensity = 1;
	}

	public class Skybox : Behaviour {
		public Material material;
	}

	public class Canvas : Behaviour {
	}

	public class ParticleSystem : Component {
		public Color startColor = Color.white;
		public bool isPlaying = true;

		public void Stop() {
			isPlaying = false;
		}
	}

	/// <summary>
	/// Each frame a body that is not kinematic gets velocity += force / mass × deltaTime and position
	/// += velocity × deltaTime; no gravity, no drag, no collisions.
	/// </summary>
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool isKinematic;
		public float mass = 1;
		Vector2 force;

		public void AddForce(Vector2 f) {
			force += f;
		}

		public void AddRelativeForce(Vector2 f) {
			AddForce(f);
		}

		internal void Simulate() {
			if (!destroyed && !isKinematic && gameObject.activeInHierarchy) {
				velocity += force / mass * Time.deltaTime;
				transform.position += (Vector3)(velocity * Time.deltaTime);
			}
			force = Vector2.zero;
		}
	}

	/// <summary>
	/// Joints are data only.
	/// </summary>
	public class Joint2D : Behaviour {
		public Rigidbody2D connectedBody;
		public bool enableCollision;
	}

	public class RelativeJoint2D : Joint2D {
		public Vector2 linearOffset;
		public float maxForce;
		public bool autoConfigureOffset;
	}

	public class FrictionJoint2D : Joint2D {
	}

	/// <summary>
	/// Raises nothing: a test calls the scripts' collision and trigger handlers as the physics engine
	/// would.
	/// </summary>
	public class Collider2D : Behaviour {
		public Rigidbody2D attachedRigidbody {
			get { return GetComponentInParent<Rigidbody2D>(); }
		}
	}

	public class Collision2D {
		public ContactPoint2D[] contacts;
	}

	public struct ContactPoint2D {
		public Vector2 normal;
	}

	public struct LayerMask {
		public static int NameToLayer(string layerName) {
			return layerName == "Default" ? 0 : layerName == "Passing" ? 8 : -1;
		}
	}
}

// A stand-in for the Unity engine: vectors, turns, colours, random numbers and the geometry that the
// scripts use, with Unity's meaning.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static Vector2 one { get { return new Vector2(1, 1); } }
		public static Vector2 up { get { return new Vector2(0, 1); } }
		public static Vector2 down { get { return new Vector2(0, -1); } }
		public static Vector2 left { get { return new Vector2(-1, 0); } }
		public static Vector2 right { get { return new Vector2(1, 0); } }

		public float sqrMagnitude {
			get { return x * x + y * y; }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(sqrMagnitude); }
		}

		public Vector2 normalized {
			get { return magnitude > 1e-5f ? this / magnitude : zero; }
		}

		public static Vector2 Min(Vector2 a, Vector2 b) {
			return new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y));
		}

		public static Vector2 Max(Vector2 a, Vector2 b) {
			return new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y));
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return a * d; }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		// Near-equal vectors compare equal; Equals is exact, with 0 and -0 alike.
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

		public override bool Equals(object other) {
			return other is Vector2 v && x == v.x && y == v.y;
		}

		public override int GetHashCode() {
			return HashCode.Combine(x + 0f, y + 0f);
		}

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0) {
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude {
			get { return x * x + y * y + z * z; }
		}

		public float magnitude {
			get { return (float)Math.Sqrt(sqrMagnitude); }
		}

		public Vector3 normalized {
			get { return magnitude > 1e-5f ? this / magnitude : zero; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other) {
			return other is Vector3 v && x == v.x && y == v.y && z == v.z;
		}

		public override int GetHashCode() {
			return HashCode.Combine(x + 0f, y + 0f, z + 0f);
		}
	}

	/// <summary>
	/// Holds Euler angles; the scripts only turn about one axis at a time.
	/// </summary>
	public struct Quaternion {
		public Vector3 eulerAngles;

		public static Quaternion Euler(Vector3 euler) {
			return new Quaternion { eulerAngles = euler };
		}

		/// <summary>
		/// Unlike Unity, where AngleAxis builds a true rotation about any axis, this stub stores
		/// the normalized axis times the angle as Euler angles. That agrees with Unity only for a
		/// single coordinate axis.
		/// </summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			return Euler(axis.normalized * angle);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1) {
		}

		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }

		public static Color operator *(Color c, float d) {
			return new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		}

		public static implicit operator Color32(Color c) {
			return new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
		}

		static byte Byte(float f) {
			return (byte)Math.Round(Mathf.Clamp(f, 0, 1) * 255);
		}
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color(Color32 c) {
			return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}
	}

	public static class Mathf {
		public const float Rad2Deg = (float)(180 / Math.PI);

		public static int FloorToInt(float f) {
			return (int)Math.Floor(f);
		}

		// Halves round to even.
		public static int RoundToInt(float f) {
			return (int)Math.Round(f);
		}

		public static float Clamp(float value, float min, float max) {
			return Math.Max(min, Math.Min(max, value));
		}

		public static float Atan2(float y, float x) {
			return (float)Math.Atan2(y, x);
		}
	}

	public static class Random {
		static System.Random random = new System.Random();

		/// <summary>
		/// Seeds System.Random, so a given seed yields a different sequence from the one Unity's
		/// own generator gives.
		/// </summary>
		public static void InitState(int seed) {
			random = new System.Random(seed);
		}

		// The int form excludes max; the float form includes it.
		public static int Range(int min, int max) {
			return max > min ? random.Next(min, max) : min;
		}

		public static float Range(float min, float max) {
			return min + value * (max - min);
		}

		public static float value {
			get { return random.Next(16777217) / 16777216f; }
		}

		public static Vector2 insideUnitCircle {
			get {
				double angle = random.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(random.NextDouble());
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}
	}

	public struct Bounds {
		public Vector3 center, extents;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size { get { return extents * 2; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public void Encapsulate(Bounds bounds) {
			Vector3 lo = min, hi = max, bLo = bounds.min, bHi = bounds.max;
			lo = new Vector3(Math.Min(lo.x, bLo.x), Math.Min(lo.y, bLo.y), Math.Min(lo.z, bLo.z));
			hi = new Vector3(Math.Max(hi.x, bHi.x), Math.Max(hi.y, bHi.y), Math.Max(hi.z, bHi.z));
			center = (lo + hi) * 0.5f;
			extents = (hi - lo) * 0.5f;
		}

		/// <summary>
		/// Slab method: the distance is where the ray enters the box, 0 from inside.
		/// </summary>
		public bool IntersectRay(Ray ray, out float distance) {
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			distance = 0;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(dir[i]) < 1e-12f) {
					if (origin[i] < lo[i] || origin[i] > hi[i]) {
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - origin[i]) / dir[i], t2 = (hi[i] - origin[i]) / dir[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			if (exit < Math.Max(enter, 0)) {
				return false;
			}
			distance = Math.Max(enter, 0);
			return true;
		}
	}

	public struct Rect {
		Vector2 position, size;

		public Rect(Vector2 position, Vector2 size) {
			this.position = position;
			this.size = size;
		}

		// The minimum edge is inside, the maximum edge outside.
		public bool Contains(Vector2 point) {
			return point.x >= position.x && point.x < position.x + size.x && point.y >= position.y && point.y < position.y + size.y;
		}
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 GetPoint(float distance) {
			return origin + direction * distance;
		}
	}

	/// <summary>
	/// A point p is in front when normal · p + distance >= 0.
	/// </summary>
	public struct Plane {
		public Vector3 normal;
		public float distance;

		/// <summary>
		/// Stores the normal as given, while Unity's Plane constructor normalizes it.
		/// </summary>
		public Plane(Vector3 normal, float distance) {
			this.normal = normal;
			this.distance = distance;
		}
	}

	public static class GeometryUtility {
		/// <summary>
		/// The view box of an orthographic camera looking along +z: left, right, bottom, top, near,
		/// far.
		/// </summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			// Unlike Unity, this ignores the camera's rotation and its perspective setting. Every
			// camera gets the orthographic box around its position, so a perspective camera's
			// field of view has no effect here.
			var p = camera.transform.position;
			float h = camera.orthographicSize, w = h * Screen.width / Screen.height;
			return new[] {
				new Plane(Vector3.right, w - p.x),
				new Plane(Vector3.left, p.x + w),
				new Plane(Vector3.up, h - p.y),
				new Plane(Vector3.down, p.y + h),
				new Plane(Vector3.forward, -p.z - Camera.nearClip),
				new Plane(-Vector3.forward, p.z + Camera.farClip)
			};
		}

		/// <summary>
		/// False when the box lies wholly behind any plane.
		/// </summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			foreach (var p in planes) {
				var n = p.normal;
				var far = new Vector3(n.x >= 0 ? bounds.max.x : bounds.min.x, n.y >= 0 ? bounds.max.y : bounds.min.y, n.z >= 0 ? bounds.max.z : bounds.min.z);
				if (n.x * far.x + n.y * far.y + n.z * far.z + p.distance < 0) {
					return false;
				}
			}
			return true;
		}
	}
}

// A stand-in for the Unity engine: objects, components, the hierarchy and behaviours. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
#pragma warning disable 660, 661
	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		// A destroyed object reads as null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool(Object o) {
			return o != null;
		}

		/// <summary>
		/// Deep-copies the GameObject with its children. Public fields of value, string or Object type
		/// are copied; a reference into the original's hierarchy is pointed at the copy's counterpart.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object {
			var source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = Copy(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component from) {
					foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
						// Unity also copies private fields marked SerializeField, and serializable
						// arrays and lists. This stub copies neither, so those fields keep
						// whatever the new component's constructor gave them.
						if (f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType)) {
							var value = f.GetValue(from);
							f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out var counterpart) ? counterpart : value);
						}
					}
				}
			}
			copy.transform.position = source.transform.position;
			if (copy.activeSelf) {
				Engine.Activate(copy, true);
			}
			return (T)map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map) {
			var copy = new GameObject(source.name, (Transform)Activator.CreateInstance(source.transform.GetType()));
			copy.activeSelf = source.activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			foreach (var c in source.components) {
				map[c] = c == source.transform ? copy.transform : copy.Add((Component)Activator.CreateInstance(c.GetType()));
			}
			foreach (Transform child in source.transform) {
				Copy(child.gameObject, map).transform.Link(copy.transform);
			}
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			// Unity's FindObjectsOfType leaves out components on inactive GameObjects by default.
			// This stub returns those too and drops only destroyed ones.
			return Engine.components.OfType<T>().Where(c => !c.destroyed).ToArray();
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj) {
			// Unity's Destroy also accepts a single component and removes only that component.
			// Here anything other than a GameObject fails this cast with InvalidCastException.
			Engine.doomed.Add((GameObject)obj);
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; } = true;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, new Transform()) {
		}

		internal GameObject(string name, Transform t) {
			this.name = name;
			transform = t;
			Add(t);
		}

		internal Component Add(Component c) {
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
			return c;
		}

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new() {
			var c = new T();
			if (c is Transform t) {
				// A RectTransform takes the Transform's place.
				var old = transform;
				components[0] = transform = t;
				t.gameObject = this;
				t.Link(old.parent);
				old.Link(null);
				foreach (Transform child in old) {
					child.Link(t);
				}
				return c;
			}
			Add(c);
			if (c is MonoBehaviour b && activeInHierarchy) {
				Engine.Enable(b, true);
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (var c in components) {
				if (c is T found) {
					return found;
				}
			}
			return default;
		}

		public T GetComponentInChildren<T>() {
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() {
			var list = new List<T>();
			if (activeInHierarchy) {
				Collect(list);
			}
			return list.ToArray();
		}

		void Collect<T>(List<T> list) {
			list.AddRange(components.OfType<T>());
			foreach (var child in transform.children) {
				if (child.gameObject.activeSelf) {
					child.gameObject.Collect(list);
				}
			}
		}

		public T GetComponentInParent<T>() {
			for (var t = transform; t != null; t = t.parent) {
				var c = t.gameObject.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default;
		}

		public void SetActive(bool value) {
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy) {
				Engine.Activate(this, !was);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() {
			return gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() {
			return gameObject.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>() {
			return gameObject.GetComponentInParent<T>();
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// In Unity, enabled is a property, and changing it calls OnEnable or OnDisable. Here it is
		/// a plain field, so setting it triggers nothing.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		/// <summary>
		/// The first step runs at once; the routine stops when this behaviour is destroyed.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Engine.StartCoroutine(this, routine);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// World position = parent's position + parent's turn × (parent's scale × local position). Turns
	/// are about z only, as the scripts make them.
	/// </summary>
	public class Transform : Component, IEnumerable {
		public Vector3 localPosition, localEulerAngles, localScale = Vector3.one;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value); }
		}

		/// <summary>
		/// Keeps the world position.
		/// </summary>
		public void SetParent(Transform p) {
			// Unity's SetParent keeps world rotation and scale as well as position. This stub
			// keeps only the world position, so local angles and scale carry over unchanged.
			var pos = position;
			bool was = gameObject.activeInHierarchy;
			Link(p);
			position = pos;
			if (was != gameObject.activeInHierarchy) {
				Engine.Activate(gameObject, !was);
			}
		}

		internal void Link(Transform p) {
			parentTransform?.children.Remove(this);
			parentTransform = p;
			p?.children.Add(this);
		}

		Vector3 lossyScale {
			get { return parent == null ? localScale : Mul(parent.lossyScale, localScale); }
		}

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + Turn(Mul(parent.lossyScale, localPosition), parent.eulerAngles.z); }
			set {
				if (parent == null) {
					localPosition = value;
					return;
				}
				var s = parent.lossyScale;
				var d = Turn(value - parent.position, -parent.eulerAngles.z);
				localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
			}
		}

		public Vector3 eulerAngles {
			get { return parent == null ? localEulerAngles : parent.eulerAngles + localEulerAngles; }
			set { localEulerAngles = parent == null ? value : value - parent.eulerAngles; }
		}

		public Quaternion rotation {
			get { return Quaternion.Euler(eulerAngles); }
			set { eulerAngles = value.eulerAngles; }
		}

		static Vector3 Mul(Vector3 a, Vector3 b) {
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Turn(Vector3 v, float degrees) {
			double r = degrees * Math.PI / 180, cos = Math.Cos(r), sin = Math.Sin(r);
			return new Vector3((float)(v.x * cos - v.y * sin), (float)(v.x * sin + v.y * cos), v.z);
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}
	}

	public class RectTransform : Transform {
	}
}

/*
 * Drives one square grid room, five world units per cell, that the player drags to a new spot and
 * that locks onto neighbouring rooms. OnEndDrag sets a target and speed cap, and Update steers the
 * Rigidbody2D there with thrust scaled by size, then snaps it into place. On arrival, locked rooms
 * are re-aligned and FindLocks joins new neighbours whose facing sides both hold connections,
 * using one RelativeJoint2D listed in both rooms' roomLocks. FixLocks, FindLocks and CancelMove
 * walk this lock graph with a visited set. AddHull reads the connections, so it only gives the
 * right corners once all sides are added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Room : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler {
	/// <summary>
	/// The order sets the rotation: AddCorner turns each piece by its index times -90 degrees, so
	/// TopLeft is 0, TopRight -90, BottomRight -180 and BottomLeft -270.
	/// </summary>
	public enum Corner {
		TopLeft,
		TopRight,
		BottomRight,
		BottomLeft
	}
	public AudioClip warpSound;
	public ConnectLine connect;
	public GameObject connectPrefab;
	public Rigidbody2D body;

	/// <summary>
	/// A nonzero value means a move is under way; Update skips all steering while it is 0, and both
	/// arrival and CancelMove reset it.
	/// </summary>
	public float maxVelocity;
	public float currentVelocity;

	/// <summary>
	/// Multiplies the thrust; with the default 0 every force in Update is zero, so the room cannot
	/// move itself until size is set.
	/// </summary>
	public int size = 0;

	public Ship ship;

	/// <summary>
	/// Keyed by the exact unit vectors Vector2.left, right, up and down; adding a side that already
	/// exists throws, so callers check ContainsKey first.
	/// </summary>
	public Dictionary<Vector2, Connection> connections = new Dictionary<Vector2, Connection>();
	public Dictionary<GameObject, Corner> corners = new Dictionary<GameObject, Corner>();
	public List<Alien> aliens = new List<Alien>();

	public Vector3 targetPosition = Vector3.zero;
	public float thrustForce = 100;

	public Dictionary<Room, RelativeJoint2D> roomLocks = new Dictionary<Room, RelativeJoint2D>();

	/// <summary>
	/// Grid coordinates as passed to SetPos, not world units.
	/// </summary>
	public Vector2 lastSetPos = Vector2.zero;

	public void Awake() {
		body = GetComponent<Rigidbody2D>();
		// Rooms start kinematic, so physics leaves them alone until SetKinematic or Ship.SetFixed
		// changes it.
		body.isKinematic = true;
	}

	/// <summary>
	/// Stores the destination and speed cap; any nonzero maxVelocity makes Update start steering on
	/// the next frame.
	/// </summary>
	public void SetTargetVelocity(Vector2 target, float maxVelocity) {
		targetPosition = target;
		this.maxVelocity = maxVelocity;
	}

	public void SetKinematic(bool isKinematic) {
		body.isKinematic = isKinematic;
	}

	public void Update() {
		if (maxVelocity != 0) {
			currentVelocity = body.velocity.magnitude;
			Vector3 dir = targetPosition - transform.position;
			// Within 0.2 units the room snaps exactly onto the target. FixLocks first pulls
			// already locked rooms along, FindLocks may add joints and move new partners, and the
			// second FixLocks aligns the whole group, new members included.
			if (dir.magnitude < 0.2f) {
				transform.position = targetPosition;
				maxVelocity = 0;
				body.velocity = Vector2.zero;
				FixLocks();
				if (connect != null) {
					connect.gameObject.SetActive(false);
				}
				FindLocks();
				FixLocks();
			}
			else if (body.velocity.magnitude <= maxVelocity) {
				// Subtracting twice the velocity acts as braking. With the target 10 units right:
				// at speed 4 right the force is 10-8=2, so it keeps pushing; at 6 it is -2, so it
				// brakes. Only the direction is used, because it is normalized.
				Vector2 force = (Vector2)dir - body.velocity * 2;
				body.AddForce((force).normalized * thrustForce * size);
			}
			else if (body.velocity.magnitude > maxVelocity) {
				// Over the speed cap, full thrust is applied straight against the motion.
				Vector2 force = -body.velocity;
				body.AddForce((force).normalized * thrustForce * size);
			}
		}
		// The main room's child Light fades up to 2 while hovered and down to 0 otherwise, at 10
		// units per second.
		if (ShipType.inst.mainRoom == this) { 
			var l = GetComponentInChildren<Light>();
			if (isHovered && l.intensity < 2) {
				l.intensity += Time.deltaTime * 10;
			}
			if (!isHovered && l.intensity > 0) {
				l.intensity -= Time.deltaTime * 10;
			}
		}
	}

	public bool IsKindaEqual(Vector2 v1, Vector2 v2) {
		if (v1 == v2)
			return true;
		// A squared distance under 0.0001 means the points are within 0.01 units.
		if ((v1 - v2).sqrMagnitude < 0.0001f) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The joint lives on the GameObject of the room that created the lock. Its linearOffset points
	/// from that room to the other. The owner places the other room at position plus offset; the
	/// non-owner uses minus. Owner at (0,0) with offset (5,0) puts the partner at (5,0). The done set
	/// stops the recursion when locks form a cycle, because every lock is listed in both rooms.
	/// </summary>
	public void FixLocks(HashSet<Room> done = null) {
		done = done ?? new HashSet<Room>();
		if (!done.Add(this))
			return;
		foreach (var lockP in roomLocks) {
			Vector2 myLinearOffset = (Vector2)transform.position - (Vector2)lockP.Key.transform.position;
			if (lockP.Value.gameObject == gameObject && ! IsKindaEqual(myLinearOffset, lockP.Value.linearOffset)) {
				lockP.Key.transform.position = (Vector2)transform.position + lockP.Value.linearOffset;
			}
			else if (lockP.Value.gameObject != gameObject && ! IsKindaEqual(myLinearOffset, -lockP.Value.linearOffset)) {
				lockP.Key.transform.position = (Vector2)transform.position - lockP.Value.linearOffset;
			}
			// The partner's velocity is cleared whether or not it moved. The recursion then starts
			// from the partner, so its own locks are aligned to its new spot.
			lockP.Key.body.velocity = Vector2.zero;
			lockP.Key.FixLocks(done);
		}
	}

	public bool Near(Vector3 v1, Vector3 v2) {
		// Same 0.2 unit tolerance as the arrival snap in Update.
		return (v1 - v2).magnitude < 0.2f;
	}

	public void FindLocks(bool recursive = true, HashSet<Room> done = null) {
		done = done ?? new HashSet<Room>();
		if (!done.Add(this))
			return;

		foreach (var s in ShipType.inst.ships) {
			foreach (var r in s.rooms) {
				// An adjacent cell is 5 units away and a diagonal one about 7.07, so this skips
				// diagonals and anything farther before the side checks.
				if ((r.transform.position - transform.position).magnitude > 7) {
					continue;
				}
				if (roomLocks.ContainsKey(r))
					continue;
				// Rooms of any ship are checked, this room's own ship included. A lock needs this
				// side's connection, the opposite side's connection on the other room, and the
				// other room one cell away. For example, this room at (0,0) and one at (-5,0.1)
				// that has a right side give AddLock(r, left).
				if (connections.ContainsKey(Vector2.left) && Near(r.transform.position, transform.position + Vector3.left * 5) && r.connections.ContainsKey(Vector2.right)) {
					AddLock(r, Vector2.left);
				}
				if (connections.ContainsKey(Vector2.right) && Near(r.transform.position, transform.position + Vector3.right * 5) && r.connections.ContainsKey(Vector2.left)) {
					AddLock(r, Vector2.right);
				}
				if (connections.ContainsKey(Vector2.up) && Near(r.transform.position, transform.position + Vector3.up * 5) && r.connections.ContainsKey(Vector2.down)) {
					AddLock(r, Vector2.up);
				}
				if (connections.ContainsKey(Vector2.down) && Near(r.transform.position, transform.position + Vector3.down * 5) && r.connections.ContainsKey(Vector2.up)) {
					AddLock(r, Vector2.down);
				}
			}
		}

		// Recursion spreads lock discovery through the whole locked group. The done set stops
		// cycles.
		if (recursive) {
			foreach (var r in roomLocks.Keys) {
				r.FindLocks(true, done);
			}
		}
	}

	protected bool makingOpen;

	/// <summary>
	/// This opens doorways on both sides of every room in the same ship that sits one cell away,
	/// where both facing sides are still free.
	/// </summary>
	public void MakeOpen(bool recursive = true) {
		// Stops re-entry while the loop runs. Each AddConnection below calls FindLocks, so newly
		// opened doorways can lock rooms at once.
		if (makingOpen)
			return;
		makingOpen = true;

		foreach (var r in ship.rooms) {
			if (!connections.ContainsKey(Vector2.left) && !r.connections.ContainsKey(Vector2.right) && Near(r.transform.position, transform.position + Vector3.left * 5)) {
				// MakeOpenConnection is called once per side, so the two rooms get separate
				// connection objects.
				AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.left);
				r.AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.right);
			}
			if (!connections.ContainsKey(Vector2.right) && !r.connections.ContainsKey(Vector2.left) && Near(r.transform.position, transform.position + Vector3.right * 5)) {
				AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.right);
				r.AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.left);
			}
			if (!connections.ContainsKey(Vector2.up) && !r.connections.ContainsKey(Vector2.down) && Near(r.transform.position, transform.position + Vector3.up * 5)) {
				AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.up);
				r.AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.down);
			}
			if (!connections.ContainsKey(Vector2.down) && !r.connections.ContainsKey(Vector2.up) && Near(r.transform.position, transform.position + Vector3.down * 5)) {
				AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.down);
				r.AddConnection(ShipType.inst.MakeOpenConnection(), Vector3.up);
			}
		}
		makingOpen = false;
	}

	/// <summary>
	/// Checking both dictionaries means a pair of rooms is never joined twice, whichever room tries
	/// first.
	/// </summary>
	public void AddLock(Room r, Vector2 dir) {
		if (!roomLocks.ContainsKey(r) && !r.roomLocks.ContainsKey(this)) {
			var rl = gameObject.AddComponent<RelativeJoint2D>();
			rl.linearOffset = dir * 5;
			rl.maxForce = 1e7f;
			// The partner is moved to exactly one cell away in dir before the body is attached, so
			// the joint sees positions that already match the one-cell spacing.
			r.transform.position = (Vector2)transform.position + dir * 5;
			rl.connectedBody = r.body;
			rl.autoConfigureOffset = true;
			rl.enableCollision = false;
			roomLocks.Add(r, rl);
			r.roomLocks.Add(this, rl);

			// Fixedness spreads: if either ship is fixed, this room's ship is fixed, and SetFixed
			// then follows locks into other ships.
			if (r.ship.isFixed || ship.isFixed) {
				ship.SetFixed(true);
			}
			// FindLocks calls this only after checking that both facing sides exist, so these
			// lookups find their entries.
			if (connections[dir] is Airlock) {
				(connections[dir] as Airlock).PlayLock();
				StartCoroutine(WaitAndOpenDoor(connections[dir] as Airlock, 1.0f));
			}
			if (r.connections[dir * -1] is Airlock) {
				(r.connections[dir * -1] as Airlock).PlayLock();
				StartCoroutine(WaitAndOpenDoor(r.connections[dir * -1] as Airlock, 1.0f));
			}
		}
	}

	/// <summary>
	/// Runs as a coroutine on this room, so disabling or destroying the room stops the pending door
	/// opening.
	/// </summary>
	public IEnumerator WaitAndOpenDoor(Airlock a, float seconds) {
		yield return new WaitForSeconds(seconds);
		a.SetDoor(true, true);
	}

	/// <summary>
	/// The piece is centred on the room and rotated by its corner; a piece drawn for the top-left
	/// is turned to serve all four corners.
	/// </summary>
	public void AddCorner(GameObject c, Corner corner) {
		if (c == null)
			return;
		c.transform.parent = transform;
		c.transform.localPosition = new Vector2(0, 0);
		c.transform.localEulerAngles = new Vector3(0, 0, (int)corner * -90);
	}

	public void AddNewCorners(GameObject topLeft, GameObject topRight, GameObject bottomRight, GameObject bottomLeft) {
		if (topLeft != null) {
			AddCorner(Instantiate(topLeft), Corner.TopLeft);
		}
		if (topRight != null) {
			AddCorner(Instantiate(topRight), Corner.TopRight);
		}
		if (bottomRight != null) {
			AddCorner(Instantiate(bottomRight), Corner.BottomRight);
		}
		if (bottomLeft != null) {
			AddCorner(Instantiate(bottomLeft), Corner.BottomLeft);
		}
	}

	public void SetPos(float x, float y, bool doLock = true) {
		// Grid to world: SetPos(2,-1) puts the room at (10,-5) and records (2,-1).
		transform.position = new Vector2(x * 5, y * 5);
		lastSetPos = new Vector2(x, y);
		if (doLock)
			FindLocks();
	}

	public void SetPos(Vector2 vec, bool doLock = true) {
		SetPos(vec.x, vec.y, doLock);
	}

	public Vector2 GetPos() {
		Vector3 p = transform.position;
		// Inverse of SetPos: (9.1,-4.8) gives (2,-1). Mathf.RoundToInt rounds halves to even, so
		// 12.5/5=2.5 gives 2.
		return new Vector2(Mathf.RoundToInt( p.x / 5), Mathf.RoundToInt( p.y / 5));
	}

	/// <summary>
	/// Each added connection runs a full recursive FindLocks, so a new doorway can lock the room to
	/// a neighbour at once.
	/// </summary>
	public void AddConnection(Connection w, Vector2 dir) {
		w.transform.parent = transform;
		w.SetRoom(this, dir);
		connections.Add(dir, w);
		FindLocks();
	}

	/// <summary>
	/// Fills only the free sides and keeps the existing ones.
	/// </summary>
	public void AddOpenConnections(GameObject prefab) {
		if (!connections.ContainsKey(Vector2.left)) {
			AddConnection(Instantiate(prefab).GetComponent<Connection>(), Vector2.left);
		}
		if (!connections.ContainsKey(Vector2.right)) {
			AddConnection(Instantiate(prefab).GetComponent<Connection>(), Vector2.right);
		}
		if (!connections.ContainsKey(Vector2.up)) {
			AddConnection(Instantiate(prefab).GetComponent<Connection>(), Vector2.up);
		}
		if (!connections.ContainsKey(Vector2.down)) {
			AddConnection(Instantiate(prefab).GetComponent<Connection>(), Vector2.down);
		}
	}
	
	public void AddAlien(Alien a) {
		// The alien is removed from its old room and that room's ship list first, so it stays
		// listed in exactly one room and one ship.
		if (a.room != null) {
			a.room.aliens.Remove(a);
			a.room.ship.aliens.Remove(a);
		}
		a.transform.parent = transform;
		aliens.Add(a);
		a.room = this;
		a.ship = a.room.ship;
		a.transform.localPosition = new Vector3(0, 0, 0);
		a.GetComponent<Rigidbody2D>().AddRelativeForce(UnityEngine.Random.insideUnitCircle);
		// The friction joint is tied to this room's body, so the alien is held against the room
		// and moves with it.
		if (a.GetComponentInChildren<FrictionJoint2D>()) {
			a.GetComponentInChildren<FrictionJoint2D>().connectedBody = body;
		}
		ship.aliens.Add(a);
	}

	#region Event Methods

	public void OnPointerClick(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left)
			return;

		// A left click on the main room asks ShipType for a new ship; any left click also stops
		// this room and its locked group.
		if (ShipType.inst.mainRoom == this) {
			ShipType.inst.GenerateShip();
		}
		CancelMove();
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		// The connect line is made once, parented under roomRoot, and reused on later drags. It
		// turns translucent red when the ship is fixed.
		if (!connect) {
			connect = Instantiate(connectPrefab).GetComponent<ConnectLine>();
			connect.transform.SetParent(ShipType.inst.roomRoot.transform);
			connect.startTrans = transform;
		}
		connect.gameObject.SetActive(true);
		if (ship.isFixed) {
			connect.SetColor(new Color(1, 0, 0, 0.3f));
		}
	}

	/// <summary>
	/// The stopped set ends the recursion through mutual locks.
	/// </summary>
	public void CancelMove(HashSet<Room> stopped = null) {
		stopped = stopped ?? new HashSet<Room>();
		if (!stopped.Add(this))
			return;
		if (connect != null) {
			connect.gameObject.SetActive(false);
		}
		maxVelocity = 0;
		foreach (var w in roomLocks.Keys) {
			w.CancelMove(stopped);
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		// The locked group is stopped before a new target is chosen.
		CancelMove();
		Room targetRoom = null;
		if (eventData.pointerCurrentRaycast.isValid) {
			targetRoom = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<Room>();
		}
		Vector3 pointerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		// The pointer is snapped to the nearest cell centre: (12.6,-3) gives (15,-5), whose
		// fixedRooms key is (3,-1).
		connect.endPos = new Vector3(Mathf.RoundToInt(pointerPos.x / 5) * 5, Mathf.RoundToInt(pointerPos.y / 5) * 5);

		if (targetRoom == null) {
			ShipType.inst.fixedRooms.TryGetValue((Vector2)(connect.endPos / 5), out targetRoom);
		}
		if (!body.isKinematic) {
			// The room moves only when it is non-kinematic and the target cell is empty, is this
			// room, or belongs to a ship that is not fixed. The target is the end sprite's
			// position, not endPos itself.
			if (targetRoom == null || targetRoom == this || !targetRoom.ship.isFixed) {
				connect.gameObject.SetActive(true);
				targetPosition = connect.endSprite.transform.position;
				maxVelocity = 50;
			}
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		if (connect != null) {
			Room targetRoom = null;
			if (eventData.pointerCurrentRaycast.isValid) {
				targetRoom = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<Room>();
			}
			Vector3 pointerPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			connect.endPos = new Vector3(Mathf.RoundToInt(pointerPos.x / 5) * 5, Mathf.RoundToInt(pointerPos.y / 5) * 5);

			if (targetRoom == null) {
				ShipType.inst.fixedRooms.TryGetValue((Vector2)(connect.endPos / 5), out targetRoom);
			}

			// Red marks a drop that OnEndDrag would refuse: a kinematic room, or a cell taken by
			// another room of a fixed ship.
			if (body.isKinematic || (targetRoom != null && targetRoom != this && targetRoom.ship.isFixed)) {
				connect.SetColor(new Color(1, 0, 0, 0.3f));
			}
			else {
				connect.SetColor(connect.defaultColor);
			}
		}
	}

	public void AddCornerInst(GameObject prefab, Corner corner) {
		AddCorner(Instantiate(prefab), corner);
	}

	/// <summary>
	/// Each corner's prefab depends on its two adjacent sides: both connected gives noCornerPrefab,
	/// neither gives hullTypePrefab. The single-side cases rotate with the piece. Up alone at
	/// TopLeft maps to right alone at TopRight, down at BottomRight and left at BottomLeft, and
	/// each of these gets sideCornerPrefab.
	/// </summary>
	public void AddHull(GameObject hullTypePrefab) {
		if (connections.ContainsKey(Vector2.up) && connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.noCornerPrefab, Corner.TopLeft);
		} else if (connections.ContainsKey(Vector2.up) && !connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.sideCornerPrefab, Corner.TopLeft);
		} else if (!connections.ContainsKey(Vector2.up) && connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.topCornerPrefab, Corner.TopLeft);
		} else {
			AddCornerInst(hullTypePrefab, Corner.TopLeft);
		}

		if (connections.ContainsKey(Vector2.up) && connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.noCornerPrefab, Corner.TopRight);
		} else if (!connections.ContainsKey(Vector2.up) && connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.sideCornerPrefab, Corner.TopRight);
		} else if (connections.ContainsKey(Vector2.up) && !connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.topCornerPrefab, Corner.TopRight);
		} else {
			AddCornerInst(hullTypePrefab, Corner.TopRight);
		}

		if (connections.ContainsKey(Vector2.down) && connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.noCornerPrefab, Corner.BottomRight);
		} else if (connections.ContainsKey(Vector2.down) && !connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.sideCornerPrefab, Corner.BottomRight);
		} else if (!connections.ContainsKey(Vector2.down) && connections.ContainsKey(Vector2.right)) {
			AddCornerInst(ShipType.inst.topCornerPrefab, Corner.BottomRight);
		} else {
			AddCornerInst(hullTypePrefab, Corner.BottomRight);
		}

		if (connections.ContainsKey(Vector2.down) && connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.noCornerPrefab, Corner.BottomLeft);
		} else if (!connections.ContainsKey(Vector2.down) && connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.sideCornerPrefab, Corner.BottomLeft);
		} else if (connections.ContainsKey(Vector2.down) && !connections.ContainsKey(Vector2.left)) {
			AddCornerInst(ShipType.inst.topCornerPrefab, Corner.BottomLeft);
		} else {
			AddCornerInst(hullTypePrefab, Corner.BottomLeft);
		}
	}

	public void SetColor(Color color) {
		// Tints every child sprite except those on an Alien object, so aliens keep their own
		// colour.
		foreach (var p in GetComponentsInChildren<SpriteRenderer>()) {
			if (p.GetComponent<Alien>() == null)
				p.color = color;
		}
	}

	public bool isHovered;
	public Color defaultColor;

	public void OnPointerEnter(PointerEventData eventData) {
		// The shared life support hint follows the hovered ship unless that ship already has a
		// permanent hint; it is given the ship's first room.
		if (ship.permaHint == null) {
			ShipType.inst.lifeSupportHint.ship = ship;
			ShipType.inst.lifeSupportHint.room = ship.rooms[0];
		}
		isHovered = true;
		ship.isHovered = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		// The hint is cleared only if it still points at this ship.
		if (ShipType.inst.lifeSupportHint.ship == ship)
			ShipType.inst.lifeSupportHint.ship = null;
		isHovered = false;
		ship.isHovered = false;
	}

	#endregion
}

/*
 * Acts as the game-wide manager, reached through the static inst that Awake sets. It builds ships
 * from room, corner and connection prefabs. It hand-builds the base station and randomly generates
 * other ships. It also gives each ship a pointer and registers every alien it makes as a soul.
 * Each frame Update recounts soul and ship stats and spawns ships on a randomised timer. Start
 * collects the Mission children, calls Clear, then starts the first mission. Missions run as
 * coroutines and call NextMission to move on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ShipType : MonoBehaviour {

	#region Prefabs

	public GameObject wallPrefab;
	public GameObject cornerPrefab, roundCornerPrefab, straightCornerPrefab, topCornerPrefab, sideCornerPrefab, noCornerPrefab;
	public GameObject airlockPrefab;
	public GameObject openConnectionPrefab;
	public GameObject roomPrefab;
	public GameObject alienPrefab, alienAiPrefab, selfPrefab;
	public GameObject pointerPrefab;
	public GameObject warpPrefab, windowPrefab; 

	#endregion

	#region Attributes ------------------------------------------------

	public GameObject roomRoot;
	public GameObject shipPointerRoot;
	public LifeSupportHint lifeSupportHint;

	public int missionNr;

	public Mission mission;
	public Room mainRoom;
	public Ship sanctuaryStation;

	public GameObject lifeHintPrefab;
	public GameObject lifeHintRoot;

	public Canvas mainCanvas;
	public Alien selfAvatar;

	public List<Mission> missions = new List<Mission>();

	#endregion

	#region Public fields

	public static ShipType inst;
	public float lastWarp;
	public float inbetweenWarp = 10;

	public Dictionary<Vector2, Room> fixedRooms = new Dictionary<Vector2, Room>();

	public int maxShips = 1000;

	public List<GameObject> cornerStyles = new List<GameObject>();

	// Stats
	public List<Ship> ships = new List<Ship>();
	public float nextWarp;
	public int activeShips;
	public int maxActiveShips;
	public int inNeedSouls;
	public int savedSouls;
	public int lostSouls;
	public int totalSouls;
	public List<Alien> souls = new List<Alien>();
	public float lifeSupportDanger;

	public SkyCamera skyCamera;

	#endregion

	#region Protected fields

	protected int shipCount;

	#endregion

	#region Unity functions

	public void Awake() {
		inst = this;
	}

	public void Update() {
		// Fixed ships, the base and presumably rescued ships, are not counted as active. Souls
		// aboard a fixed ship count as saved, and dead ones count as lost.
		activeShips = ships.Count(x => !x.isFixed);
		inNeedSouls = souls.Count(x => x.isAlive && !x.ship.isFixed);
		savedSouls = souls.Count(x => x.isAlive && x.ship.isFixed);
		lostSouls = souls.Count(x => !x.isAlive);

		if (activeShips < maxActiveShips && ships.Count() < maxShips) {
			if (Time.time > nextWarp) {
				GenerateShip();
				lastWarp = Time.time;
				nextWarp = Time.time + NormalDist(0, inbetweenWarp);
			}
		}
		else {
			// While either limit is reached, the deadline keeps sliding forward. Once room frees
			// up, a full new delay must pass before the next spawn. With inbetweenWarp at 10 that
			// delay averages 5 seconds.
			nextWarp = Time.time + NormalDist(0, inbetweenWarp);
		}
	}

	public void Start() {
		cornerStyles.Add(roundCornerPrefab);
		cornerStyles.Add(straightCornerPrefab);
		cornerStyles.Add(cornerPrefab);

		missions.AddRange(GetComponentsInChildren<Mission>());
		Clear();
		NextMission();
	}

	#endregion

	/// <summary>
	/// missionNr is 1-based and wraps to 1 after the last mission. With no missions it becomes 1,
	/// the bounds check fails and nothing runs.
	/// </summary>
	public void NextMission() {
		if (mission != null) {
			mission.End();
		}
		missionNr++;
		if (missionNr > missions.Count) {
			missionNr = 1;
		}
		if (missions.Count >= missionNr) {
			mission = missions[missionNr - 1];
			StartCoroutine(mission.Run());
		}
	}

	public void Clear() {
		ships.Clear();
		souls.Clear();

		fixedRooms.Clear();
		lastWarp = 0;
		nextWarp = 0;
		inbetweenWarp = 10;
		maxActiveShips = 0;
		selfAvatar = null;
		sanctuaryStation = null;
		mainRoom = null;

		foreach (Transform child in roomRoot.transform) {
			Destroy(child.gameObject);
		}
		foreach (Transform child in shipPointerRoot.transform) {
			Destroy(child.gameObject);
		}
	}

	public GameObject MakeWindow() {
		var g = Instantiate(windowPrefab);
		g.transform.SetParent(mainCanvas.transform);
		return g;
	}

	/// <summary>
	/// Builds a 3x3 block of rooms centred on (0,0). The centre room has four airlocks and holds
	/// the player avatar. Each ring room has airlocks on its outer sides and open connections
	/// inward.
	/// </summary>
	public void MakeBase() {
		Room r;
		Ship s = MakeShip("Base");
		sanctuaryStation = s;

		r = MakeRoom(roundCornerPrefab, s);
		r.SetPos(0, 0);
		r.AddNewCorners(noCornerPrefab, noCornerPrefab, noCornerPrefab, noCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.up);
		r.AddConnection(MakeAirlock(), Vector2.down);
		r.AddConnection(MakeAirlock(), Vector2.left);
		r.AddConnection(MakeAirlock(), Vector2.right);

		selfAvatar = Instantiate(selfPrefab).GetComponent<Alien>();
		selfAvatar.GetComponent<Rigidbody2D>().isKinematic = true;
		r.AddAlien(selfAvatar);

		mainRoom = r;

		r = MakeRoom(null, s);
		r.SetPos(-1, 1);
		r.AddNewCorners(roundCornerPrefab, sideCornerPrefab, noCornerPrefab, topCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.up);
		r.AddConnection(MakeAirlock(), Vector2.left);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(0, 1);
		r.AddNewCorners(topCornerPrefab, sideCornerPrefab, noCornerPrefab, noCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.up);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(1, 1);
		r.AddNewCorners(topCornerPrefab, roundCornerPrefab, sideCornerPrefab, noCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.up);
		r.AddConnection(MakeAirlock(), Vector2.right);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(1, 0);
		r.AddNewCorners(noCornerPrefab, topCornerPrefab, sideCornerPrefab, noCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.right);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(1, -1);
		r.AddNewCorners(noCornerPrefab, topCornerPrefab, roundCornerPrefab, sideCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.right);
		r.AddConnection(MakeAirlock(), Vector2.down);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(0, -1);
		r.AddNewCorners(noCornerPrefab, noCornerPrefab, topCornerPrefab, sideCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.down);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(-1, -1);
		r.AddNewCorners(sideCornerPrefab, noCornerPrefab, topCornerPrefab, roundCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.left);
		r.AddConnection(MakeAirlock(), Vector2.down);
		r.AddOpenConnections(openConnectionPrefab);

		r = MakeRoom(null, s);
		r.SetPos(-1, 0);
		r.AddNewCorners(sideCornerPrefab, noCornerPrefab, noCornerPrefab, topCornerPrefab);
		r.AddConnection(MakeAirlock(), Vector2.left);
		r.AddOpenConnections(openConnectionPrefab);

		// Close environment and add colors
		mainRoom.FindLocks();
		// Locks are found before the station is marked fixed. Then the centre room's airlocks are
		// shut.
		sanctuaryStation.SetFixed(true);
		foreach (var c in mainRoom.connections.Values) {
			if (c is Airlock) {
				(c as Airlock).CloseDoor();
			}
		}

		var color = selfAvatar.GetComponent<SpriteRenderer>().color;
		// Multiplying a Color scales alpha too, so alpha is reset to 1 after brightening.
		color *= 1.6f;
		color.a = 1;
		sanctuaryStation.SetColor(color);
		foreach (Room _r in s.GetComponentsInChildren<Room>()) {
			_r.SetColor(color);
		}

		var warpIn = Instantiate(warpPrefab);
		warpIn.transform.position = mainRoom.transform.position;
		mainRoom.GetComponentInChildren<AudioSource>().PlayOneShot(mainRoom.warpSound);
	}

	/// <summary>
	/// With no ship given, a new one is made. Passing a null corner prefab adds no corners, leaving
	/// the caller to add them, as MakeBase does.
	/// </summary>
	public Room MakeRoom(GameObject cornerPrefab, Ship ship = null) {
		if (ship == null) {
			ship = MakeShip("Ship " + (ships.Count + 1));
		}
		var room = Instantiate(roomPrefab).GetComponent<Room>();
		ship.AddRoom(room);
		if (cornerPrefab != null) {
			room.AddCorner(Instantiate(cornerPrefab), Room.Corner.TopLeft);
			room.AddCorner(Instantiate(cornerPrefab), Room.Corner.TopRight);
			room.AddCorner(Instantiate(cornerPrefab), Room.Corner.BottomLeft);
			room.AddCorner(Instantiate(cornerPrefab), Room.Corner.BottomRight);
		}

		return room;
	}

	public Connection MakeOpenConnection() {
		return Instantiate(openConnectionPrefab).GetComponent<Connection>();
	}

	public Airlock MakeAirlock() {
		return Instantiate(airlockPrefab).GetComponent<Airlock>();
	}

	/// <summary>
	/// Every ship is registered in ships and gets its own pointer under shipPointerRoot, which
	/// Clear destroys.
	/// </summary>
	public Ship MakeShip(string name) {
		var go = new GameObject(name);
		go.transform.parent = roomRoot.transform;
		var s = go.AddComponent<Ship>();
		ships.Add(s);

		var pointer = Instantiate(pointerPrefab).GetComponent<ShipPointer>();
		pointer.ship = s;
		pointer.transform.SetParent(shipPointerRoot.transform);
		s.pointer = pointer;

		return s;
	}

	/// <summary>
	/// Every alien made here is added to souls, so it counts in the stats Update computes.
	/// </summary>
	public Alien MakeAlien(Color c, GameObject prefab = null, float size = 0.8f) {
		if (prefab == null) {
			prefab = alienPrefab;
		}
		var a = Instantiate(prefab).GetComponent<Alien>();
		a.SetColor(c);
		a.transform.localScale = Vector3.one * size;
		souls.Add(a);
		return a;
	}

	public Room GenerateShip() {
		if (ships.Count > maxShips - 1) {
			return null;
		}
		// Captured before any new room exists, so the overlap test below checks only rooms that
		// were already placed.
		var otherRooms = roomRoot.GetComponentsInChildren<Room>();

		// Find dimensions
		int size = NormalDist(-1, 7);
		if (size <= 0) {
			size = 1;
		}

		shipCount++;
		int dir = Random.Range(0, 4);
		var rooms = new List<Room>();
		var directions = new List<Vector2> {
			Vector2.right,
			Vector2.down,
			Vector2.left,
			Vector2.up
		};

		// Create new ship
		Ship newShip = MakeShip("Ship" + shipCount);

		// Create rooms for new ship
		for (int i = 0; i < size; i++) {
			var room = MakeRoom(null, newShip);
			room.size = size;

			// Set position
			if (i == 0) {
				// First room
				rooms.Add(room);
				// Rooms are laid out around the temporary origin (100,100) and shifted to their
				// final place later.
				room.SetPos(100, 100);
				room.MakeOpen();
			}
			else {
				while (true) {
					var rand = rooms[Random.Range(0, rooms.Count)];
					// Pick random direction
					for (int i2 = 0; i2 < 4; i2++) {
						// Starting from the random offset dir, the room takes the first side of
						// the chosen room that has no connection. If all four sides are taken, the
						// while loop picks another room.
						if (!rand.connections.ContainsKey(directions[(i2 + dir) % 4])) { // Check if connection exists
							room.SetPos(rand.GetPos() + directions[(i2 + dir) % 4]);
							room.MakeOpen();
							rooms.Add(room);
							break;
						}
					}
					// Check if a valid direction was found
					if (rooms.Contains(room)) {
						break;
					}
				}
			}
		}

		// Set room hull textures
		if (Random.Range(0, 2) == 0) {
			// Set new corner for all rooms in a ship
			var style = Random.Range(0, cornerStyles.Count);
			foreach (Room r in rooms) {
				r.AddHull(cornerStyles[style]);
			}
		}
		else {
			// Set new random corner for each room
			foreach (Room r in rooms) {
				var style = Random.Range(0, cornerStyles.Count);
				r.AddHull(cornerStyles[style]);
			}
		}

		// Create connections
		var added = 0;
		// Each free side gets an airlock with a 50% chance. The whole pass repeats until at least
		// one airlock is added.
		while (added == 0) {
			foreach (Room r in rooms) {
				for (int i = 0; i < 4; i++) {
					if (!r.connections.ContainsKey(directions[i]) &&
						Random.Range(0, 2) == 0) {
						added++;
						r.AddConnection(MakeAirlock(), directions[i]);
					}
				}
			}
		}

		// Calculate the size of the new ship
		var min = Vector2.zero;
		var max = Vector2.zero;
		foreach (Room r in rooms) {
			// Positions are taken relative to the layout origin. Min and max start at zero, so the
			// first room is always inside the box.
			min = Vector2.Min(min, r.lastSetPos - new Vector2(100, 100));
			max = Vector2.Max(max, r.lastSetPos - new Vector2(100, 100));
		}
		// Each padding value is a rounded average of draws from 2 to 4.
		min -= new Vector2(NormalDist(2, 5), NormalDist(2, 5));
		max += new Vector2(NormalDist(2, 5), NormalDist(2, 5));
		var newShipSize = new Rect(min, max - min);

		// Find a place for the new ship
		var shipPos = Vector2.zero;
		bool found = false;
		while (!found) {
			// Random walk in steps from -8 to 7 per axis. Positions within 3 units of the origin,
			// where the base sits, are skipped. A spot is accepted once no existing room falls
			// inside the padded box moved there.
			shipPos += new Vector2(Random.Range(-8, 8), Random.Range(-8, 8));
			if (shipPos.magnitude < 3) {
				continue;
			}
			found = true;
			foreach (var other in otherRooms) {
				if (newShipSize.Contains(other.GetPos() - shipPos)) {
					found = false;
					break;
				}
			}
		}

		// Place the new ship
		foreach (var r in rooms) {
			// Move all new rooms from the center to the new position
			r.SetPos(r.lastSetPos - new Vector2(100, 100) + shipPos);
		}

		// Add souls
		int totalSouls = NormalDist(1, size * 5);
		var color = new Color(Random.Range(0.2f, 1.4f), Random.Range(0.2f, 1.4f), Random.Range(0.2f, 1.4f));
		newShip.SetColor(color);
		var alienSize = NormalDist(0.6f, 1.2f);
		var alienType = Random.value < 0.7f ? alienPrefab : alienAiPrefab;
		foreach (var r in rooms) {
			r.FindLocks(false);
			r.SetKinematic(false);
			// The per-room limit is redrawn by NormalDist on every check. Filling stops early once
			// the ship's total runs out.
			for (int i = 0; i < NormalDist(0, 7) && totalSouls > 0; i++) {
				totalSouls--;
				r.AddAlien(MakeAlien(color, alienType, alienSize));
			}
		}

		// Set life support of new ship
		if (Random.value < lifeSupportDanger) {
			newShip.lifeSupportGen = NormalDist(0, newShip.aliens.Count);
			newShip.lifeSupport = NormalDist(newShip.aliens.Count*10, newShip.aliens.Count*50);
		}
		else {
			newShip.lifeSupportGen = newShip.aliens.Count + 5;
			newShip.lifeSupport = 100;
		}

		// Instantiate warp visual
		var warpIn = Instantiate(warpPrefab);
		warpIn.transform.position = rooms[0].transform.position;
		rooms[0].GetComponentInChildren<AudioSource>().PlayOneShot(rooms[0].warpSound);

		return rooms[0];
	}

	public LifeSupportHint MakeLifeSecondsLeft(Ship s) {
		var hint = Instantiate(lifeHintPrefab).GetComponent<LifeSupportHint>();
		hint.transform.SetParent(lifeHintRoot.transform);
		hint.ship = s;
		// A null ship gives a hint with no room.
		hint.room = (s != null) ? s.rooms[0] : null;
		return hint;
	}

	/// <summary>
	/// Averages three uniform draws, so results cluster around the midpoint of the range.
	/// </summary>
	public float NormalDist(float min, float max) {
		return (Random.Range(min, max) + Random.Range(min, max) + Random.Range(min, max)) / 3f;
	}

	/// <summary>
	/// The max is exclusive and the mean is rounded. For example, NormalDist(0, 7) might draw 2, 5
	/// and 6, giving 13/3 = 4.33, which rounds to 4.
	/// </summary>
	public int NormalDist(int min, int max) {
		return Mathf.RoundToInt((Random.Range(min, max) + Random.Range(min, max) + Random.Range(min, max)) / 3f);
	}
}

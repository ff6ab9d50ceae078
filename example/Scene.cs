/*
 * Assembles the game's scene from code and returns the references Player reads. Build first resets
 * the engine. It then creates an inactive Prefabs root holding every prefab, the tagged
 * orthographic main camera, the sky camera, and a canvas with hints, two inactive counters and
 * eight inactive windows. Last comes a Game object whose ShipType and three mission children get
 * their fields wired to these objects. The static helpers create named objects, attach placeholder
 * sprites and build aliens and hints the same way each time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the scene that the Unity player would load: the prefabs under an inactive root, the
/// cameras, the UI and the game, wired as the scripts' public fields name them. Art and sound are
/// named blank placeholders.
/// </summary>
public class Scene {
	public ShipType game;
	public Camera mainCamera, skyCamera;
	public StartMenuMission startMenu;
	public LifeSupportHint hoverHint;
	public SoulCounter soulCounter;
	public PartyShipCounter partyCounter;
	/// <summary>
	/// All eight windows in creation order. Window looks them up by name, and Player's Close picks
	/// among the active ones.
	/// </summary>
	public List<GameObject> windows = new List<GameObject>();

	public static Scene Build() {
		// Reset must come first. It clears the engine's component, destroy and coroutine lists,
		// time, input and recorded sounds, so objects from an earlier Build stop running.
		Engine.Reset();
		var s = new Scene();
		// Inactive root: every prefab under it is inactive in the hierarchy, so none of their
		// scripts receive Start or Update.
		var prefabs = Make("Prefabs", null, false);

		var line = Make("Connect Line", prefabs);
		var connectLine = line.AddComponent<ConnectLine>();
		connectLine.lineRenderer = Make("Line", line).AddComponent<LineRenderer>();
		connectLine.beginSprite = Sprite(Make("Begin", line), "line end");
		connectLine.endSprite = Sprite(Make("End", line), "line end");
		connectLine.defaultColor = new Color(1, 1, 1, 0.5f);
		connectLine.endDist = 1.3f;

		var room = Make("Room", prefabs);
		room.AddComponent<Rigidbody2D>();
		var roomScript = room.AddComponent<Room>();
		// Clips and sprites are bare objects carrying only a name, which is what Show prints for
		// sounds.
		roomScript.warpSound = new AudioClip { name = "warp" };
		roomScript.connectPrefab = line;
		Sprite(room, "room");
		room.AddComponent<AudioSource>();
		Make("Glow", room).AddComponent<Light>().intensity = 0;

		var airlock = Make("Airlock", prefabs);
		Sprite(airlock, "airlock");
		airlock.AddComponent<AudioSource>();
		var airlockScript = airlock.AddComponent<Airlock>();
		airlockScript.door = Make("Door", airlock);
		Sprite(airlockScript.door, "door");
		// The door is a child of the airlock, so it is destroyed along with it.
		airlockScript.door.AddComponent<Door>();
		airlockScript.openSound = new AudioClip { name = "open" };
		airlockScript.closeSound = new AudioClip { name = "close" };
		airlockScript.lockSound = new AudioClip { name = "lock" };
		airlockScript.upSprite = new Sprite { name = "airlock up" };

		var openConnection = Make("Open Connection", prefabs);
		Sprite(openConnection, "open connection");
		openConnection.AddComponent<Connection>().upSprite = new Sprite { name = "open connection up" };

		var pointer = Make("Ship Pointer", prefabs);
		pointer.AddComponent<RectTransform>();
		var image = pointer.AddComponent<Image>();
		pointer.AddComponent<ShipPointer>().image = image;

		var warp = Make("Warp", prefabs);
		warp.AddComponent<ParticleSystem>();
		warp.AddComponent<ParticleWarp>();
		var warpSprite = Make("Warp Sprite", warp);
		Sprite(warpSprite, "warp");
		warpSprite.AddComponent<ShipWarp>();

		var window = Make("Window", prefabs);
		window.AddComponent<RectTransform>();
		var lifeHint = Make("Life Hint", prefabs);
		Hint(lifeHint);

		var mainCamera = Make("Main Camera", null);
		// Camera.main finds the camera by this tag, and PointAt converts grid points through
		// Camera.main.
		mainCamera.tag = "MainCamera";
		// Ten units behind the z 0 plane. An orthographic size of 20 makes the 720-pixel screen
		// span 40 world units, which is 8 grid cells high.
		mainCamera.transform.position = new Vector3(0, 0, -10);
		s.mainCamera = mainCamera.AddComponent<Camera>();
		s.mainCamera.orthographic = true;
		s.mainCamera.orthographicSize = 20;
		var cameraControl = mainCamera.AddComponent<CameraControl>();

		var sky = Make("Sky Camera", null);
		s.skyCamera = sky.AddComponent<Camera>();
		s.skyCamera.fieldOfView = 60;
		var skySkybox = sky.AddComponent<Skybox>();
		skySkybox.material = new Material { name = "Default Sky" };
		var skyCamera = sky.AddComponent<SkyCamera>();
		skyCamera.cam = s.skyCamera;
		skyCamera.skybox = skySkybox;

		var canvas = Make("Canvas", null);
		var mainCanvas = canvas.AddComponent<Canvas>();
		var shipPointers = Make("Ship Pointers", canvas);
		var lifeHints = Make("Life Hints", canvas);
		s.hoverHint = Hint(Make("Life Support Hint", canvas));
		// Both counters start inactive; Show prints a counter only while it is active itself.
		// Below, each of two missions is given one counter object.
		var souls = Make("Soul Counter", canvas, false);
		s.soulCounter = souls.AddComponent<SoulCounter>();
		s.soulCounter.numberText = Make("Number", souls).AddComponent<Text>();
		s.soulCounter.timeText = Make("Time", souls).AddComponent<Text>();
		var party = Make("Party Ship Counter", canvas, false);
		s.partyCounter = party.AddComponent<PartyShipCounter>();
		s.partyCounter.numberText = Make("Number", party).AddComponent<Text>();
		s.partyCounter.timeText = Make("Time", party).AddComponent<Text>();
		// Created inactive in this order. Close's priority depends on the name Main Menu and on
		// names containing End.
		foreach (var name in new[] { "First Intro", "Menu Intro", "Party Intro", "Party End", "Collision Intro", "Collision End", "Collision End Bad", "Main Menu" }) {
			s.windows.Add(Make(name, canvas, false));
		}
		// Usable only after the loop fills windows; a name that is not there gives null.
		cameraControl.mainMenu = s.Window("Main Menu");
		cameraControl.mainMenu.AddComponent<MainMenu>();

		var rooms = Make("Rooms", null);
		var game = Make("Game", null);
		s.game = game.AddComponent<ShipType>();
		s.game.wallPrefab = Part("Wall", prefabs);
		s.game.cornerPrefab = Part("Corner", prefabs);
		s.game.roundCornerPrefab = Part("Round Corner", prefabs);
		s.game.straightCornerPrefab = Part("Straight Corner", prefabs);
		s.game.topCornerPrefab = Part("Top Corner", prefabs);
		s.game.sideCornerPrefab = Part("Side Corner", prefabs);
		s.game.noCornerPrefab = Part("No Corner", prefabs);
		s.game.airlockPrefab = airlock;
		s.game.openConnectionPrefab = openConnection;
		s.game.roomPrefab = room;
		// Alien and Alien AI are white and Self is bluish, each with its light tinted the same.
		s.game.alienPrefab = Alien("Alien", prefabs, Color.white);
		s.game.alienAiPrefab = Alien("Alien AI", prefabs, Color.white);
		s.game.selfPrefab = Alien("Self", prefabs, new Color(0.4f, 0.6f, 0.9f));
		s.game.pointerPrefab = pointer;
		s.game.warpPrefab = warp;
		s.game.windowPrefab = window;
		// The empty Rooms root is where PointAt searches for rooms and connections.
		s.game.roomRoot = rooms;
		s.game.shipPointerRoot = shipPointers;
		s.game.lifeSupportHint = s.hoverHint;
		s.game.lifeHintPrefab = lifeHint;
		s.game.lifeHintRoot = lifeHints;
		s.game.mainCanvas = mainCanvas;
		s.game.skyCamera = skyCamera;

		// The missions are children of Game, each with its own intro window, any end windows,
		// counter and skybox material.
		s.startMenu = Make("Start Menu", game).AddComponent<StartMenuMission>();
		s.startMenu.introWindow = s.Window("Menu Intro");
		s.startMenu.firstIntroWindow = s.Window("First Intro");
		s.startMenu.skybox = new Material { name = "Menu Sky" };
		var partyRescue = Make("Party Rescue", game).AddComponent<PartyRescueMission>();
		partyRescue.introWindow = s.Window("Party Intro");
		partyRescue.endWindow = s.Window("Party End");
		// The party mission gets the ship counter and the collision mission the soul counter, both
		// as GameObjects.
		partyRescue.shipCounter = party;
		partyRescue.skybox = new Material { name = "Party Sky" };
		var collision = Make("Ship Collision", game).AddComponent<ShipCollisionMission>();
		collision.introWindow = s.Window("Collision Intro");
		collision.endWindow = s.Window("Collision End");
		collision.endBadWindow = s.Window("Collision End Bad");
		collision.shipCounter = souls;
		collision.skybox = new Material { name = "Collision Sky" };
		return s;
	}

	public GameObject Window(string name) {
		return windows.Find(w => w.name == name);
	}

	static GameObject Make(string name, GameObject parent, bool active = true) {
		var g = new GameObject(name);
		if (parent != null) {
			g.transform.SetParent(parent.transform);
		}
		// Active state is set after parenting, so the prefabs stay inactive in the hierarchy even
		// though they are active themselves.
		g.SetActive(active);
		return g;
	}

	static SpriteRenderer Sprite(GameObject g, string sprite) {
		var renderer = g.AddComponent<SpriteRenderer>();
		renderer.sprite = new Sprite { name = sprite };
		return renderer;
	}

	static GameObject Part(string name, GameObject prefabs) {
		var g = Make(name, prefabs);
		Sprite(g, name);
		return g;
	}

	static GameObject Alien(string name, GameObject prefabs, Color color) {
		var g = Part(name, prefabs);
		// Part has already added the SpriteRenderer, so GetComponent finds it.
		g.GetComponent<SpriteRenderer>().color = color;
		g.AddComponent<Rigidbody2D>();
		g.AddComponent<Alien>();
		g.AddComponent<FrictionJoint2D>();
		Make("Light", g).AddComponent<Light>().color = color;
		return g;
	}

	static LifeSupportHint Hint(GameObject g) {
		g.AddComponent<RectTransform>();
		g.AddComponent<Text>();
		var hint = g.AddComponent<LifeSupportHint>();
		// Show tells a hint's state by exact match against death, alert and danger, so the four
		// colours need to stay distinct.
		hint.okColor = new Color(0.3f, 1, 0.3f);
		hint.dangerColor = new Color(1, 0.8f, 0);
		hint.alertColor = new Color(1, 0.2f, 0.2f);
		hint.deathColor = Color.gray;
		return hint;
	}
}

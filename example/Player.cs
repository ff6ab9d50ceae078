/*
 * Drives the scene from Scene.Build: the actions set Input state or call the pointer and drag
 * handler interfaces on whatever PointAt finds, then advance 1/60 s frames with Engine.Step so the
 * scripts react. Run maps a typed line to one action by its first word and argument count. Show
 * reads the cameras, windows, counters, ships, drag lines and recorded sounds back as text.
 * hovered carries the last hover target from one call to the next.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The Unity player's part beside the scene: runs frames at 60 a second, turns points on the grid
/// into the mouse and the event system's events, presses keys and the windows' buttons, and tells
/// what the screen would show.
/// </summary>
public class Player {
	public const float frame = 1 / 60f;
	public Scene scene;
	GameObject hovered;

	public Player(Scene scene) {
		this.scene = scene;
	}

	public void Wait(float seconds) {
		// Rounds to whole frames: 0.5 s is 30 steps and 0.01 s is 1 (0.6 rounds up), while zero or
		// a negative time runs none. The loop also stops once the game quits.
		for (int i = Mathf.RoundToInt(seconds / frame); i > 0 && !Application.isQuitting; i--) {
			Engine.Step(frame);
		}
	}

	/// <summary>
	/// Points are grid cells of 5 world units. Under the pointer is the nearest Connection within 1
	/// unit, else the room whose 5 × 5 square holds the point.
	/// </summary>
	GameObject PointAt(float x, float y) {
		// Grid to world: point (2, -1) is world (10, -5).
		var world = new Vector3(x * 5, y * 5);
		// Set first, so handlers and Update see the pointer here even when nothing is under it.
		Input.mousePosition = Camera.main.WorldToScreenPoint(world);
		var near = scene.game.roomRoot.GetComponentsInChildren<Connection>()
			.OrderBy(c => ((Vector2)c.transform.position - (Vector2)world).magnitude).FirstOrDefault();
		// A connection wins only within 1 world unit. Otherwise the point goes to the room whose
		// square, edges included, holds it, and on a shared edge the first room in child order is
		// taken.
		if (near != null && ((Vector2)near.transform.position - (Vector2)world).magnitude <= 1) {
			return near.gameObject;
		}
		var room = scene.game.roomRoot.GetComponentsInChildren<Room>().FirstOrDefault(r =>
			System.Math.Abs(r.transform.position.x - world.x) <= 2.5f && System.Math.Abs(r.transform.position.y - world.y) <= 2.5f);
		return room != null ? room.gameObject : null;
	}

	/// <summary>
	/// The event goes to the first component implementing its interface on the object or up its
	/// parents.
	/// </summary>
	static T Handler<T>(GameObject target) where T : class {
		return target != null ? target.GetComponentInParent<T>() : null;
	}

	static PointerEventData Event(GameObject under) {
		return new PointerEventData { position = Input.mousePosition, pointerCurrentRaycast = new RaycastResult { gameObject = under } };
	}

	public void Click(float x, float y) {
		var target = PointAt(x, y);
		// With no object or handler under the point nothing is sent, but a frame still runs.
		Handler<IPointerClickHandler>(target)?.OnPointerClick(Event(target));
		Engine.Step(frame);
	}

	public void Drag(float x1, float y1, float x2, float y2) {
		var pressed = PointAt(x1, y1);
		Handler<IBeginDragHandler>(pressed)?.OnBeginDrag(Event(pressed));
		var under = PointAt(x2, y2);
		// Move and end go to the pressed object's handlers but carry the object under the release
		// point. The frame between them lets Update see the drag in progress.
		Handler<IDragHandler>(pressed)?.OnDrag(Event(under));
		Engine.Step(frame);
		Handler<IEndDragHandler>(pressed)?.OnEndDrag(Event(under));
		Engine.Step(frame);
	}

	public void Hover(float x, float y) {
		var target = PointAt(x, y);
		// Only a change sends events, and the exit goes to the old object with the new target in
		// its data.
		if (target != hovered) {
			Handler<IPointerExitHandler>(hovered)?.OnPointerExit(Event(target));
			hovered = target;
			Handler<IPointerEnterHandler>(target)?.OnPointerEnter(Event(target));
		}
		Engine.Step(frame);
	}

	public void RightDrag(float x1, float y1, float x2, float y2) {
		// Called for the mouse position it sets. The end is read first, so the pointer is left at
		// the start.
		PointAt(x2, y2);
		var end = Input.mousePosition;
		PointAt(x1, y1);
		var start = Input.mousePosition;
		Input.SetMouseButton(1, true);
		// Holds the right button over 5 frames while the pointer moves in quarters from start to
		// end, then releases it in a sixth.
		for (int i = 0; i <= 4; i++) {
			Input.mousePosition = start + (end - start) * (i / 4f);
			Engine.Step(frame);
		}
		Input.SetMouseButton(1, false);
		Engine.Step(frame);
	}

	public void Scroll(int steps) {
		// One 0.1 step per frame, since each frame end clears the scroll. The sign picks the
		// direction.
		for (int i = 0; i < System.Math.Abs(steps); i++) {
			Input.Scroll(steps > 0 ? 0.1f : -0.1f);
			Engine.Step(frame);
		}
	}

	public void Key(KeyCode key, float seconds = 0) {
		Input.SetKey(key, true);
		Engine.Step(frame);
		// The key is down for one frame, held through the wait and up in another: "key W 1" waits
		// round(59) frames, 61 in all, and the default 0 gives a one-frame tap.
		Wait(seconds - frame);
		Input.SetKey(key, false);
		Engine.Step(frame);
	}

	/// <summary>
	/// Closes the open window: the Main Menu first, then an end window, then an intro.
	/// </summary>
	public void Close() {
		// Closes only the first active window in that order, e.g. Main Menu when Party End is also
		// open.
		var open = scene.windows.Where(w => w.activeSelf).OrderBy(w => w.name == "Main Menu" ? 0 : w.name.Contains("End") ? 1 : 2).FirstOrDefault();
		if (open != null) {
			open.SetActive(false);
		}
		Engine.Step(frame);
	}

	public void Skip() {
		var mission = scene.game.mission;
		// Found by name on the runtime type. GetMethod(string) sees public methods only, and a
		// null mission throws here.
		mission.GetType().GetMethod("SetSkip").Invoke(mission, null);
		Close();
	}

	public void Quit() {
		scene.startMenu.EndGame();
	}

	/// <summary>
	/// Runs one typed command; false when it is not known.
	/// </summary>
	public bool Run(string line) {
		var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		// Non-numbers become NaN instead of failing, so the count still picks the case: "click 3
		// x" runs click with NaN.
		var n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
		// The key joins word and count, e.g. "click 3 4" gives "click/2". An empty line gives "/0"
		// and falls to default.
		switch (words.FirstOrDefault() + "/" + n.Length) {
			case "wait/1": Wait(n[0]); break;
			case "click/2": Click(n[0], n[1]); break;
			case "hover/2": Hover(n[0], n[1]); break;
			case "drag/4": Drag(n[0], n[1], n[2], n[3]); break;
			case "rdrag/4": RightDrag(n[0], n[1], n[2], n[3]); break;
			case "scroll/1": Scroll((int)n[0]); break;
			case "key/1": case "key/2":
				// The name is the raw second word, matched case-sensitively: "Escape" works, while
				// "escape" returns false.
				if (!System.Enum.TryParse(words[1], out KeyCode key)) {
					return false;
				}
				Key(key, n.Length > 1 ? n[1] : 0);
				break;
			case "close/0": Close(); break;
			case "skip/0": Skip(); break;
			case "quit/0": Quit(); break;
			default: return false;
		}
		return true;
	}

	/// <summary>
	/// What the screen would show, and the sounds played since the last call.
	/// </summary>
	public string Show() {
		var game = scene.game;
		var text = new StringBuilder();
		text.AppendLine($"time {F(Time.time)}  mission {(game.mission != null ? game.mission.name : "-")}{(Time.timeScale == 0 ? "  paused" : "")}");
		text.AppendLine($"sky: fov {F(scene.skyCamera.fieldOfView)}, {scene.skyCamera.GetComponent<Skybox>().material.name}");
		text.AppendLine($"camera: {P(scene.mainCamera.transform.position)} size {F(scene.mainCamera.orthographicSize)}");
		text.AppendLine("windows: " + string.Join(", ", scene.windows.Where(w => w.activeSelf).Select(w => w.name)));
		if (scene.soulCounter.gameObject.activeSelf) {
			text.AppendLine($"souls: {Lines(scene.soulCounter.numberText.text)}  time: {Lines(scene.soulCounter.timeText.text)}");
		}
		if (scene.partyCounter.gameObject.activeSelf) {
			text.AppendLine($"ships: {Lines(scene.partyCounter.numberText.text)}  time: {Lines(scene.partyCounter.timeText.text)}");
		}
		foreach (var hint in game.mainCanvas.GetComponentsInChildren<LifeSupportHint>().Where(h => h.text != null && h.text.enabled)) {
			// Exact colour matches in death, alert, danger order; any other colour prints ok.
			var color = hint.text.color.Equals(hint.deathColor) ? "death" : hint.text.color.Equals(hint.alertColor) ? "alert" : hint.text.color.Equals(hint.dangerColor) ? "danger" : "ok";
			text.AppendLine($"hint \"{hint.text.text}\" {color} at {P(hint.transform.position)}");
		}
		foreach (var ship in game.ships.Where(s => s != null)) {
			var pointer = ship.pointer.image.enabled ? $"at {P(ship.pointer.transform.position)} turned {F(ship.pointer.transform.eulerAngles.z)}" : "hidden";
			text.AppendLine($"{ship.name}: {(ship.isFixed ? "fixed" : "drifting")}, life support {F(ship.lifeSupport)}, {F(ship.LifeSupportSecondsLeft())} s left, souls {ship.aliens.Count(a => a.isAlive)}/{ship.aliens.Count}, pointer {pointer}");
			foreach (var room in ship.rooms) {
				var sides = room.connections.Select(c => $"{Side(c.Key)} {(c.Value is Airlock ? (c.Value.isOpen ? "airlock open" : "airlock closed") : "open")}");
				text.AppendLine($"  room {P(room.GetPos())}: {string.Join(", ", sides)}");
			}
		}
		foreach (var line in game.roomRoot.GetComponentsInChildren<ConnectLine>()) {
			var c = line.lineRenderer.startColor;
			text.AppendLine($"drag line {P(line.beginSprite.transform.position / 5)} to {P(line.endSprite.transform.position / 5)}, colour ({F(c.r)}, {F(c.g)}, {F(c.b)}, {F(c.a)})");
		}
		// Emptied after printing, so each sound is reported once.
		if (AudioSource.played.Count > 0) {
			text.AppendLine("sounds: " + string.Join(", ", AudioSource.played.Select(c => c.name)));
			AudioSource.played.Clear();
		}
		return text.ToString();
	}

	static string F(float f) {
		// Up to two decimals with a dot in any culture: 1/3 gives "0.33" and 4 gives "4".
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}

	static string P(Vector2 v) {
		return $"({F(v.x)}, {F(v.y)})";
	}

	static string Lines(string s) {
		return s.Replace("\n", " | ");
	}

	static string Side(Vector2 dir) {
		// Uses the near-equal comparison, and any other direction prints right.
		return dir == Vector2.up ? "up" : dir == Vector2.down ? "down" : dir == Vector2.left ? "left" : "right";
	}
}

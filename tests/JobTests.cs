/*
 * Xunit tests that each start a game session through Play (New, Party or Collision) and drive it
 * with clicks, drags, hovers, scrolls, keys and waits. Each test then asserts on scene objects,
 * game state, played sounds and saved preferences. Coordinates given to Click, Drag and Hover are
 * in cells, and world positions are five times larger, as the drag and camera tests check. Tests
 * call Play.Sounds once and drop the result before the action whose sounds they compare. The for
 * loops carry an iteration cap, so a game that never reaches the awaited state fails an assert
 * instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// One test for each job of ../shared/JOBS.md, played through the scene and commands of example/.
/// </summary>
public class JobTests {
	/// <summary>
	/// The round trip through Color32 leaves each channel at byte precision, so the expected colour
	/// carries that rounding rather than an exact 0.3 alpha.
	/// </summary>
	static readonly Color red = (Color32)new Color(1, 0, 0, 0.3f);

	[Fact]
	public void StartOpensTheMenuAndQuits() {
		var p = Play.New();
		p.Wait(1);
		// The field of view is checked twice to show it moves: it must be 100–120 after Wait(1)
		// and 178.5–178.9 after four waits in all.
		Assert.InRange(p.scene.skyCamera.fieldOfView, 100, 120);
		p.Wait(3);
		Assert.Equal("Menu Sky", p.scene.skyCamera.GetComponent<Skybox>().material.name);
		Assert.InRange(p.scene.skyCamera.fieldOfView, 178.5f, 178.9f);
		// These checks fix the window order: First Intro, then Menu Intro after one Close, then
		// Party Rescue with Party Intro after another Close.
		Assert.Equal("First Intro", p.Windows());
		p.Close();
		Assert.Equal("Menu Intro", p.Windows());
		p.Close();
		Assert.Equal("Party Rescue", p.Game().mission.name);
		Assert.Equal("Party Intro", p.Windows());
		p.Quit();
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void MissionsFollowInTurnAndSkipAnIntro() {
		var p = Play.New();
		p.Wait(4);
		p.Close();
		p.Close();
		// The party counter shows during Party Rescue and hides once Ship Collision starts, when
		// the soul counter appears.
		Assert.True(p.scene.partyCounter.gameObject.activeSelf);
		p.Skip();
		Assert.Equal("Ship Collision", p.Game().mission.name);
		Assert.Equal("Collision Intro", p.Windows());
		Assert.False(p.scene.partyCounter.gameObject.activeSelf);
		Assert.True(p.scene.soulCounter.gameObject.activeSelf);
		// Skipping Ship Collision leads back to Start Menu after Wait(1), and closing its intro
		// starts Party Rescue again, so the missions run in a loop.
		p.Skip();
		p.Wait(1);
		Assert.Equal("Start Menu", p.Game().mission.name);
		Assert.Equal("Menu Intro", p.Windows());
		Assert.False(p.scene.soulCounter.gameObject.activeSelf);
		p.Close();
		Assert.Equal("Party Rescue", p.Game().mission.name);
	}

	[Fact]
	public void PartyRescueEndsWhenElevenShipsAreDocked() {
		var p = Play.Party();
		Assert.Equal(150, p.scene.skyCamera.fieldOfView);
		Assert.Equal("Party Sky", p.scene.skyCamera.GetComponent<Skybox>().material.name);
		var station = p.Game().sanctuaryStation;
		Assert.Equal(9, station.rooms.Count);
		Assert.All(station.rooms, r => Assert.True(r.body.isKinematic));
		Assert.Equal(Vector2.zero, p.Game().mainRoom.GetPos());
		int most = 0;
		for (int i = 0; i < 300 && !p.scene.Window("Party End").activeSelf; i++) {
			int drifting = p.Game().ships.Count(s => !s.isFixed);
			// While three or fewer ships exist, at most one may drift at a time. The peak drifting
			// count, checked after the loop, must be exactly three.
			Assert.True(p.Game().ships.Count > 3 || drifting <= 1);
			most = Math.Max(most, drifting);
			p.DockAll();
		}
		Assert.Equal(3, most);
		Assert.Equal(11, p.Game().ships.Count);
		Assert.Equal("Party End", p.Windows());
		var best = p.Game().mission.bestTime;
		Assert.True(best > 0);
		// After the end, the time text opens with this colour tag. The best time is stored in
		// PlayerPrefs under "BestTime." followed by the mission name.
		Assert.StartsWith("<color=#FBFF00>", p.scene.partyCounter.timeText.text);
		Assert.Equal(best, PlayerPrefs.GetFloat("BestTime.Party Rescue"));
	}

	[Fact]
	public void ShipCollisionIsWonAt150SavedAndLostAt15Lost() {
		var p = Play.Collision();
		Assert.Equal(0.75f, p.Game().lifeSupportDanger);
		for (int i = 0; i < 300 && !p.scene.Window("Collision End").activeSelf; i++) {
			p.DockAll();
		}
		Assert.Equal("Collision End", p.Windows());
		// The winning window must come with between 150 and 200 saved souls.
		Assert.InRange(p.Game().savedSouls, 150, 200);
		Assert.Contains("<color=#00ff00>", p.scene.soulCounter.numberText.text);
		// The mission's tuning at the end differs from the start: lifeSupportDanger falls from
		// 0.75 to 0.5.
		Assert.Equal((6, 3f, 0.5f), (p.Game().maxActiveShips, p.Game().inbetweenWarp, p.Game().lifeSupportDanger));
		Assert.True(p.Game().mission.bestTime > 0);
		p.Skip();
		Assert.Equal("Ship Collision", p.Game().mission.name);
		Assert.Equal("Collision Intro", p.Windows());
		p.Close();
		// Each click at the origin calls one more ship, and nothing is docked. The loop ends at 15
		// lost souls or after 100 clicks.
		for (int i = 0; i < 100 && p.Game().lostSouls < 15; i++) {
			p.Click(0, 0);
			p.Wait(5);
		}
		p.Wait(Player.frame);
		Assert.Equal("Collision End Bad", p.Windows());
		Assert.Contains("<color=#D00000>", p.scene.soulCounter.numberText.text);
	}

	[Fact]
	public void ClickOnTheMainRoomCallsAShip() {
		var p = Play.Party();
		int before = p.Game().ships.Count;
		// The result is dropped, so the test's last line expects exactly "warp" from the next
		// call.
		Play.Sounds();
		p.Click(0, 0);
		Assert.Equal(before + 1, p.Game().ships.Count);
		var ship = p.Game().ships.Last();
		// Rooms of the new ship one cell apart must not join through an airlock. For rooms at
		// (3,2) and (4,2) the key is (1,0), and that connection must be some other kind.
		foreach (var r in ship.rooms) {
			foreach (var o in ship.rooms.Where(o => (o.GetPos() - r.GetPos()).magnitude == 1)) {
				Assert.IsNotType<Airlock>(r.connections[o.GetPos() - r.GetPos()]);
			}
		}
		Assert.Contains(ship.rooms, r => r.connections.Values.Any(c => c is Airlock));
		Assert.NotEmpty(ship.aliens);
		Assert.All(ship.aliens, a => Assert.Equal(ship.color, a.GetComponent<SpriteRenderer>().color));
		// Chebyshev distance: every new room must be at least two cells from each other ship's
		// room along x or y. (5,5) against (3,6) gives max(2,1) = 2 and passes; against (4,6) it
		// gives 1 and fails.
		foreach (var other in p.Game().ships.Where(s => s != ship).SelectMany(s => s.rooms)) {
			Assert.All(ship.rooms, r => Assert.True(Math.Max(Math.Abs(r.GetPos().x - other.GetPos().x), Math.Abs(r.GetPos().y - other.GetPos().y)) >= 2));
		}
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleWarp>(), w => w.transform.position == ship.rooms[0].transform.position);
		Assert.Equal("warp", Play.Sounds());
	}

	[Fact]
	public void DraggingARoomShowsTheLineAndFliesItToTheCell() {
		var p = Play.Party();
		p.Click(0, 0);
		// A ship with two or more rooms is picked so a second room can be dragged later.
		var ship = p.Game().ships.Last(s => s.rooms.Count > 1);
		var room = ship.rooms[0];
		var from = room.GetPos();
		var offsets = ship.rooms.Select(r => r.GetPos() - from).ToList();
		// A fixed room sits at cell (1,1). Dragging onto it turns the line red and leaves the room
		// at zero speed, and dragging that fixed room back does the same to it.
		p.Drag(from.x, from.y, 1, 1);
		Assert.Equal(red, room.connect.lineRenderer.startColor);
		Assert.Equal(0, room.maxVelocity);
		p.Drag(1, 1, from.x, from.y);
		Assert.Equal(red, p.Game().fixedRooms[Vector2.one].connect.lineRenderer.startColor);
		Assert.Equal(0, p.Game().fixedRooms[Vector2.one].maxVelocity);
		// The target is 30 cells up, and the drop at +0.3, −0.4 off it still puts the end sprite
		// at to × 5. For example, from (2,3) the target is (2,33), the drop is (2.3,32.6) and the
		// end sprite lands at (10,165).
		var to = from + new Vector2(0, 30);
		p.Drag(from.x, from.y, to.x + 0.3f, to.y - 0.4f);
		Assert.True(room.connect.gameObject.activeSelf);
		Assert.Equal(to * 5, (Vector2)room.connect.endSprite.transform.position);
		Assert.Equal((Color)(Color32)room.connect.defaultColor, room.connect.beginSprite.color);
		var other = ship.rooms[1];
		// A second room gets a target five cells right. A click on the first room then leaves both
		// rooms at zero speed and hides the first room's line.
		p.Drag(other.GetPos().x, other.GetPos().y, to.x + 5, to.y);
		p.Wait(0.5f);
		p.Click(room.transform.position.x / 5, room.transform.position.y / 5);
		Assert.Equal((0f, 0f), (room.maxVelocity, other.maxVelocity));
		Assert.False(room.connect.gameObject.activeSelf);
		// Dragged straight to the target and followed until it stops, the room lands at to × 5.
		// Every other room keeps its offset, so the ship moved as one.
		p.Drag(room.transform.position.x / 5, room.transform.position.y / 5, to.x, to.y);
		p.Until(() => room.maxVelocity == 0);
		Assert.Equal(to * 5, (Vector2)room.transform.position);
		Assert.Equal(offsets, ship.rooms.Select(r => r.GetPos() - to));
	}

	[Fact]
	public void ARoomArrivingBesideAFacingAirlockDocks() {
		var p = Play.Party();
		var ship = p.Drifting();
		var room = p.DragToDock(ship);
		Play.Sounds();
		p.Until(() => ship.isFixed);
		Assert.All(ship.rooms, r => Assert.True(r.body.isKinematic));
		p.Wait(Player.frame);
		// One frame after docking, savedSouls must equal the docked ship's alien count.
		Assert.Equal(ship.aliens.Count, p.Game().savedSouls);
		var airlock = room.connections.Values.OfType<Airlock>().First(a => a.GetConnected() != null);
		// The connected airlock and its partner both lock, giving two sounds, and both are open
		// 1.1 later.
		Assert.Equal("lock, lock", Play.Sounds());
		Assert.False(airlock.isOpen);
		p.Wait(1.1f);
		Assert.True(airlock.isOpen);
		Assert.True(airlock.GetConnected().isOpen);
		// Warp sounds from the same interval are stripped, so only the door sounds are compared.
		Assert.Equal("open, open", Play.Sounds().Replace("warp, ", ""));
	}

	[Fact]
	public void ClickingAnAirlockOpensOrClosesItOnAFixedShipOnly() {
		var p = Play.Party();
		var up = (Airlock)p.Game().mainRoom.connections[Vector2.up];
		Play.Sounds();
		// Half a cell up from the origin lies on the main room's upper doorway. The first click
		// closes it with a close sound and shows its door; the second click reopens it.
		p.Click(0, 0.5f);
		Assert.False(up.isOpen);
		Assert.True(up.door.activeSelf);
		Assert.Equal("close", Play.Sounds());
		p.Click(0, 0.5f);
		Assert.True(up.isOpen);
		Assert.Equal("open", Play.Sounds());
		var outer = (Airlock)p.Game().fixedRooms[Vector2.up].connections[Vector2.up];
		p.Click(0, 1.5f);
		Assert.False(outer.isOpen);
		var room = p.Drifting().rooms.First(r => r.connections.Values.Any(c => c is Airlock));
		var side = room.connections.First(c => c.Value is Airlock).Key;
		// Half the side vector lands on the doorway: a room at (4,−2) with side (1,0) is clicked
		// at (4.5,−2). On a drifting ship the airlock stays closed and no sound plays.
		p.Click(room.GetPos().x + side.x / 2, room.GetPos().y + side.y / 2);
		Assert.False(room.connections[side].isOpen);
		Assert.Equal("", Play.Sounds());
	}

	[Fact]
	public void DriftingShipsUseLifeSupportAndStarve() {
		var p = Play.Collision();
		// This makes up to 20 clicks, each calling a ship, until some ship reports positive
		// seconds of life support left.
		for (int i = 0; i < 20 && !p.Game().ships.Any(s => s.LifeSupportSecondsLeft() > 0); i++) {
			p.Click(0, 0);
		}
		var ship = p.Game().ships.First(s => s.LifeSupportSecondsLeft() > 0);
		Alien starved = null;
		for (int i = 0; i < 200 && starved == null; i++) {
			// These values are taken before the next tick and compared once lastSecond changes,
			// with a wait of at most 1.1.
			float supply = ship.lifeSupport, gen = ship.lifeSupportGen, last = ship.lastSecond;
			var living = ship.aliens.Where(a => a.isAlive).ToList();
			p.Until(() => ship.lastSecond != last, 1.1f);
			starved = living.FirstOrDefault(a => !a.isAlive);
			// Each tick, supply plus gen pays one unit per living alien; if short, supply ends at
			// 0 and exactly one alien starves. Supply 5, gen 1 and 4 living gives 2; supply 2, gen
			// 1 and 4 living gives 0 and one death.
			Assert.Equal(supply + gen >= living.Count ? supply + gen - living.Count : 0, ship.lifeSupport);
			Assert.Equal(supply + gen >= living.Count ? 0 : 1, living.Count(a => !a.isAlive));
			// A permanent hint exists exactly when 15 or fewer seconds are left.
			Assert.Equal(ship.LifeSupportSecondsLeft() <= 15, ship.permaHint != null);
		}
		Assert.Equal(Color.gray * 0.6f, starved.GetComponent<SpriteRenderer>().color);
		Assert.False(starved.GetComponentInChildren<Light>().enabled);
	}

	[Fact]
	public void HintsShowSecondsLeftInColourAndFollowTheirRoom() {
		var p = Play.Collision();
		p.Click(0, 0);
		p.Click(0, 0);
		p.Until(() => p.Game().ships.Any(s => s.permaHint != null), 120);
		var ship = p.Game().ships.First(s => s.permaHint != null);
		var hint = ship.permaHint;
		p.Wait(Player.frame);
		// The hint shows seconds floored plus "s": 12.7 left gives "12s" in dangerColor, and 9.2
		// gives "9s" in alertColor.
		int left = Mathf.FloorToInt(ship.LifeSupportSecondsLeft());
		Assert.Equal(left + "s", hint.text.text);
		Assert.Equal(left < 10 ? hint.alertColor : hint.dangerColor, hint.text.color);
		Assert.True((Vector2)p.scene.mainCamera.WorldToScreenPoint(ship.rooms[0].transform.position) == (Vector2)hint.transform.position);
		// This waits up to 200 for some hint to read ":(", which must be drawn in deathColor.
		p.Until(() => p.Game().ships.Any(s => s.permaHint != null && s.permaHint.text?.text == ":("), 200);
		Assert.Equal(hint.deathColor, p.Game().ships.First(s => s.permaHint != null && s.permaHint.text?.text == ":(").permaHint.text.color);
		// This picks a drifting ship whose LifeSupportSecondsLeft returns −1 while it still has
		// supply; hovering it shows ":)" in okColor.
		var calm = p.Game().ships.First(s => !s.isFixed && s.LifeSupportSecondsLeft() == -1 && s.lifeSupport > 0);
		p.Hover(calm.rooms[0].GetPos().x, calm.rooms[0].GetPos().y);
		p.Wait(Player.frame);
		Assert.Equal(":)", p.scene.hoverHint.text.text);
		Assert.Equal(hint.okColor, p.scene.hoverHint.text.color);
		p.Hover(0, 0);
		Assert.False(p.scene.hoverHint.text.enabled);
	}

	[Fact]
	public void CountersShowSoulsShipsTimeAndBest() {
		// The preferences file gives Ship Collision a best of 75.5 and is passed to both sessions.
		// Party Rescue has no best, so it shows "?".
		var prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "BestTime.Ship Collision=75.5\n");
		var p = Play.New(1, prefs);
		p.Wait(4);
		p.Close();
		p.Close();
		p.Close();
		p.Until(() => p.Game().ships.Count == 1);
		p.Wait(Player.frame);
		// The number text is "0\n0" with the first ship and "1\n0" once a second ship has come.
		Assert.Equal("0\n0", p.scene.partyCounter.numberText.text);
		Assert.Equal("0:00\n?", p.scene.partyCounter.timeText.text);
		p.Until(() => p.Game().ships.Count == 2);
		p.Wait(2 * Player.frame);
		Assert.Equal("1\n0", p.scene.partyCounter.numberText.text);
		p = Play.New(1, prefs);
		p.Wait(4);
		p.Close();
		p.Close();
		// The second session skips Party Rescue and closes the Collision Intro before waiting 65.
		p.Skip();
		p.Close();
		p.Wait(65);
		var game = p.Game();
		int time = Mathf.FloorToInt(game.mission.currentTime);
		// The soul text lists souls in need, then saved out of 150 and lost out of 15, each count
		// in a white colour tag.
		var souls = $"{game.inNeedSouls}\n<color=#ffffff>{game.savedSouls}</color> / 150\n<color=#ffffff>{game.lostSouls}</color> / 15";
		p.Wait(Player.frame);
		Assert.Equal(souls, p.scene.soulCounter.numberText.text);
		// Time reads minutes and two-digit seconds, so 65.4 floors to 65 and reads "1:05". The
		// stored 75.5 reads "1:15".
		Assert.Equal($"{time / 60}:{time % 60:D2}\n1:15", p.scene.soulCounter.timeText.text);
	}

	[Fact]
	public void CameraZoomsPansAndPausesWithTheMenu() {
		var p = Play.Party();
		var cam = p.scene.mainCamera;
		// With the cursor at cell x 4, one scroll step gives size 19 and camera x 1.
		p.Hover(4, 0);
		p.Scroll(1);
		Assert.Equal(19, cam.orthographicSize);
		Assert.Equal(1, cam.transform.position.x, 3);
		// Scrolling far either way stops at the size limits of 50 and 1.
		p.Scroll(-40);
		Assert.Equal(50, cam.orthographicSize);
		p.Scroll(60);
		Assert.Equal(1, cam.orthographicSize);
		var start = cam.transform.position;
		p.Key(KeyCode.W, 1);
		Assert.Equal(start.y + 1, cam.transform.position.y, 2);
		start = cam.transform.position;
		// A right-drag of one cell to the right moves the camera five world units left, against
		// the drag.
		p.RightDrag(0, 0, 1, 0);
		Assert.Equal(start.x - 5, cam.transform.position.x, 2);
		// Escape opens Main Menu and sets timeScale to 0, after which a right-drag leaves the
		// camera in place. A second Escape restores 1.
		p.Key(KeyCode.Escape);
		Assert.Equal("Main Menu", p.Windows());
		Assert.Equal(0, Time.timeScale);
		start = cam.transform.position;
		p.RightDrag(0, 0, 1, 0);
		Assert.Equal(start, cam.transform.position);
		p.Key(KeyCode.Escape);
		Assert.Equal("", p.Windows());
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void PointersPointAtShipsOutOfView() {
		var p = Play.Party();
		var ship = p.Drifting();
		p.Hover(0, 0);
		p.Scroll(15);
		var pointer = ship.pointer;
		Assert.True(pointer.image.enabled);
		Assert.Equal(ship.color, pointer.image.color);
		Vector2 at = pointer.transform.position, target = p.scene.mainCamera.WorldToScreenPoint(ship.rooms[0].transform.position);
		// The pointer must lie on one of four lines: x at 15 or 1265, or y at 15 or 705.
		Assert.True(Math.Abs(at.x - 15) < 0.01f || Math.Abs(at.x - 1265) < 0.01f || Math.Abs(at.y - 15) < 0.01f || Math.Abs(at.y - 705) < 0.01f);
		// The pointer turns toward the ship's screen point by atan2 in degrees, so a target
		// straight above it reads 90.
		Assert.Equal(Mathf.Atan2(target.y - at.y, target.x - at.x) * Mathf.Rad2Deg, pointer.transform.eulerAngles.z, 2);
		// Zoomed out, neither pointer shows; panning with D for three seconds brings the station's
		// pointer back.
		p.Scroll(-40);
		Assert.False(pointer.image.enabled);
		Assert.False(p.Game().sanctuaryStation.pointer.image.enabled);
		p.Key(KeyCode.D, 3);
		Assert.True(p.Game().sanctuaryStation.pointer.image.enabled);
		p.DragToDock(ship);
		p.Until(() => ship.isFixed);
		p.Wait(Player.frame);
		Assert.False(pointer.image.enabled);
	}

	[Fact]
	public void HoverPointsTheHintAtTheShipAndLightsTheMainRoom() {
		var p = Play.Collision();
		var ship = p.Drifting();
		p.Hover(ship.rooms[0].GetPos().x, ship.rooms[0].GetPos().y);
		Assert.Equal(ship, p.scene.hoverHint.ship);
		Assert.True(p.scene.hoverHint.text.enabled);
		var glow = p.Game().mainRoom.GetComponentInChildren<Light>();
		p.Hover(0, 0);
		p.Wait(0.3f);
		// After 0.3 over the main room, its light is at 2 or more and the hint names the station.
		// Over empty space at (0,20), it falls to 0 or below and the hint clears.
		Assert.True(glow.intensity >= 2);
		Assert.Equal(p.Game().sanctuaryStation, p.scene.hoverHint.ship);
		p.Hover(0, 20);
		p.Wait(0.3f);
		Assert.True(glow.intensity <= 0);
		Assert.Null(p.scene.hoverHint.ship);
		p.Click(0, 0);
		p.Click(0, 0);
		p.Until(() => p.Game().ships.Any(s => s.permaHint != null), 120);
		var hinted = p.Game().ships.First(s => s.permaHint != null);
		p.Hover(hinted.rooms[0].GetPos().x, hinted.rooms[0].GetPos().y);
		// A ship that already has a permanent hint gets no hover hint.
		Assert.Null(p.scene.hoverHint.ship);
	}

	[Fact]
	public void WarpEffectsFadeSpinGrowAndGo() {
		var p = Play.Party();
		p.Click(0, 0);
		var warp = UnityEngine.Object.FindObjectsOfType<ParticleWarp>().Last();
		var sprite = warp.GetComponentInChildren<ShipWarp>();
		var color = warp.GetComponent<ParticleSystem>().startColor;
		Assert.Equal(0, color.r);
		Assert.InRange(color.g, 0.4f, 1.4f);
		p.Wait(0.3f);
		// Times are cumulative from the click. At 0.3 the sprite's alpha is 0.25–0.35 and it has
		// turned and grown past 1; at 0.9 its scale is under 30 times that value, at 1.0 it is
		// smaller still, and at 1.2 it is destroyed.
		Assert.InRange(sprite.GetComponent<SpriteRenderer>().color.a, 0.25f, 0.35f);
		Assert.NotEqual(0, sprite.transform.eulerAngles.z);
		var grown = sprite.transform.localScale.x;
		Assert.True(grown > 1);
		p.Wait(0.6f);
		Assert.True(sprite.transform.localScale.x < grown * 30);
		var shrinking = sprite.transform.localScale.x;
		p.Wait(0.1f);
		Assert.True(sprite.transform.localScale.x < shrinking);
		p.Wait(0.2f);
		Assert.True(sprite == null);
		p.Wait(0.5f);
		// By 1.7 the particles have stopped, and by 4.2 the effect is destroyed, which == null
		// reports.
		Assert.False(warp.GetComponent<ParticleSystem>().isPlaying);
		p.Wait(2.5f);
		Assert.True(warp == null);
	}

	[Fact]
	public void SoulsWalkBounceAndPassDoorways() {
		var p = Play.Party();
		var alien = p.Drifting().aliens[0];
		Assert.InRange(alien.walkSpeed, 0, 3);
		alien.walkDir = Vector2.down;
		alien.walkSpeed = 5;
		// An upward contact normal against a downward walk turns the walk up, keeps it unit length
		// and resets the speed into 0–3.
		alien.OnCollisionEnter2D(new Collision2D { contacts = new[] { new ContactPoint2D { normal = Vector2.up } } });
		Assert.True(alien.walkDir.y > 0);
		Assert.Equal(1, alien.walkDir.magnitude, 3);
		Assert.InRange(alien.walkSpeed, 0, 3);
		var doorway = alien.room.connections.Values.First();
		// AddComponent supplies a collider to pass in; inside the doorway the layer is 8, and
		// after leaving it is 0.
		doorway.OnTriggerEnter2D(alien.gameObject.AddComponent<Collider2D>());
		Assert.Equal(8, alien.gameObject.layer);
		doorway.OnTriggerExit2D(alien.GetComponent<Collider2D>());
		Assert.Equal(0, alien.gameObject.layer);
		var self = p.Game().selfAvatar;
		doorway.OnTriggerEnter2D(self.gameObject.AddComponent<Collider2D>());
		Assert.Equal(0, self.gameObject.layer);
		alien.Starve();
		Assert.Equal(Color.gray * 0.6f, alien.GetComponent<SpriteRenderer>().color);
		Assert.False(alien.GetComponentInChildren<Light>().enabled);
	}

	[Fact]
	public void HullCornersFollowDoorwaysAndTheDragLineFollowsItsEnds() {
		var p = Play.Party();
		foreach (var room in p.Game().ships.SelectMany(s => s.rooms)) {
			if (room.ship.isFixed) {
				continue;
			}
			// Corners are keyed by rounded z angle. ToDictionary throws on two corners at one
			// angle, and the indexers below throw if an angle has none.
			var corners = room.transform.Cast<Transform>().Where(t => t.name.Contains("Corner")).ToDictionary(t => Mathf.RoundToInt(t.localEulerAngles.z), t => t.name);
			// AddHull runs before the airlocks are added, so only open doorways count.
			Func<Vector2, bool> open = side => room.connections.ContainsKey(side) && !(room.connections[side] is Airlock);
			// The corner at 0 lies between up and left, and the one at −90 between right and up.
			// Both sides open gives No Corner, only the first Side Corner, and only the second Top
			// Corner. With neither open, expect is null and the corner is compared with itself.
			Func<Vector2, Vector2, string> expect = (a, b) => open(a) && open(b) ? "No Corner(Clone)" : open(a) ? "Side Corner(Clone)" : open(b) ? "Top Corner(Clone)" : null;
			Assert.Equal(expect(Vector2.up, Vector2.left) ?? corners[0], corners[0]);
			Assert.Equal(expect(Vector2.right, Vector2.up) ?? corners[-90], corners[-90]);
			Assert.Equal(expect(Vector2.down, Vector2.right) ?? corners[-180], corners[-180]);
			Assert.Equal(expect(Vector2.left, Vector2.down) ?? corners[-270], corners[-270]);
		}
		var moved = p.Drifting().rooms[0];
		var from = moved.GetPos();
		// After a drag of four cells right, the line starts 1.3 world units past the room and ends
		// 1.3 short of the end sprite. A room at x 10 with its end at x 30 gives 11.3 and 28.7.
		p.Drag(from.x, from.y, from.x + 4, from.y);
		var line = moved.connect;
		Assert.Equal(moved.transform.position, line.beginSprite.transform.position);
		Assert.Equal(moved.transform.position + new Vector3(1.3f, 0), line.lineRenderer.positions[0]);
		Assert.Equal(line.endSprite.transform.position - new Vector3(1.3f, 0), line.lineRenderer.positions[1]);
		Assert.True(line.lineRenderer.gameObject.activeSelf);
		// Once the room is within 2.5 world units (half a cell) of the end sprite, the line hides
		// a frame later.
		p.Until(() => (line.endSprite.transform.position - moved.transform.position).magnitude < 2.5f);
		p.Wait(Player.frame);
		Assert.False(line.lineRenderer.gameObject.activeSelf);
		line.SetColor(red);
		Assert.Equal(red, line.lineRenderer.endColor);
	}
}

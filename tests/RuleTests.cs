/*
 * Checks, one rule per test, the thresholds, refusals and fallbacks that the game code keeps. Each
 * test builds a fresh scene through the Play helpers with a seeded Random. Most tests start from
 * Play.Party, which closes the opening windows and waits until a second ship exists. The hint test
 * uses Play.Collision instead, and the best-time test hands Party a prefs file written beforehand.
 * Play.Sounds both returns and clears the sound log, so a call before the steps under test leaves
 * only their sounds to check.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on.
/// </summary>
public class RuleTests {
	[Fact]
	public void NearAndKindaEqualHoldBelowTheirThresholds() {
		var room = Play.Party().Game().mainRoom;
		// 0.0099 still counts as equal and 0.0101 does not, so the IsKindaEqual cut lies between
		// them; Near accepts 0.199 and rejects 0.2.
		Assert.True(room.IsKindaEqual(Vector2.zero, new Vector2(0.0099f, 0)));
		Assert.False(room.IsKindaEqual(Vector2.zero, new Vector2(0, 0.0101f)));
		Assert.True(room.Near(Vector3.zero, new Vector3(0.199f, 0)));
		Assert.False(room.Near(Vector3.zero, new Vector3(0, 0.2f)));
	}

	[Fact]
	public void DropsOnAnotherShipsFixedRoomAreRefused() {
		var p = Play.Party();
		var room = p.Drifting().rooms[0];
		var from = room.GetPos();
		// The drop on cell (1, 0) is refused, so targetPosition keeps its zero value.
		p.Drag(from.x, from.y, 1, 0);
		Assert.Equal(Vector3.zero, room.targetPosition);
		// Ending a drag with the pointer over world point (-5, 0) is refused as well.
		Input.mousePosition = p.scene.mainCamera.WorldToScreenPoint(new Vector3(-5, 0));
		room.OnEndDrag(new PointerEventData());
		Assert.Equal(Vector3.zero, room.targetPosition);
		p.Click(0, 0);
		var other = p.Game().ships.Last().rooms[0];
		p.Drag(from.x, from.y, other.GetPos().x, other.GetPos().y);
		// targetPosition is in world units, five per grid cell, which is why Play.Target divides
		// it by 5.
		Assert.Equal((Vector3)(other.GetPos() * 5), room.targetPosition);
		p.Drag(from.x, from.y, from.x, from.y);
		Assert.Equal((Vector3)(from * 5), room.targetPosition);
	}

	[Fact]
	public void AirlocksRefuseWithoutControlOrPartnerAndRepeatSilently() {
		var p = Play.Party();
		var inner = (Airlock)p.Game().mainRoom.connections[Vector2.up];
		var outer = (Airlock)p.Game().fixedRooms[Vector2.up].connections[Vector2.up];
		var drifting = p.Drifting().rooms.SelectMany(r => r.connections.Values).OfType<Airlock>().First();
		// Clears earlier sounds so the refused calls below can be shown to play nothing.
		Play.Sounds();
		Assert.True(inner.SetDoor(true));
		Assert.False(outer.SetDoor(true));
		Assert.True(outer.SetDoor(false));
		Assert.False(drifting.SetDoor(false));
		Assert.False(drifting.SetDoor(true, true));
		Assert.Equal("", Play.Sounds());
		// Forcing isOpen makes the close a real change, so exactly one "close" sound plays.
		outer.isOpen = true;
		Assert.True(outer.SetDoor(false));
		Assert.Equal("close", Play.Sounds());
	}

	[Fact]
	public void ConnectedDoorwaysFindEachOtherFromBothEndsOfTheJoint() {
		var p = Play.Party();
		var main = p.Game().mainRoom;
		foreach (var pair in main.connections) {
			var other = pair.Value.GetConnected();
			// Each doorway's partner lies at the room's cell plus the direction key and points
			// back to it.
			Assert.Equal(main.GetPos() + pair.Key, other.room.GetPos());
			Assert.Equal(pair.Value, other.GetConnected());
		}
		Assert.Null(p.Game().fixedRooms[Vector2.up].connections[Vector2.up].GetConnected());
		Assert.Null(p.Game().MakeOpenConnection().GetConnected());
	}

	[Fact]
	public void SetFixedSpreadsThroughLocksAndUnregistersOnlyItsOwnCells() {
		var p = Play.Party();
		var ship = p.Drifting();
		p.DragToDock(ship);
		p.Until(() => ship.isFixed);
		var cell = ship.rooms[0].GetPos();
		// Registers the ship's cell to the main room; after SetFixed(false) only that key may
		// remain.
		p.Game().fixedRooms[cell] = p.Game().mainRoom;
		ship.SetFixed(false);
		Assert.False(p.Game().sanctuaryStation.isFixed);
		Assert.False(ship.rooms[0].body.isKinematic);
		Assert.Equal(new[] { cell }, p.Game().fixedRooms.Keys);
	}

	[Fact]
	public void SecondsLeftIsMinusOneUnlessLivingSoulsOutnumberGeneration() {
		var ship = Play.Party().Drifting();
		int souls = ship.aliens.Count;
		ship.lifeSupport = 100;
		ship.lifeSupportGen = souls;
		Assert.Equal(-1, ship.LifeSupportSecondsLeft());
		// One living soul more than generation gives 100 seconds from 100 units of life support.
		ship.lifeSupportGen = souls - 1;
		Assert.Equal(100, ship.LifeSupportSecondsLeft());
		// Starving one alien brings living souls back down to generation.
		ship.aliens[0].Starve();
		Assert.Equal(-1, ship.LifeSupportSecondsLeft());
	}

	[Fact]
	public void HintColourFollowsSecondsLeft() {
		var p = Play.Collision();
		var ship = p.Drifting();
		p.Hover(ship.rooms[0].GetPos().x, ship.rooms[0].GetPos().y);
		var hint = p.scene.hoverHint;
		ship.lifeSupportGen = 0;
		foreach (var (seconds, color) in new[] { (15f, hint.okColor), (14.9f, hint.dangerColor), (10f, hint.dangerColor), (9.9f, hint.alertColor) }) {
			// With generation at zero, this makes seconds left equal to the first value: 15 is ok,
			// 14.9 to 10 is danger, 9.9 is alert.
			ship.lifeSupport = seconds * ship.aliens.Count;
			ship.lastSecond = Time.time;
			p.Wait(Player.frame);
			Assert.Equal(color, hint.text.color);
		}
	}

	[Fact]
	public void NormalDistStaysInItsRange() {
		var game = Play.New().Game();
		var ints = Enumerable.Range(0, 2000).Select(i => game.NormalDist(2, 5)).ToList();
		// Over 2000 draws the ints cover 2 to 4 and never reach 5.
		Assert.Equal((2, 4), (ints.Min(), ints.Max()));
		var floats = Enumerable.Range(0, 2000).Select(i => game.NormalDist(0.6f, 1.2f)).ToList();
		Assert.InRange(floats.Min(), 0.6f, 0.7f);
		Assert.InRange(floats.Max(), 1.1f, 1.2f);
	}

	[Fact]
	public void ASlowerFinishKeepsTheBestTime() {
		var prefs = Path.GetTempFileName();
		// A stored best of 1 second, which any finish here is slower than.
		File.WriteAllText(prefs, "BestTime.Party Rescue=1\n");
		var p = Play.Party(1, prefs);
		// Each DockAll waits half a second, so the loop gives the mission at most 150 seconds to
		// end.
		for (int i = 0; i < 300 && !p.scene.Window("Party End").activeSelf; i++) {
			p.DockAll();
		}
		Assert.Equal(1, p.Game().mission.bestTime);
		Assert.EndsWith("\n0:01", p.scene.partyCounter.timeText.text);
		Assert.DoesNotContain("<color", p.scene.partyCounter.timeText.text);
	}
}

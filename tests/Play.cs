using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the scene as example/ does, with a seeded Random and a PlayerPrefs file of its own, and
/// plays the missions through the player's own commands.
/// </summary>
public static class Play {
	public static Player New(int seed = 1, string prefs = null) {
		PlayerPrefs.path = prefs ?? Path.GetTempFileName();
		Random.InitState(seed);
		return new Player(Scene.Build());
	}

	public static Player Party(int seed = 1, string prefs = null) {
		var p = New(seed, prefs);
		p.Wait(4);
		p.Close();
		p.Close();
		p.Close();
		p.Until(() => p.Game().ships.Count > 1);
		p.Wait(0.1f);
		return p;
	}

	public static Player Collision(int seed = 1) {
		var p = New(seed);
		p.Wait(4);
		p.Close();
		p.Close();
		p.Skip();
		p.Close();
		p.Until(() => p.Game().ships.Count > 1);
		p.Wait(0.1f);
		return p;
	}

	public static ShipType Game(this Player p) {
		return p.scene.game;
	}

	public static string Windows(this Player p) {
		return string.Join(", ", p.scene.windows.Where(w => w.activeSelf).Select(w => w.name));
	}

	public static string Sounds() {
		var played = string.Join(", ", AudioSource.played.Select(c => c.name));
		AudioSource.played.Clear();
		return played;
	}

	public static Ship Drifting(this Player p) {
		return p.Game().ships.FirstOrDefault(s => !s.isFixed);
	}

	/// <summary>
	/// Waits, frame by frame, until the condition holds, for at most the given seconds.
	/// </summary>
	public static void Until(this Player p, System.Func<bool> condition, float seconds = 60) {
		for (float t = 0; t < seconds && !condition(); t += Player.frame) {
			p.Wait(Player.frame);
		}
		Assert.True(condition());
	}

	/// <summary>
	/// Drags a room of the ship whose airlock faces a doorway of a fixed room to the cell beside it,
	/// where the whole ship lands on free cells. Returns the dragged room, or null if there is none.
	/// </summary>
	public static Room DragToDock(this Player p, Ship ship) {
		var taken = p.Game().ships.Where(s => s != ship).SelectMany(s => s.rooms.Select(r => r.GetPos()).Concat(Target(s))).ToList();
		foreach (var room in ship.rooms) {
			foreach (var side in room.connections.Keys.Where(k => room.connections[k] is Airlock)) {
				foreach (var f in p.Game().fixedRooms.Values.Where(f => f.connections.ContainsKey(-side))) {
					var shift = f.GetPos() - side - room.GetPos();
					if (ship.rooms.All(r => !taken.Contains(r.GetPos() + shift))) {
						p.Drag(room.GetPos().x, room.GetPos().y, f.GetPos().x - side.x, f.GetPos().y - side.y);
						return room;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The cells where a ship in flight will land.
	/// </summary>
	static IEnumerable<Vector2> Target(Ship ship) {
		var moving = ship.rooms.FirstOrDefault(r => r.maxVelocity != 0);
		if (moving == null) {
			return Enumerable.Empty<Vector2>();
		}
		var shift = (Vector2)(moving.targetPosition / 5) - moving.GetPos();
		return ship.rooms.Select(r => r.GetPos() + shift);
	}

	/// <summary>
	/// Sends every drifting ship that is not under way to dock, then waits half a second.
	/// </summary>
	public static void DockAll(this Player p) {
		foreach (var s in p.Game().ships.Where(s => !s.isFixed && s.rooms.All(r => r.maxVelocity == 0)).ToList()) {
			p.DragToDock(s);
		}
		p.Wait(0.5f);
	}
}

/*
 * Groups rooms and aliens and runs their life support. About once a second while not fixed, it
 * adds lifeSupportGen and takes 1 per living alien. When the supply runs out, the next living
 * alien starves and the pass stops. SetFixed marks rooms kinematic, registers them by grid cell in
 * ShipType.fixedRooms, and spreads through locks to other ships.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Ship : MonoBehaviour {

	public List<Room> rooms = new List<Room>();
	public bool isFixed;
	public Color color = Color.white;
	public List<Alien> aliens = new List<Alien>();

	public float lastSecond = 0;
	public float lifeSupport = 100;
	public float lifeSupportGen = 10;

	public ShipPointer pointer;
	public LifeSupportHint permaHint;
	public bool isHovered;

	public void Update() {
		if (Time.time - lastSecond > 1 && !isFixed) {
			lifeSupport += lifeSupportGen;
			foreach (var a in aliens) {
				if (a.isAlive && lifeSupport > 0) {
					lifeSupport -= 1;
				}
				else if (a.isAlive) {
					a.Starve();
					break;
				}
			}
			lastSecond = Time.time;
			var s = LifeSupportSecondsLeft();
			// The permanent hint appears once, when 15 seconds or less remain; -1 means the supply
			// is not draining.
			if (permaHint == null && s <= 15 && s != -1) {
				permaHint = ShipType.inst.MakeLifeSecondsLeft(this);
			}
		}
	}

	public float LifeSupportSecondsLeft() {
		// With gen 10, 12 living aliens and a supply of 40, drain is 2 and 20 seconds remain. The
		// first check counts dead aliens too.
		if (aliens.Count <= lifeSupportGen)
			return -1;
		float drain = aliens.Count(x => x.isAlive) - lifeSupportGen;
		if (drain <= 0)
			return -1;
		return lifeSupport / drain;
	}

	public void AddRoom(Room r) {
		rooms.Add(r);
		r.transform.parent = transform;
		r.ship = this;
		r.SetColor(color);
	}

	public void SetColor(Color c) {
		color = c;
		foreach (var r in rooms) {
			r.SetColor(c);
		}
	}

	public void SetFixed(bool isFixed) {
		this.isFixed = isFixed;
		foreach (var r in rooms) {
			r.SetKinematic(isFixed);
			if (isFixed) {
				ShipType.inst.fixedRooms[r.GetPos()] = r;
			}
			else if (ShipType.inst.fixedRooms.ContainsKey(r.GetPos()) && ShipType.inst.fixedRooms[r.GetPos()] == r) {
				ShipType.inst.fixedRooms.Remove(r.GetPos());
			}
			foreach (var lr in r.roomLocks.Keys) {
				// Only ships whose state differs are changed, which ends the spread through mutual
				// locks.
				if (lr.ship != this && lr.ship.isFixed != isFixed) {
					lr.ship.SetFixed(isFixed);
				}
			}
		}
	}

	public Bounds GetBounds() {
		Bounds bounds = new Bounds(rooms[0].transform.position, new Vector3(5, 5, 1));
		foreach (var r in rooms) {
			bounds.Encapsulate(new Bounds(r.transform.position, new Vector3(5, 5, 1)));
		}
		return bounds;
	}
}

/*
 * Writes the soul counts and mission time to two UI texts every frame, reading the stats
 * ShipType.inst computes. The lines show souls in need, saved souls against 150 and lost souls
 * against 15.
 */
using UnityEngine;

public class SoulCounter : MonoBehaviour {
	public UnityEngine.UI.Text numberText;
	public UnityEngine.UI.Text timeText;

	private void Update () {
		// Saved souls turn green at the 150 target. Lost souls turn orange at 10 and red at the 15 limit.
		numberText.text = ShipType.inst.inNeedSouls + "\n";
		numberText.text += "<color=" + (ShipType.inst.savedSouls >= 150 ? "#00ff00" : "#ffffff") + ">" + ShipType.inst.savedSouls + "</color> / 150\n";
		numberText.text += "<color=" + (ShipType.inst.lostSouls >= 15 ? "#D00000" : (ShipType.inst.lostSouls >= 10 ? "#FFB800" : "#ffffff")) + ">" + ShipType.inst.lostSouls + "</color> / 15";

		if (ShipType.inst.mission != null) {
			// Formats the time as minutes:seconds, so 125.7 seconds shows as 2:05.
			timeText.text = Mathf.FloorToInt(ShipType.inst.mission.currentTime / 60) + ":" + Mathf.FloorToInt(ShipType.inst.mission.currentTime % 60).ToString("D2");
		}
		else {
			timeText.text = "0:00";
		}

		// The current time is highlighted in yellow only when it exactly equals a nonzero best
		// time.
		if (ShipType.inst.mission != null && ShipType.inst.mission.currentTime == ShipType.inst.mission.bestTime && ShipType.inst.mission.bestTime != 0) {
			timeText.text = "<color=#FBFF00>" + timeText.text + "</color>";
		}

		// Show best time
		if (ShipType.inst.mission != null && ShipType.inst.mission.bestTime != 0) {
			timeText.text += "\n" + Mathf.FloorToInt(ShipType.inst.mission.bestTime / 60) + ":" + Mathf.FloorToInt(ShipType.inst.mission.bestTime % 60).ToString("D2");
		}
		else {
			// A question mark stands in for the best time until one exists.
			timeText.text += "\n?";
		}
	}
}

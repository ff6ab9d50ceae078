/*
 * Runs one mission as a coroutine. It clears the generator, shows the intro unless skipped, widens
 * the sky camera to 179 degrees, swaps the skybox and narrows it to 130. It then starts the base
 * with two active ships and raises the limit to six once four ships exist. It runs until 150 souls
 * are saved or 15 lost, records the best time on success, and shows an end window before moving
 * on.
 */
using UnityEngine;
using System.Collections;

public class ShipCollisionMission : Mission {
	public GameObject shipCounter;
	public GameObject endWindow;
	public GameObject endBadWindow;

	public void SetSkip() {
		skip = true;
	}

	public override IEnumerator Run() {
		generator = ShipType.inst;
		// reset mission where needed
		generator.Clear();

		shipCounter.SetActive(true);

		if (!skip) {
			introWindow.SetActive(true);
			// Waits each frame until the UI closes the intro window.
			while (introWindow.activeSelf) { yield return null; }
		} else {
			skip = false;
		}

		if (skip) {
			generator.NextMission();
			yield break;
		}

		
		ShipType.inst.skyCamera.targetFov = 179;
		ShipType.inst.skyCamera.changeSpeed = 50f;
		// The skybox is swapped only at the widest view; each wait needs the field of view to land
		// on the exact value.
		while (ShipType.inst.skyCamera.cam.fieldOfView != 179f) { yield return null; }
		ShipType.inst.skyCamera.skybox.material = skybox;
		ShipType.inst.skyCamera.targetFov = 130;
		ShipType.inst.skyCamera.changeSpeed = 50;
		while (ShipType.inst.skyCamera.cam.fieldOfView != 130f) { yield return null; }
		
		generator.nextWarp = Time.time + 4;
		
		generator.maxActiveShips = 2;
		generator.maxShips = 2000;
		generator.inbetweenWarp = 6;
		generator.lifeSupportDanger = 0.75f;
		generator.MakeBase();
		
		started = true;
		startTime = Time.time;

		while (ShipType.inst.ships.Count < 4) { yield return null; }

		generator.maxActiveShips = 6;
		generator.inbetweenWarp = 3;
		generator.lifeSupportDanger = 0.50f;

		while (ShipType.inst.savedSouls < 150 && ShipType.inst.lostSouls < 15) { yield return null; }

		started = false;
		if (ShipType.inst.savedSouls >= 150) {
			// A bestTime of 0 means no time has been recorded yet.
			if (bestTime == 0 || bestTime > (Time.time - startTime)) {
				bestTime = Time.time - startTime;
			}
			endWindow.SetActive(true);
			while (endWindow.activeSelf) { yield return null; }
		}
		else if (ShipType.inst.lostSouls >= 15) {
			endBadWindow.SetActive(true);
			while (endBadWindow.activeSelf) { yield return null; }
		}

		if (skip) {
			// A skip set while the end window is open lowers missionNr before NextMission
			// advances.
			generator.missionNr -= 1;
		}

		generator.NextMission();
	}

	public override void End() {
		shipCounter.SetActive(false);
		introWindow.SetActive(false);
		endWindow.SetActive(false);
		skip = false;
		currentTime = 0;
	}
}

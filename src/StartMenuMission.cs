/*
 * Runs the start menu as a mission. It clears the world and zooms the sky camera, then shows the
 * intro windows before handing off to the next mission.
 */
using System.Collections;
using UnityEngine;

public class StartMenuMission : Mission {
	public GameObject shipCounter;
	public GameObject endWindow;
	public GameObject firstIntroWindow;
	public bool firstRun = true;

	public void SetSkip() {
		skip = true;
	}

	public void EndGame() {
		Application.Quit();
	}

	public override IEnumerator Run() {
		generator = ShipType.inst;
		generator.Clear();

		ShipType.inst.skyCamera.targetFov = 179;
		ShipType.inst.skyCamera.changeSpeed = 50;
		// Waiting for exact equality works because SkyCamera clamps the field of view to its
		// target.
		while (ShipType.inst.skyCamera.cam.fieldOfView != 179) {
			yield return null;
		}
		ShipType.inst.skyCamera.skybox.material = skybox;
		ShipType.inst.skyCamera.targetFov = 160;
		ShipType.inst.skyCamera.changeSpeed = 0.25f;

		// The first intro window appears only once per session, since firstRun stays false
		// afterwards.
		if (firstRun) {
			firstIntroWindow.SetActive(true);
			while (firstIntroWindow.activeSelf) {
				yield return null;
			}
			firstRun = false;
		}

		introWindow.SetActive(true);
		while (introWindow.activeSelf) {
			yield return null;
		}
		// Continues only after the intro window has been closed.
		generator.NextMission();
	}

	public override void End() {
		introWindow.SetActive(false);
		skip = false;
	}
}

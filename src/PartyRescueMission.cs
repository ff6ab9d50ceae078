/*
 * Party mission in which ships warp in one after another. After the intro, it widens the sky
 * camera and sets the generator to allow 1 active ship, 11 ships in total and 2 seconds between
 * warps. It raises the active limit to 3 once 3 ships exist, and finishes when 11 ships exist and
 * none are active. It then records the best time and shows the end window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyRescueMission : Mission {
    
    public GameObject shipCounter;
    public GameObject endWindow;

    public void SetSkip()
    {
        skip = true;
    }

    public override IEnumerator Run()
    {
        generator = ShipType.inst;
        generator.Clear();
        shipCounter.SetActive(true);

        // A skip set before Run starts bypasses the intro and is cleared here. The check below
        // therefore only sees a skip set while the intro window was open.
        if (!skip)
        {
            introWindow.SetActive(true);
            while (introWindow.activeSelf)
            {
                yield return null;
            }
        }
        else
        {
            skip = false;
        }

        if (skip)
        {
            generator.NextMission();
            yield break;
        }

        ShipType.inst.skyCamera.skybox.material = skybox;

        ShipType.inst.skyCamera.targetFov = 150f;
        ShipType.inst.skyCamera.changeSpeed = 50f;
        // Spawning waits until the sky camera's field of view reaches the 150 target.
        while (ShipType.inst.skyCamera.cam.fieldOfView != 150)
        {
            yield return null;
        }

        generator.nextWarp = Time.time + 2f;
        generator.maxActiveShips = 1;
        generator.maxShips = 11;
        generator.inbetweenWarp = 2f;
        generator.lifeSupportDanger = 0f;
        generator.MakeBase();

        started = true;
        startTime = Time.time;

        while (ShipType.inst.ships.Count < 3)
            yield return null;

        generator.maxActiveShips = 3;

        while (ShipType.inst.ships.Count < 11 || ShipType.inst.activeShips != 0)
            yield return null;

        started = false;

        // A bestTime of 0 means none is recorded, so the first finish always sets it;
        // Mission.Update then saves it.
        if (bestTime == 0f || bestTime > Time.time - startTime)
        {
            bestTime = Time.time - startTime;
        }
        


        endWindow.SetActive(true);

        while (endWindow.activeSelf)
        {
            yield return null;
        }

        // SetSkip during the end window lowers missionNr by one before NextMission is called.
        if (skip)
        {
            generator.missionNr -= 1;
        }

        generator.NextMission();
    }

    public override void End()
    {
        shipCounter.SetActive(false);
        introWindow.SetActive(false);
        endWindow.SetActive(false);
        skip = false;

        currentTime = 0;
    }
}

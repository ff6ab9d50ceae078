/*
 * HUD showing the active ship count, the remaining ship count, the elapsed mission time as m:ss
 * and the best time below it. The elapsed time is coloured yellow when it equals the best time. A
 * "?" is shown when there is no best time.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyShipCounter : MonoBehaviour {

    public Text numberText;
    public Text timeText;

    void Update () {

        if (ShipType.inst.ships.Count == 1)
        {
            numberText.text = "0\n0";
        }
        else
        {
            // The second number subtracts the active ships and one more entry; for example, 6
            // ships with 2 active shows 2 and 3. A count of exactly 1 shows two zeros.
            numberText.text = ShipType.inst.activeShips + "\n" + (ShipType.inst.ships.Count - ShipType.inst.activeShips-1);
        }

        if (ShipType.inst.mission != null)
        {
            // For example, 125.4 seconds gives 2 minutes and 5 seconds, padded to "2:05".
            timeText.text = Mathf.FloorToInt(ShipType.inst.mission.currentTime / 60) + ":" + Mathf.FloorToInt(ShipType.inst.mission.currentTime % 60).ToString("D2");
        }
        else
        {
            timeText.text = "0:00";
        }

        // The highlight applies only when currentTime exactly equals a nonzero bestTime.
        if (ShipType.inst.mission != null && ShipType.inst.mission.currentTime == ShipType.inst.mission.bestTime && ShipType.inst.mission.bestTime != 0)
        {
            timeText.text = "<color=#FBFF00>" + timeText.text + "</color>";
        }


        if (ShipType.inst.mission != null && ShipType.inst.mission.bestTime != 0)
        {
            timeText.text += "\n" + Mathf.FloorToInt(ShipType.inst.mission.bestTime / 60) + ":" + Mathf.FloorToInt(ShipType.inst.mission.bestTime % 60).ToString("D2");
        }
        else
        {
            timeText.text += "\n?";
        }


    }
}

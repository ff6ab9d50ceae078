/*
 * Shows the ship's life-support countdown as UI text that follows its room on screen. It is hidden
 * when there is no ship, when the ship is fixed, or when lifeSupportDanger is 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeSupportHint : MonoBehaviour {

	public Ship ship;
	public Room room;
	public Text text;
	public RectTransform rect;

    public Color okColor;
    public Color dangerColor;
    public Color alertColor;
    public Color deathColor;

    public void Start()
    {
        rect = GetComponent<RectTransform>();
        text = GetComponent<Text>();
    }
	
	public void Update () {
		if (ship == null || ship.isFixed || ShipType.inst.lifeSupportDanger == 0)
        {
            text.enabled = false;
            return;
        }
		text.enabled = true;

        // A floored value of -1 is treated as no countdown. With lifeSupport at 0 it shows ":(" in
        // deathColor; otherwise it shows ":)" in okColor.
        int nr = Mathf.FloorToInt(ship.LifeSupportSecondsLeft());

        if (nr == -1 && ship.lifeSupport == 0 )
        {
            text.color = deathColor;
        }
        else if (nr == -1)
        {
            text.color = okColor;
        }
        else if (nr < 10)
        {
            text.color = alertColor;
        }
        else if (nr < 15)
        {
            text.color = dangerColor;
        }
        else
        {
            text.color = okColor;
        }

        if (nr == -1 && ship.lifeSupport == 0)
        {
            text.text = ":(";
        }
        else if(nr == -1)
        {
            text.text = ":)";
        }
        else
        {
            text.text = nr + "s";
        }

        // Projects the room's world position to screen space each frame so the text tracks the
        // room.
        Vector2 pos = RectTransformUtility.WorldToScreenPoint(Camera.main, room.transform.position);

		transform.position = pos;
	}
}

/*
 * A port on one side of a room. Rotate places it 2.5 units from the room centre, facing roomDir,
 * and swaps in upSprite for vertical sides. GetConnected looks through the room's roomLocks joints
 * for a neighbour lying in this port's direction and returns that neighbour's port on the opposite
 * side. While a non-kinematic body overlaps the trigger, it is moved to the "Passing" layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class Connection : MonoBehaviour {

    public Sprite upSprite;

	public Room room;
	public Vector2 roomDir;

    public bool isOpen = true;

    public Connection GetConnected()
    {
        if (room == null)
            return null;

        foreach (KeyValuePair<Room, RelativeJoint2D> entry in room.roomLocks)
        {
            // The sign of linearOffset depends on which body the joint is attached to. The code
            // expects roomDir*5 when the other room is the connected body and roomDir*-5 when this
            // room is.
            if ((entry.Value.connectedBody != room.body && room.IsKindaEqual(entry.Value.linearOffset, roomDir * 5f)) || (entry.Value.connectedBody == room.body && room.IsKindaEqual(entry.Value.linearOffset, roomDir*-5f)))
            {
                // The matching port faces the opposite way; for example, an up port pairs with the
                // neighbour's down port. A neighbour with no port there gives no match.
                if (entry.Key.connections.ContainsKey(roomDir * -1f))
                {
                    return entry.Key.connections[roomDir * -1f];
                }
            }
        }

        return null;
    }

	public void SetRoom(Room r, Vector2 dir){
		room = r;
		Rotate (dir);
	}

	public void Rotate(Vector2 dir){
        if (upSprite != null)
        {
            if (dir == Vector2.up || dir == Vector2.down)
            {
                GetComponent<SpriteRenderer>().sprite = upSprite;
            }
        }

        roomDir = dir;
		if (dir == Vector2.up) {
			transform.localPosition = new Vector2 (0f, (2.5f));
			transform.localEulerAngles = new Vector3(0f,0f,-90f);
		}
		if (dir == Vector2.down) {
			transform.localPosition = new Vector2 (0f, -(2.5f));
			transform.localEulerAngles = new Vector3(0f,0f,90f);
		}
		if (dir == Vector2.left) {
			transform.localPosition = new Vector2 (-(2.5f), 0f);
			transform.localEulerAngles = new Vector3(0f,0f,0f);
		}
		if (dir == Vector2.right) {
			transform.localPosition = new Vector2 ((2.5f), 0f);
			transform.localEulerAngles = new Vector3(0f,0f,180f);
		}
	}

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.attachedRigidbody != null && !other.attachedRigidbody.isKinematic)
        {
            other.attachedRigidbody.gameObject.layer = LayerMask.NameToLayer("Passing");
        }
    }

    public void OnTriggerExit2D(Collider2D other)
    {
        if (other.attachedRigidbody != null && !other.attachedRigidbody.isKinematic)
        {
            // Exit always sets the layer to Default rather than restoring the layer the body had
            // before.
            other.attachedRigidbody.gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }
}

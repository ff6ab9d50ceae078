/*
 * Clickable airlock door built on Connection. The door object is active while the airlock is
 * closed, so isOpen is always the inverse of its active state. Clicks and the open and close
 * helpers all go through SetDoor. SetDoor refuses when the parent ship is not fixed, unless
 * ignoreControl is set, and it refuses to open when no connection is attached.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Airlock : Connection, IPointerClickHandler {

	public GameObject door;

	public AudioClip openSound;
	public AudioClip closeSound;
	public AudioClip lockSound;


    public void Start()
    {
        isOpen = !door.activeSelf;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetDoor(!isOpen);

    }

    public bool SetDoor(bool isOpen, bool ignoreControl =false)
    {

        if (!ignoreControl && !GetComponentInParent<Ship>().isFixed)
        {
            return false;
        }

        if(isOpen && GetConnected() == null)
        {
            return false;
        }

        // A sound plays only when the state actually changes, so asking for the current state is
        // silent.
        if (isOpen && !this.isOpen)
        {
            GetComponent<AudioSource>().PlayOneShot(openSound);
        }
        if (!isOpen && this.isOpen)
        {
            GetComponent<AudioSource>().PlayOneShot(closeSound);
        }

        door.SetActive(!isOpen);
        this.isOpen = isOpen;

        return true;
    }
	public void CloseDoor(){
		SetDoor (false);
	}

	public void OpenDoor(){
		SetDoor (true);
	}

    public void PlayLock()
    {
        GetComponent<AudioSource>().PlayOneShot(lockSound);
    }
}

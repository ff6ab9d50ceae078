/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class Door : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}

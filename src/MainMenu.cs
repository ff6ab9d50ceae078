/*
 * Pauses the game while the menu is active by setting timeScale to 0 on enable and back to 1 on
 * disable.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {

    private void OnDisable()
    {
        Time.timeScale = 1f;
    }

    private void OnEnable()
    {
        Time.timeScale = 0f;
    }
}

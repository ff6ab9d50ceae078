/*
 * Base mission. Run clears the generator, shows the intro window and waits until it is closed. It
 * then either moves to the next mission, if skip was set, or builds the base and starts the timer.
 * The best time is stored in PlayerPrefs under a key built from the object's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Mission : MonoBehaviour
{
    public float startTime;
    public float currentTime;

    public bool started;

    public float bestTime;

    public string title;
    public string text;

    public ShipType generator;

    public GameObject introWindow;

    public bool skip;

    public Material skybox;

    public virtual void Start()
    {
        generator = ShipType.inst;

        // A missing key reads as 0, which the mission code treats as no best time yet.
        bestTime = PlayerPrefs.GetFloat("BestTime."+gameObject.name);
    }

    public virtual IEnumerator Run()
    {

        skip = false;

        generator = ShipType.inst;
        generator.Clear();

        introWindow.SetActive(true);

        while (introWindow.activeSelf)
        {
            yield return null;
        }

        if (skip)
        {
            generator.NextMission();
            yield break;
        }

        generator.MakeBase();

        started = true;
        startTime = Time.time;
    }

    void Update()
    {
        if (started)
        {
            // Elapsed time uses the start time of the generator's current mission, not this
            // object's own startTime.
            currentTime = Time.time - ShipType.inst.mission.startTime;
        }

        // Writes only when the stored value differs, so subclasses only need to change bestTime
        // for it to be saved.
        if (PlayerPrefs.GetFloat("BestTime." + gameObject.name) != bestTime)
        {
            PlayerPrefs.SetFloat("BestTime." + gameObject.name, bestTime);
        }
    }

    public virtual void End()
    {
        currentTime = 0;
    }

}

/*
 * Fires the shared static event with true at start, notifying every subscribed listener.
 */
using UnityEngine;
using UnityEngine.Events;

public class Cue_BoolEvent : UnityEvent<bool> {
}

public class scrWindCue : MonoBehaviour
{
    public static Cue_BoolEvent windCueEvent = new Cue_BoolEvent();

    void Start()
    {
        windCueEvent.Invoke(true);
    }
}

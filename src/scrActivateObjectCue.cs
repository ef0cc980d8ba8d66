/*
 * A cue object that, on Start, broadcasts its key to every scrActivateObject listening on the
 * static event and then destroys its own GameObject.
 */
using UnityEngine;
using UnityEngine.Events;

public class Cue_StringEvent : UnityEvent<string>
{
}

public class scrActivateObjectCue : MonoBehaviour
{
    /// <summary>
    /// Static, so every cue and every listener share this one event.
    /// </summary>
    public static Cue_StringEvent activateObjectCue = new Cue_StringEvent();

    public string key;

    void Start()
    {
        activateObjectCue.Invoke(key);
        Destroy(gameObject);
    }
}

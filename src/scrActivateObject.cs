/*
 * Listens on the shared cue event while enabled. When a cue arrives, it stores the key, and on the
 * next Update it sets objectToActivate to shouldActivate if the key matches its own. A disabled
 * component is not listening and misses any cue sent meanwhile.
 */
using UnityEngine;
using UnityEngine.Events;

public class scrActivateObject : MonoBehaviour
{ 
    public string key = "noKey";
    public GameObject objectToActivate;
    public bool shouldActivate = true;

    [HideInInspector]
    public bool activate = false;
    [HideInInspector]
    public string broadcastKey = "";

    private void OnEnable() {
        scrActivateObjectCue.activateObjectCue.AddListener(ListenForActivateObjectCue);
    }

    private void OnDisable() {
        scrActivateObjectCue.activateObjectCue.RemoveListener(ListenForActivateObjectCue);
    }

    /// <summary>
    /// Only the last key received before Update is kept; if several cues arrive in one frame, the
    /// earlier keys are lost.
    /// </summary>
    void ListenForActivateObjectCue(string _key) {
        broadcastKey = _key;
        activate = true;
    }

    private void Update() {
        if (activate) {
            if (broadcastKey == key) {
                objectToActivate.SetActive(shouldActivate);
            }
            // The pending state is cleared whether or not the key matched.
            activate = false;
            broadcastKey = "";
        }
    }
}

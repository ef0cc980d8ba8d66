/*
 * Counts waitFor down in seconds and then adds note to the notification displayer exactly once.
 */
using UnityEngine;

public class scrAddNote : MonoBehaviour
{
    public Notification note;
    public float waitFor;
    private bool addedNote;
    void Start()
    {
        
    }

    void Update()
    {
        if (!addedNote) {
            waitFor -= Time.deltaTime;
            // A waitFor of zero or less adds the note on the first Update.
            if (waitFor <= 0) {
                scrNotificationDisplayer.instance.AddNotification(note);
                addedNote = true;
            }
        }
    }
}

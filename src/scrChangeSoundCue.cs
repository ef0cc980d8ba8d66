using UnityEngine;

/// <summary>
/// Fires the cue once with true at scene start, then removes itself, so listeners that subscribe
/// after this Start miss it.
/// </summary>
public class scrChangeSoundCue : MonoBehaviour
{
    public static Cue_BoolEvent changeSoundCue = new Cue_BoolEvent();
    // Start is called before the first frame update
    void Start()
    {
        changeSoundCue.Invoke(true);
        Destroy(gameObject);
    }
}

using UnityEngine;

/// <summary>
/// Flags for speedrun timers: raised at the start of a level and on the ending screen.
/// </summary>
public class scrSpeedRunData : MonoBehaviour
{
    public static scrSpeedRunData instance;

    public static SpeedRunFlags SpeedRunData = new SpeedRunFlags();

    public class SpeedRunFlags
    {
        public bool onLevelStart;
        public bool onEndingScreen;
    }

    /// <summary>
    /// How long the level start flag stays raised.
    /// </summary>
    public float levelStartFlagDuration = 0.5f;

    void Awake()
    {
        instance = this;
    }

    public void InvokeResetOnLevelStart()
    {
        Invoke("ResetOnLevelStart", levelStartFlagDuration);
    }

    void ResetOnLevelStart()
    {
        SpeedRunData.onLevelStart = false;
    }
}

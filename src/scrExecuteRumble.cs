/*
 * RumbleType is an asset holding vibration curves and a duration. scrExecuteRumble, on Start,
 * finds the scrRumbleManager on the object tagged SystemMaster and passes it that asset.
 */
using UnityEngine;
using XInputDotNetPure;

[CreateAssetMenu(fileName = "rumbleNew", menuName = "Rumble")]
public class RumbleType : ScriptableObject
{
    public AnimationCurve frequencyLow, frequencyHigh, amplitudeLow, amplitudeHigh, pcLeft, pcRight;

    /// <summary>
    /// Seconds for the manager's timer to go from 0 to 1; the manager treats any value under 0.1 as
    /// 0.1.
    /// </summary>
    public float duration = 1.0f;
}

public class scrExecuteRumble : MonoBehaviour
{
    private scrRumbleManager rumbleManager;
    public RumbleType rumble;

    void Start()
    {
        rumbleManager = GameObject.FindGameObjectWithTag("SystemMaster").GetComponent<scrRumbleManager>();
        // Replaces any running rumble and restarts its timer at 0.
        rumbleManager.ExecuteRumble(rumble);
    }
}

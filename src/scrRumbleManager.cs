using UnityEngine;
using XInputDotNetPure;

using UnityEngine.InputSystem;

public class scrRumbleManager : MonoBehaviour {
    public RumbleType rumbleType;
    private float rumbleTimer;

    private PlayerIndex playerIndex;
    private GamePadState state;
    private GamePadState prevState;

    void Start() {
        
    }

    void Update() {
        HandleRumbles();
    }

    /// <summary>
    /// Runs only while a gamepad is connected. The timer climbs to 1 over the rumble's duration, at
    /// least a tenth of a second, and the motors are stopped once it gets there.
    /// </summary>
    void HandleRumbles() {
        if (rumbleType != null) {
            if (Gamepad.all.Count == 0) {
                return;
            }
            rumbleTimer += Time.deltaTime / Mathf.Max(0.1f, rumbleType.duration);
            // Clamped so the timer lands on exactly 1 and the stop branch below runs.
            rumbleTimer = Mathf.Min(rumbleTimer, 1f);

            if (rumbleTimer != 1) {
                GamePad.SetVibration(
                    playerIndex,
                    rumbleType.amplitudeLow.Evaluate(rumbleTimer) * 4,
                    rumbleType.amplitudeHigh.Evaluate(rumbleTimer) * 4);
            } else {
                GamePad.SetVibration(playerIndex, 0, 0);
            }
        }
    }

    /// <summary>
    /// Restarts the timer, so a new rumble replaces any rumble still playing.
    /// </summary>
    public void ExecuteRumble(RumbleType type) {
        rumbleTimer = 0;
        rumbleType = type;
    }
}

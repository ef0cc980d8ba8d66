// Stand-in for XInputDotNetPure, the XInput gamepad wrapper: GamePad.SetVibration keeps the last
// motor speeds set for each pad (no pad is driven), which the host reads back with LastVibration.
using System.Collections.Generic;

namespace XInputDotNetPure
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four,
    }

    public struct GamePadState
    {
    }

    public static class GamePad
    {
        static Dictionary<PlayerIndex, (float leftMotor, float rightMotor)> vibrations = new Dictionary<PlayerIndex, (float, float)>();

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) => vibrations[playerIndex] = (leftMotor, rightMotor);

        /// <summary>Host-facing: the motor speeds last set for the pad, zero when none were.</summary>
        public static (float leftMotor, float rightMotor) LastVibration(PlayerIndex playerIndex) =>
            vibrations.TryGetValue(playerIndex, out var v) ? v : (0f, 0f);
    }
}

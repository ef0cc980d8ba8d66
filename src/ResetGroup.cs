/// <summary>
/// Five option groups by name; Audio has the value zero.
/// </summary>
public enum ResetGroup
{
    Audio,
    Gamepad,
    Graphics,
    KeyboardMouse,
    Gameplay
}

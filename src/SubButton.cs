/// <summary>
/// Four directions plus NONE, which comes last, so the default value is UP.
/// </summary>
public enum SubButton
{
    UP,
    DOWN,
    LEFT,
    RIGHT,
    NONE
}

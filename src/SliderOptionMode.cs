/// <summary>
/// Three slider modes; NONE has the value zero and so is the default.
/// </summary>
public enum SliderOptionMode
{
    NONE,
    DECIMAL,
    INT
}

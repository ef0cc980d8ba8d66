/// <summary>
/// Two language choices; English has the value zero and so is the default.
/// </summary>
public enum Language
{
    English,
    Japanese
}

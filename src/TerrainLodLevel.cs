/// <summary>
/// Four levels named Full, Half, Quarter and Eighth, numbered from zero.
/// </summary>
public enum TerrainLodLevel
{
    Full,
    Half,
    Quarter,
    Eighth
}

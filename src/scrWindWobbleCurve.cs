using UnityEngine;

/// <summary>
/// The one wobble curve that every scrWindWobble shares: a full sway out and back over one unit of
/// time.
/// </summary>
public static class scrWindWobbleCurve
{
    public static AnimationCurve windWobbleCurve = new AnimationCurve(
        new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f), new Keyframe(0.75f, -1f), new Keyframe(1f, 0f));
}

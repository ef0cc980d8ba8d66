/*
 * An asset, created from the editor's asset menu, that holds per-axis curves for position, scale
 * and rotation, each group paired with a multiplier. Every curve defaults to a constant zero over
 * times 0 to 1, so a new asset holds only zero values. angleScale defaults to 360, while the
 * position and scale multipliers default to 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "traAniNew", menuName = "Visuals/Transform Animation", order = 1)]
public class TransformAnimation : ScriptableObject {
    [SerializeField] public AnimationCurve XPositionCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve YPositionCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve ZPositionCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public float positionScale = 1;

    [SerializeField] public AnimationCurve XScaleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve YScaleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve ZScaleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public float scaleScale = 1;

    [SerializeField] public AnimationCurve XangleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve YangleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public AnimationCurve ZangleCurve = AnimationCurve.Constant(0, 1, 0);
    [SerializeField] public float angleScale = 360;

}

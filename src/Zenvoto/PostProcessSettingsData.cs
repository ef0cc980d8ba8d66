/*
 * Copies post-processing effect settings from Unity Post Processing Stack volume components
 * (ColorGrading, Vignette, Bloom) into plain serializable objects. Each constructor starts from
 * default values and copies a parameter only when that parameter's overrideState is set.
 * Parameters the component leaves alone keep their defaults. When the component is null, every
 * parameter keeps its default. VignetteSettings and BloomSettings can also be put back to their
 * defaults with Reset and blended with Lerp, which writes a mix of two snapshots into the instance
 * it is called on. ColorGradingSettings only captures and has neither Reset nor Lerp.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Zenvoto
{
    /// <summary>
    /// Snapshot of a ColorGrading component. The field initializers below are the values kept for
    /// every parameter the component does not override, or for all of them when no component is
    /// given.
    /// </summary>
    [System.Serializable]
    public class ColorGradingSettings
    {
        public GradingMode gradingMode = GradingMode.HighDefinitionRange;
        public Tonemapper tonemapper;
        public float toneCurveToeStrength;
        public float toneCurveToeLength = 0.5f;
        public float toneCurveShoulderStrength;
        public float toneCurveShoulderLength = 0.5f;
        public float toneCurveShoulderAngle;
        public float toneCurveGamma = 1f;
        public float ldrLutContribution = 1f;
        public float temperature;
        public float tint;
        public Color colorFilter = Color.white;
        public float hueShift;
        public float saturation;
        public float brightness;
        public float postExposure;
        public float contrast;
        /// <summary>
        /// The nine mixer weights start as an identity mix: each output channel weights its own
        /// input at 100 and the other two inputs at 0, so red out takes only red in.
        /// </summary>
        public float mixerRedOutRedIn = 100f;
        public float mixerRedOutGreenIn;
        public float mixerRedOutBlueIn;
        public float mixerGreenOutRedIn;
        public float mixerGreenOutGreenIn = 100f;
        public float mixerGreenOutBlueIn;
        public float mixerBlueOutRedIn;
        public float mixerBlueOutGreenIn;
        public float mixerBlueOutBlueIn = 100f;
        /// <summary>
        /// Lift, gamma and gain start at 1 in each color component and 0 in w.
        /// </summary>
        public Vector4 lift = new Vector4(1f, 1f, 1f, 0f);

        public Vector4 gamma = new Vector4(1f, 1f, 1f, 0f);
        public Vector4 gain = new Vector4(1f, 1f, 1f, 0f);

        /// <summary>
        /// Each channel curve starts as a straight line from key (0,0) to key (1,1), both keys with
        /// tangents of 1, so an input of 0.3 maps to 0.3. The last Spline argument gives the 0 to 1
        /// range.
        /// </summary>
        public Spline masterCurve = new Spline(new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)), 0f, false, new Vector2(0f, 1f));
        public Spline redCurve = new Spline(new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)), 0f, false, new Vector2(0f, 1f));
        public Spline greenCurve = new Spline(new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)), 0f, false, new Vector2(0f, 1f));
        public Spline blueCurve = new Spline(new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)), 0f, false, new Vector2(0f, 1f));
        /// <summary>
        /// The hue and saturation curves start with no keys and pass 0.5 as their second argument.
        /// Only the two curves that take hue as input pass true for the loop flag, since hue wraps
        /// around.
        /// </summary>
        public Spline hueVsHueCurve = new Spline(new AnimationCurve(), 0.5f, true, new Vector2(0f, 1f));
        public Spline hueVsSatCurve = new Spline(new AnimationCurve(), 0.5f, true, new Vector2(0f, 1f));
        public Spline satVsSatCurve = new Spline(new AnimationCurve(), 0.5f, false, new Vector2(0f, 1f));
        public Spline lumVsSatCurve = new Spline(new AnimationCurve(), 0.5f, false, new Vector2(0f, 1f));

        /// <summary>
        /// Copies each overridden parameter independently. A component that overrides only
        /// temperature therefore yields the component's temperature and the initializer value for
        /// every other field. A null argument skips all copying.
        /// </summary>
        public ColorGradingSettings([CanBeNull] ColorGrading colorGrading)
        {
            if (colorGrading != null)
            {
                // overrideState is the per-parameter flag of the volume component. When it is
                // false, the default set by the initializer above is kept rather than the
                // component's stored value.
                if (colorGrading.gradingMode.overrideState)
                {
                    gradingMode = colorGrading.gradingMode.value;
                }

                if (colorGrading.tonemapper.overrideState)
                {
                    tonemapper = colorGrading.tonemapper.value;
                }

                if (colorGrading.toneCurveToeStrength.overrideState)
                {
                    toneCurveToeStrength = colorGrading.toneCurveToeStrength.value;
                }

                if (colorGrading.toneCurveToeLength.overrideState)
                {
                    toneCurveToeLength = colorGrading.toneCurveToeLength.value;
                }

                if (colorGrading.toneCurveShoulderStrength.overrideState)
                {
                    toneCurveShoulderStrength = colorGrading.toneCurveShoulderStrength.value;
                }

                if (colorGrading.toneCurveShoulderLength.overrideState)
                {
                    toneCurveShoulderLength = colorGrading.toneCurveShoulderLength.value;
                }

                if (colorGrading.toneCurveShoulderAngle.overrideState)
                {
                    toneCurveShoulderAngle = colorGrading.toneCurveShoulderAngle.value;
                }

                if (colorGrading.toneCurveGamma.overrideState)
                {
                    toneCurveGamma = colorGrading.toneCurveGamma.value;
                }

                if (colorGrading.ldrLutContribution.overrideState)
                {
                    ldrLutContribution = colorGrading.ldrLutContribution.value;
                }

                if (colorGrading.temperature.overrideState)
                {
                    temperature = colorGrading.temperature.value;
                }

                if (colorGrading.tint.overrideState)
                {
                    tint = colorGrading.tint.value;
                }

                if (colorGrading.colorFilter.overrideState)
                {
                    colorFilter = colorGrading.colorFilter.value;
                }

                if (colorGrading.hueShift.overrideState)
                {
                    hueShift = colorGrading.hueShift.value;
                }

                if (colorGrading.saturation.overrideState)
                {
                    saturation = colorGrading.saturation.value;
                }

                if (colorGrading.brightness.overrideState)
                {
                    brightness = colorGrading.brightness.value;
                }

                if (colorGrading.postExposure.overrideState)
                {
                    postExposure = colorGrading.postExposure.value;
                }

                if (colorGrading.contrast.overrideState)
                {
                    contrast = colorGrading.contrast.value;
                }

                if (colorGrading.mixerRedOutRedIn.overrideState)
                {
                    mixerRedOutRedIn = colorGrading.mixerRedOutRedIn.value;
                }

                if (colorGrading.mixerRedOutGreenIn.overrideState)
                {
                    mixerRedOutGreenIn = colorGrading.mixerRedOutGreenIn.value;
                }

                if (colorGrading.mixerRedOutBlueIn.overrideState)
                {
                    mixerRedOutBlueIn = colorGrading.mixerRedOutBlueIn.value;
                }

                if (colorGrading.mixerGreenOutRedIn.overrideState)
                {
                    mixerGreenOutRedIn = colorGrading.mixerGreenOutRedIn.value;
                }

                if (colorGrading.mixerGreenOutGreenIn.overrideState)
                {
                    mixerGreenOutGreenIn = colorGrading.mixerGreenOutGreenIn.value;
                }

                if (colorGrading.mixerGreenOutBlueIn.overrideState)
                {
                    mixerGreenOutBlueIn = colorGrading.mixerGreenOutBlueIn.value;
                }

                if (colorGrading.mixerBlueOutRedIn.overrideState)
                {
                    mixerBlueOutRedIn = colorGrading.mixerBlueOutRedIn.value;
                }

                if (colorGrading.mixerBlueOutGreenIn.overrideState)
                {
                    mixerBlueOutGreenIn = colorGrading.mixerBlueOutGreenIn.value;
                }

                if (colorGrading.mixerBlueOutBlueIn.overrideState)
                {
                    mixerBlueOutBlueIn = colorGrading.mixerBlueOutBlueIn.value;
                }

                if (colorGrading.lift.overrideState)
                {
                    lift = colorGrading.lift.value;
                }

                if (colorGrading.gamma.overrideState)
                {
                    gamma = colorGrading.gamma.value;
                }

                if (colorGrading.gain.overrideState)
                {
                    gain = colorGrading.gain.value;
                }

                // Spline is a class, so these assignments store references to the component's own
                // curve objects in place of the default Splines. Changing a curve through this
                // snapshot therefore changes it on the component as well.
                if (colorGrading.masterCurve.overrideState)
                {
                    masterCurve = colorGrading.masterCurve.value;
                }

                if (colorGrading.redCurve.overrideState)
                {
                    redCurve = colorGrading.redCurve.value;
                }

                if (colorGrading.greenCurve.overrideState)
                {
                    greenCurve = colorGrading.greenCurve.value;
                }

                if (colorGrading.blueCurve.overrideState)
                {
                    blueCurve = colorGrading.blueCurve.value;
                }

                if (colorGrading.hueVsHueCurve.overrideState)
                {
                    hueVsHueCurve = colorGrading.hueVsHueCurve.value;
                }

                if (colorGrading.hueVsSatCurve.overrideState)
                {
                    hueVsSatCurve = colorGrading.hueVsSatCurve.value;
                }

                if (colorGrading.satVsSatCurve.overrideState)
                {
                    satVsSatCurve = colorGrading.satVsSatCurve.value;
                }

                if (colorGrading.lumVsSatCurve.overrideState)
                {
                    lumVsSatCurve = colorGrading.lumVsSatCurve.value;
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of a Vignette component that can also be reset and blended. Defaults are opaque
    /// black, center (0.5, 0.5), smoothness 0.2, roundness 1, intensity 0 and not rounded.
    /// </summary>
    [System.Serializable]
    public class VignetteSettings
    {
        public Color Color = new Color(0f, 0f, 0f, 1f);
        public Vector2 Center = new Vector2(0.5f, 0.5f);
        public float Intensity;
        public float Smoothness = 0.2f;
        public float Roundness = 1f;
        public bool Rounded;

        /// <summary>
        /// Reset assigns the same values as the field initializers, so this constructor and the
        /// capturing one start from one baseline.
        /// </summary>
        public VignetteSettings()
        {
            Reset();
        }

        /// <summary>
        /// Re-sets the baseline before copying any overrides. Intensity and Rounded are not
        /// assigned here, so they keep their initializer values of 0 and false. A null vignette
        /// returns with that baseline.
        /// </summary>
        public VignetteSettings([CanBeNull] Vignette vignette)
        {
            Color = new Color(0f, 0f, 0f, 1f);
            Center = new Vector2(0.5f, 0.5f);
            Smoothness = 0.2f;
            Roundness = 1f;

            if (vignette == null)
            {
                return;
            }

            if (vignette.color.overrideState)
            {
                Color = vignette.color.value;
            }

            if (vignette.center.overrideState)
            {
                Center = vignette.center.value;
            }

            if (vignette.intensity.overrideState)
            {
                Intensity = vignette.intensity.value;
            }

            if (vignette.rounded.overrideState)
            {
                Rounded = vignette.rounded.value;
            }

            if (vignette.roundness.overrideState)
            {
                Roundness = vignette.roundness.value;
            }

            if (vignette.smoothness.overrideState)
            {
                Smoothness = vignette.smoothness.value;
            }
        }

        /// <summary>
        /// Returns every field to the defaults, including Intensity 0 and Rounded false, so a
        /// reused instance drops values it captured or blended earlier.
        /// </summary>
        public void Reset()
        {
            Color = new Color(0f, 0f, 0f, 1f);
            Center = new Vector2(0.5f, 0.5f);
            Intensity = 0f;
            Smoothness = 0.2f;
            Roundness = 1f;
            Rounded = false;
        }

        /// <summary>
        /// Writes a blend of a and b into this instance. Neither a nor b may be null. This instance
        /// may itself be a or b, because each field reads only its own two source values before it
        /// is written. t = 0 copies a exactly and t &gt;= 1 copies b exactly. Any other t,
        /// including a negative one, takes the interpolating branch.
        /// </summary>
        public void Lerp(VignetteSettings a, VignetteSettings b, float t)
        {
            if (t == 0f)
            {
                Color = a.Color;
                Center = a.Center;
                Intensity = a.Intensity;
                Smoothness = a.Smoothness;
                Roundness = a.Roundness;
                Rounded = a.Rounded;
            }
            else if (t >= 1f)
            {
                Color = b.Color;
                Center = b.Center;
                Intensity = b.Intensity;
                Smoothness = b.Smoothness;
                Roundness = b.Roundness;
                Rounded = b.Rounded;
            }
            else
            {
                // Unity's Lerp functions clamp t to 0..1, so a negative t reproduces a's values.
                // For example, Intensity going from 0 to 0.4 at t = 0.25 gives 0.1.
                Color = Color.Lerp(a.Color, b.Color, t);
                Center = Vector2.Lerp(a.Center, b.Center, t);
                Intensity = Mathf.Lerp(a.Intensity, b.Intensity, t);
                Smoothness = Mathf.Lerp(a.Smoothness, b.Smoothness, t);
                Roundness = Mathf.Lerp(a.Roundness, b.Roundness, t);
                // Rounded is a bool and cannot be blended. Any t between 0 and 1 switches to b's
                // value at once, so t = 0.01 already gives b, while a negative t keeps a.
                Rounded = t > 0f ? b.Rounded : a.Rounded;
            }
        }
    }

    /// <summary>
    /// Snapshot of a Bloom component that follows the same capture, Reset and Lerp pattern as
    /// VignetteSettings. It has no bool field, so every field is interpolated.
    /// </summary>
    [System.Serializable]
    public class BloomSettings
    {
        public float Intensity;
        public float Threshold = 1f;
        public float SoftKnee = 0.5f;
        public float Clamp = 65472f;
        public float Diffusion = 7f;
        public float AnamorphicRatio;
        public Color Color = Color.white;

        public BloomSettings()
        {
            Reset();
        }

        /// <summary>
        /// Assigns the baseline for every field except Intensity and AnamorphicRatio, which stay at
        /// 0 from their initializers. A null bloom returns with that baseline.
        /// </summary>
        public BloomSettings([CanBeNull] Bloom bloom)
        {
            Threshold = 1f;
            SoftKnee = 0.5f;
            Clamp = 65472f;
            Diffusion = 7f;
            Color = Color.white;

            if (bloom == null)
            {
                return;
            }

            if (bloom.intensity.overrideState)
            {
                Intensity = bloom.intensity.value;
            }

            if (bloom.threshold.overrideState)
            {
                Threshold = bloom.threshold.value;
            }

            if (bloom.softKnee.overrideState)
            {
                SoftKnee = bloom.softKnee.value;
            }

            if (bloom.clamp.overrideState)
            {
                Clamp = bloom.clamp.value;
            }

            if (bloom.diffusion.overrideState)
            {
                Diffusion = bloom.diffusion.value;
            }

            if (bloom.anamorphicRatio.overrideState)
            {
                AnamorphicRatio = bloom.anamorphicRatio.value;
            }

            if (bloom.color.overrideState)
            {
                Color = bloom.color.value;
            }
        }

        /// <summary>
        /// Restores the same values as the field initializers, clearing anything captured or
        /// blended earlier.
        /// </summary>
        public void Reset()
        {
            Intensity = 0f;
            Threshold = 1f;
            SoftKnee = 0.5f;
            Clamp = 65472f;
            Diffusion = 7f;
            AnamorphicRatio = 0f;
            Color = Color.white;
        }

        /// <summary>
        /// Uses the same three cases as VignetteSettings.Lerp: t = 0 copies a, t &gt;= 1 copies b,
        /// and otherwise each field is interpolated with t clamped to 0..1. Aliasing this instance
        /// with a or b is safe for the same reason as in VignetteSettings.Lerp.
        /// </summary>
        public void Lerp(BloomSettings a, BloomSettings b, float t)
        {
            if (t == 0f)
            {
                Intensity = a.Intensity;
                Threshold = a.Threshold;
                SoftKnee = a.SoftKnee;
                Clamp = a.Clamp;
                Diffusion = a.Diffusion;
                AnamorphicRatio = a.AnamorphicRatio;
                Color = a.Color;
            }
            else if (t >= 1f)
            {
                Intensity = b.Intensity;
                Threshold = b.Threshold;
                SoftKnee = b.SoftKnee;
                Clamp = b.Clamp;
                Diffusion = b.Diffusion;
                AnamorphicRatio = b.AnamorphicRatio;
                Color = b.Color;
            }
            else
            {
                Intensity = Mathf.Lerp(a.Intensity, b.Intensity, t);
                Threshold = Mathf.Lerp(a.Threshold, b.Threshold, t);
                SoftKnee = Mathf.Lerp(a.SoftKnee, b.SoftKnee, t);
                // Clamp is interpolated linearly like the other floats. Going from 65472 to 10 at
                // t = 0.5 gives 32741.
                Clamp = Mathf.Lerp(a.Clamp, b.Clamp, t);
                Diffusion = Mathf.Lerp(a.Diffusion, b.Diffusion, t);
                AnamorphicRatio = Mathf.Lerp(a.AnamorphicRatio, b.AnamorphicRatio, t);
                // Color.Lerp blends each of r, g, b and a separately. White to black at t = 0.5
                // gives (0.5, 0.5, 0.5, 1).
                Color = Color.Lerp(a.Color, b.Color, t);
            }
        }
    }
}

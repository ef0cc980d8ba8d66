// Stand-in for Unity's post-processing package (UnityEngine.Rendering.PostProcessing): the effect settings
// the game reads (Bloom, Vignette, ColorGrading, DepthOfField) with their overridable parameters, the
// profile and volume that hold them, property sheets, and the helpers the game's own stack calls. Blits
// are recorded into the command buffer; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum GradingMode { HighDefinitionRange = 2 }
    /// <summary>
    /// This stub's Tonemapper has no named values, unlike the package's, which has None, Neutral,
    /// ACES and Custom.
    /// </summary>
    public enum Tonemapper { }

    /// <summary>A setting's value, used only where overrideState is set.</summary>
    [Serializable]
    public class ParameterOverride<T>
    {
        public bool overrideState;
        public T value;

        /// <summary>Sets the value and marks it as overridden.</summary>
        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    /// <summary>A curve with the value it falls back to when it has no keys, whether it loops, and its range.</summary>
    [Serializable]
    public class Spline
    {
        readonly AnimationCurve curve;
        readonly float zeroValue;
        readonly bool loop;
        readonly Vector2 range;

        /// <summary>
        /// This stub's Spline only stores its arguments. The package's Spline also evaluates the
        /// curve through a cached lookup, so nothing here can read a curve's values.
        /// </summary>
        public Spline(AnimationCurve curve, float zeroValue, bool loop, Vector2 bounds)
        {
            this.curve = curve;
            this.zeroValue = zeroValue;
            this.loop = loop;
            range = bounds;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike the package, whose effect settings carry enabled and active
    /// flags.
    /// </summary>
    public class PostProcessEffectSettings : ScriptableObject { }

    public class Bloom : PostProcessEffectSettings
    {
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> threshold = new ParameterOverride<float>();
        public ParameterOverride<float> softKnee = new ParameterOverride<float>();
        public ParameterOverride<float> clamp = new ParameterOverride<float>();
        public ParameterOverride<float> diffusion = new ParameterOverride<float>();
        public ParameterOverride<float> anamorphicRatio = new ParameterOverride<float>();
        public ParameterOverride<Color> color = new ParameterOverride<Color>();
    }

    public class Vignette : PostProcessEffectSettings
    {
        public ParameterOverride<Color> color = new ParameterOverride<Color>();
        public ParameterOverride<Vector2> center = new ParameterOverride<Vector2>();
        public ParameterOverride<float> intensity = new ParameterOverride<float>();
        public ParameterOverride<float> smoothness = new ParameterOverride<float>();
        public ParameterOverride<float> roundness = new ParameterOverride<float>();
        public ParameterOverride<bool> rounded = new ParameterOverride<bool>();
    }

    public class DepthOfField : PostProcessEffectSettings
    {
        public ParameterOverride<float> focusDistance = new ParameterOverride<float>();
        public ParameterOverride<float> aperture = new ParameterOverride<float>();
        public ParameterOverride<float> focalLength = new ParameterOverride<float>();
    }

    public class ColorGrading : PostProcessEffectSettings
    {
        public ParameterOverride<GradingMode> gradingMode = new ParameterOverride<GradingMode>();
        public ParameterOverride<Tonemapper> tonemapper = new ParameterOverride<Tonemapper>();
        public ParameterOverride<float> toneCurveToeStrength = new ParameterOverride<float>();
        public ParameterOverride<float> toneCurveToeLength = new ParameterOverride<float>();
        public ParameterOverride<float> toneCurveShoulderStrength = new ParameterOverride<float>();
        public ParameterOverride<float> toneCurveShoulderLength = new ParameterOverride<float>();
        public ParameterOverride<float> toneCurveShoulderAngle = new ParameterOverride<float>();
        public ParameterOverride<float> toneCurveGamma = new ParameterOverride<float>();
        public ParameterOverride<float> ldrLutContribution = new ParameterOverride<float>();
        public ParameterOverride<float> temperature = new ParameterOverride<float>();
        public ParameterOverride<float> tint = new ParameterOverride<float>();
        public ParameterOverride<Color> colorFilter = new ParameterOverride<Color>();
        public ParameterOverride<float> hueShift = new ParameterOverride<float>();
        public ParameterOverride<float> saturation = new ParameterOverride<float>();
        public ParameterOverride<float> brightness = new ParameterOverride<float>();
        public ParameterOverride<float> postExposure = new ParameterOverride<float>();
        public ParameterOverride<float> contrast = new ParameterOverride<float>();
        public ParameterOverride<float> mixerRedOutRedIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerRedOutGreenIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerRedOutBlueIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerGreenOutRedIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerGreenOutGreenIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerGreenOutBlueIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerBlueOutRedIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerBlueOutGreenIn = new ParameterOverride<float>();
        public ParameterOverride<float> mixerBlueOutBlueIn = new ParameterOverride<float>();
        public ParameterOverride<Vector4> lift = new ParameterOverride<Vector4>();
        public ParameterOverride<Vector4> gamma = new ParameterOverride<Vector4>();
        public ParameterOverride<Vector4> gain = new ParameterOverride<Vector4>();
        public ParameterOverride<Spline> masterCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> redCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> greenCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> blueCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> hueVsHueCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> hueVsSatCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> satVsSatCurve = new ParameterOverride<Spline>();
        public ParameterOverride<Spline> lumVsSatCurve = new ParameterOverride<Spline>();
    }

    public class PostProcessProfile : ScriptableObject
    {
        /// <summary>The effects this profile holds, as set up in the scene.</summary>
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T GetSetting<T>() where T : PostProcessEffectSettings => settings.OfType<T>().FirstOrDefault();
    }

    public class PostProcessVolume : MonoBehaviour
    {
        /// <summary>
        /// A plain property in this stub, so reading it gives back the assigned profile itself. In
        /// the package, the profile getter makes and returns a copy of the shared profile for this
        /// volume.
        /// </summary>
        public PostProcessProfile profile { get; set; }
        public float weight { get; set; } = 1f;
    }

    /// <summary>A material made from a shader, with the property block drawn with it.</summary>
    public sealed class PropertySheet
    {
        internal readonly Material material;

        internal PropertySheet(Material material) { this.material = material; }

        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
        public void ClearKeywords() => material.keywords.Clear();
        public void EnableKeyword(string keyword) => material.keywords.Add(keyword);
    }

    /// <summary>One property sheet per shader, made the first time it is asked for.</summary>
    public sealed class PropertySheetFactory
    {
        readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

        public PropertySheet Get(Shader shader)
        {
            if (shader == null) throw new ArgumentException("Invalid shader (null)");
            if (!sheets.TryGetValue(shader, out var sheet))
                sheets[shader] = sheet = new PropertySheet(new Material(shader) { name = "PostProcess - " + shader.name, hideFlags = HideFlags.DontSave });
            return sheet;
        }

        public void Release()
        {
            foreach (var sheet in sheets.Values) RuntimeUtilities.Destroy(sheet.material);
            sheets.Clear();
        }
    }

    public static class RuntimeUtilities
    {
        static Texture2D white;

        /// <summary>Only the built-in pipeline runs here.</summary>
        public static bool scriptableRenderPipelineActive => false;
        /// <summary>The project works in gamma space.</summary>
        public static bool isLinearColorSpace => false;
        /// <summary>
        /// Fixed in this stub; the package picks this format by platform and by what the device
        /// supports.
        /// </summary>
        public static RenderTextureFormat defaultHDRRenderTextureFormat => RenderTextureFormat.ARGBHalf;

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "White Texture" };
                    white.SetPixels(new[] { Color.white });
                    white.Apply();
                }
                return white;
            }
        }

        public static float Exp2(float x) => (float)Math.Pow(2.0, x);

        /// <summary>
        /// This stub always calls Object.Destroy. In the editor outside play mode, the package uses
        /// DestroyImmediate instead.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Object.Destroy(obj);
        }

        /// <summary>Records a full-screen draw of the sheet's pass from source to destination, with a copy of
        /// the sheet's keywords and properties as they are now.</summary>
        public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
        {
            var props = new MaterialPropertyBlock();
            props.props.CopyFrom(propertySheet.properties.props);
            cmd.Record("BlitFullscreenTriangle", source, destination, propertySheet.material, pass, props, propertySheet.material.keywords.ToArray(), clear);
        }
    }
}

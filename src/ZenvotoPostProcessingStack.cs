/*
 * Runs a post-processing chain on a built-in-pipeline camera by re-recording two camera command
 * buffers every frame. OnEnable sets the static Instance and creates the volume list, LUT list and
 * property-sheet factory. Volumes join through Register and Deregister. Each OnPreCull first
 * initializes shaders and buffers if needed. It then blends registered volumes by weight and
 * distance into current effect settings plus a list of weighted LUTs. Finally it rebuilds the
 * buffers: optional fog on opaque geometry, one uber pass for bloom, colour grading, chromatic
 * aberration and vignette, and optional SMAA with a final pass. Under a scriptable render
 * pipeline, initialization and per-frame work are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class ZenvotoPostProcessingStack : MonoBehaviour {
    /// <summary>
    /// Bound as _AreaTex and _SearchTex on the SMAA sheet each frame that anti-aliasing is on.
    /// </summary>
    public Texture2D AreaSMAA;
    public Texture2D SearchSMAA;

    private Camera m_Camera;
    private Zenvoto.Context m_Context;
    private Zenvoto.TargetPool m_TargetPool;
    private CommandBuffer m_LegacyCmdBufferOpaque;
    private CommandBuffer m_LegacyCmdBuffer;
    private Shader m_FogShader;
    private PropertySheetFactory m_PropertySheets;
    private PropertySheet m_Fog;
    private Shader m_FinalPassShader;
    private PropertySheet m_FinalPass;
    private Shader m_UberShader;
    private PropertySheet m_Uber;
    private Shader m_SMAAShader;
    private PropertySheet m_SMAA;
    private bool m_IsRenderingInSceneView;
    /// <summary>
    /// Set while building buffers when the last blit writes straight to the main display's colour
    /// buffer; ApplyFlip then uses an unflipped UV transform outside the scene view.
    /// </summary>
    private bool m_Flip;

    public ComputeShader m_Lut3DBaker;
    /// <summary>
    /// Supplies the KTexture3DLerp4 kernel that mixes up to four volume LUTs into
    /// m_InternalColorGradingLut; it is used only when more than one LUT has weight.
    /// </summary>
    public ComputeShader Lerper;

    private List<ZenvotoPostProcessingVolume> m_Volumes;
    private ZenvotoPostProcessingVolume m_GlobalVolume;
    public Transform VolumeTransform;

    private Texture2D m_InternalSpectralLut;
    private RenderTexture m_InternalColorGradingLut;
    /// <summary>
    /// True when the uber pass should sample the computed blend texture, false when it samples the
    /// single volume LUT in m_ColorGradingLut.
    /// </summary>
    private bool m_UseRenderTextureAsColorGradingLut;
    private Texture3D m_ColorGradingLut;
    private int m_LutCurrent;
    private float m_LutWeightCurrent;
    private bool m_IsColorGradingEnabledCurrent;
    private float m_PostExposureCurrent;
    private bool m_IsVignetteEnabledCurrent;
    private bool m_IsChromaticAberrationEnabledCurrent;
    private bool m_IsBloomEnabled;
    private ColorGrading m_ColorGradingSettings;

    /// <summary>
    /// Edge length of the internal 3D LUT on every axis, also the extent covered by the compute
    /// dispatch.
    /// </summary>
    public const int k_Lut3DSize = 33;

    private Texture3D m_GlobalLut;
    private Texture3D m_CurrentLut;
    /// <summary>
    /// One entry per volume with positive weight, in descending Weight order, holding its LUT and
    /// weight raised to the fourth power.
    /// </summary>
    private List<(Texture3D Lut, float Weight)> m_Luts;

    private Zenvoto.VignetteSettings m_Vignette = new Zenvoto.VignetteSettings();
    private Zenvoto.ChromaticAberrationSettings m_ChromaticAberration = new Zenvoto.ChromaticAberrationSettings();
    private Zenvoto.BloomSettings m_Bloom = new Zenvoto.BloomSettings();
    private readonly Color[] m_Pixels = new Color[64];

    /// <summary>
    /// None makes the uber pass the last pass; any other value adds SMAA, with (int)AntiAliasing -
    /// 1 added to the edge-detection and blend-weight pass indices.
    /// </summary>
    public static Zenvoto.AntiAliasingType AntiAliasing = Zenvoto.AntiAliasingType.SMAAHigh;
    /// <summary>
    /// Points at the most recently enabled stack and is nulled by OnDisable.
    /// </summary>
    public static ZenvotoPostProcessingStack Instance = null;

    internal static readonly int FogColor = Shader.PropertyToID("_FogColor");
    internal static readonly int FogParams = Shader.PropertyToID("_FogParams");
    internal static readonly int UVTransform = Shader.PropertyToID("_UVTransform");
    internal static readonly int AutoExposureTex = Shader.PropertyToID("_AutoExposureTex");
    internal static readonly int Lut3D = Shader.PropertyToID("_Lut3D");
    internal static readonly int Lut3D_Params = Shader.PropertyToID("_Lut3D_Params");
    internal static readonly int Lut3D_B = Shader.PropertyToID("_Lut3D_B");
    internal static readonly int Lut3D_T = Shader.PropertyToID("_Lut3D_T");
    internal static readonly int PostExposure = Shader.PropertyToID("_PostExposure");
    internal static readonly int ChromaticAberration_Amount = Shader.PropertyToID("_ChromaticAberration_Amount");
    internal static readonly int ChromaticAberration_SpectralLut = Shader.PropertyToID("_ChromaticAberration_SpectralLut");
    internal static readonly int Vignette_Color = Shader.PropertyToID("_Vignette_Color");
    internal static readonly int Vignette_Center = Shader.PropertyToID("_Vignette_Center");
    internal static readonly int Vignette_Settings = Shader.PropertyToID("_Vignette_Settings");
    internal static readonly int Vignette_Mask = Shader.PropertyToID("_Vignette_Mask");
    internal static readonly int Vignette_Opacity = Shader.PropertyToID("_Vignette_Opacity");
    internal static readonly int Vignette_Mode = Shader.PropertyToID("_Vignette_Mode");
    internal static readonly int LumaInAlpha = Shader.PropertyToID("_LumaInAlpha");
    internal static readonly int SMAA_Flip = Shader.PropertyToID("_SMAA_Flip");
    internal static readonly int SMAA_Flop = Shader.PropertyToID("_SMAA_Flop");

    /// <summary>
    /// Pass indices in the SMAA shader; the first two get the quality offset added, so quality 2
    /// uses passes 2 and 5, while neighborhood blending always uses pass 6.
    /// </summary>
    private enum PassSMAA {
        EdgeDetection = 0,
        BlendWeights = 3,
        NeighborhoodBlending = 6,
    }

    /// <summary>
    /// Prefers half-float RGBA and falls back to ARGB32 when the platform does not support it.
    /// </summary>
    public static TextureFormat GetCurveFormat() {
        TextureFormat format = TextureFormat.RGBAHalf;
        if (!SystemInfo.SupportsTextureFormat(format))
            format = TextureFormat.ARGB32;
        return format;
    }

    /// <summary>
    /// Unforced calls do nothing once m_Camera is set, so OnPreCull only initializes if OnEnable
    /// skipped it. m_PropertySheets must already exist, which OnEnable guarantees.
    /// </summary>
    private void TryInitialize(bool bForce = false) {
        if (m_Camera != null && !bForce)
            return;

        m_LegacyCmdBufferOpaque = new CommandBuffer { name = "Opaque Only Post-processing" };
        m_LegacyCmdBuffer = new CommandBuffer { name = "Post-processing" };

        m_Camera = GetComponent<Camera>();
        // The opaque buffer runs before opaque-only image effects and the main buffer before the
        // regular image effects.
        m_Camera.AddCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_LegacyCmdBufferOpaque);
        m_Camera.AddCommandBuffer(CameraEvent.BeforeImageEffects, m_LegacyCmdBuffer);

        m_Context = new Zenvoto.Context();
        m_TargetPool = new Zenvoto.TargetPool();

        m_FogShader = Shader.Find("Hidden/PostProcessing/DeferredFog");
        m_Fog = m_PropertySheets.Get(m_FogShader);
        m_UberShader = Shader.Find("Hidden/PostProcessing/Uber");
        m_Uber = m_PropertySheets.Get(m_UberShader);
        m_FinalPassShader = Shader.Find("Hidden/PostProcessing/FinalPass");
        m_FinalPass = m_PropertySheets.Get(m_FinalPassShader);
        m_SMAAShader = Shader.Find("Hidden/PostProcessing/SubpixelMorphologicalAntialiasing");
        m_SMAA = m_PropertySheets.Get(m_SMAAShader);

        // A 3x1 red, green, blue strip used by chromatic aberration; it is built only once and
        // kept across forced reinitializations.
        if (m_InternalSpectralLut == null) {
            m_InternalSpectralLut = new Texture2D(3, 1, TextureFormat.RGB24, false) {
                name = "Chromatic Aberration Spectrum Lookup",
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                anisoLevel = 0,
                hideFlags = HideFlags.DontSave
            };
            m_InternalSpectralLut.SetPixels(new[] {
                new Color(1f, 0f, 0f),
                new Color(0f, 1f, 0f),
                new Color(0f, 0f, 1f)
            });
            m_InternalSpectralLut.Apply();
        }

        // Rebuilt when missing or no longer created on the GPU. Random write is enabled so the
        // compute kernel can write into the 33x33x33 volume.
        if (m_InternalColorGradingLut == null || !m_InternalColorGradingLut.IsCreated()) {
            RuntimeUtilities.Destroy(m_InternalColorGradingLut);
            RenderTextureFormat lutFormat = Zenvoto.EditorBaker.GetLutFormat();
            m_InternalColorGradingLut = new RenderTexture(k_Lut3DSize, k_Lut3DSize, 0, lutFormat, RenderTextureReadWrite.Linear) {
                name = "Color Grading Log Lut",
                dimension = TextureDimension.Tex3D,
                hideFlags = HideFlags.DontSave,
                filterMode = FilterMode.Bilinear,
                wrapMode = TextureWrapMode.Clamp,
                anisoLevel = 0,
                enableRandomWrite = true,
                volumeDepth = k_Lut3DSize,
                autoGenerateMips = false,
                useMipMap = false
            };
            m_InternalColorGradingLut.Create();
        }
    }

    /// <summary>
    /// True when dynamic resolution is off or both scale factors are exactly 1; only then may the
    /// last blit go straight to the target texture or display.
    /// </summary>
    private bool DynamicResolutionAllowsFinalBlitToCameraTarget() {
        return !m_Camera.allowDynamicResolution
            || (ScalableBufferManager.heightScaleFactor == 1.0 && ScalableBufferManager.widthScaleFactor == 1.0);
    }

    [ImageEffectUsesCommandBuffer]
    private void OnRenderImage(RenderTexture src, RenderTexture dst) {
        // When the command buffer already wrote the final image to the real target, only dst is
        // made active; with scaled dynamic resolution, src is copied to dst.
        if (DynamicResolutionAllowsFinalBlitToCameraTarget()) {
            RenderTexture.active = dst;
            return;
        }
        Graphics.Blit(src, dst);
    }

    /// <summary>
    /// Outside the scene view, a direct write to the display uses the identity transform (1,1,0,0);
    /// every other case uses the platform default.
    /// </summary>
    private void ApplyFlip(MaterialPropertyBlock properties) {
        if (m_Flip && !m_IsRenderingInSceneView) {
            properties.SetVector(UVTransform, new Vector4(1f, 1f, 0f, 0f));
            return;
        }
        ApplyDefaultFlip(properties);
    }

    private void ApplyDefaultFlip(MaterialPropertyBlock properties) {
        // Where UV starts at the top, (1,-1,0,1) maps v to 1 - v, flipping the image vertically.
        properties.SetVector(UVTransform, SystemInfo.graphicsUVStartsAtTop
            ? new Vector4(1f, -1f, 0f, 1f)
            : new Vector4(1f, 1f, 0f, 0f));
    }

    /// <summary>
    /// The lists and factory are created before the scriptable-pipeline check, so Register,
    /// Deregister and OnDisable's Release still work when initialization is skipped.
    /// </summary>
    private void OnEnable() {
        Instance = this;
        m_Volumes = new List<ZenvotoPostProcessingVolume>();
        m_Luts = new List<(Texture3D Lut, float Weight)>();
        m_PropertySheets = new PropertySheetFactory();

        if (RuntimeUtilities.scriptableRenderPipelineActive)
            return;

        TryInitialize(true);
    }

    /// <summary>
    /// Command buffers are detached only if initialization attached them to a camera.
    /// </summary>
    private void OnDisable() {
        Instance = null;
        if (m_Camera != null) {
            if (m_LegacyCmdBufferOpaque != null)
                m_Camera.RemoveCommandBuffer(CameraEvent.BeforeImageEffectsOpaque, m_LegacyCmdBufferOpaque);
            if (m_LegacyCmdBuffer != null)
                m_Camera.RemoveCommandBuffer(CameraEvent.BeforeImageEffects, m_LegacyCmdBuffer);
        }
        m_PropertySheets.Release();
    }

    /// <summary>
    /// The first global volume registered becomes m_GlobalVolume; later global volumes only join
    /// the list. Registering twice adds the volume twice.
    /// </summary>
    public void Register(ZenvotoPostProcessingVolume volume) {
        m_Volumes.Add(volume);
        if (volume.IsGlobal && m_GlobalVolume == null)
            m_GlobalVolume = volume;
    }

    /// <summary>
    /// Removing the global volume does not promote another global one, so until one registers
    /// PerformVolumeBlending leaves every effect off.
    /// </summary>
    public void Deregister(ZenvotoPostProcessingVolume volume) {
        m_Volumes.Remove(volume);
        if (volume.IsGlobal && m_GlobalVolume == volume)
            m_GlobalVolume = null;
    }

    /// <summary>
    /// The order matters: blending sets the flags and LUT list that BuildCommandBuffers reads.
    /// </summary>
    private void OnPreCull() {
        if (RuntimeUtilities.scriptableRenderPipelineActive)
            return;

        TryInitialize(false);
        PerformVolumeBlending();
        BuildCommandBuffers();
    }

    /// <summary>
    /// VolumeTransform must be assigned; its position decides how much each local volume
    /// contributes.
    /// </summary>
    private void PerformVolumeBlending() {
        Vector3 triggerPosition = VolumeTransform.position;

        // m_GlobalLut is kept separately because its width later sets Lut3D_Params.
        m_CurrentLut = m_GlobalLut = m_GlobalVolume == null ? null : m_GlobalVolume.Profile.ColorGradingLUT;
        m_LutWeightCurrent = 0f;
        m_IsColorGradingEnabledCurrent = false;
        m_PostExposureCurrent = 0f;
        m_IsVignetteEnabledCurrent = false;
        m_IsChromaticAberrationEnabledCurrent = false;
        m_IsBloomEnabled = false;
        m_Vignette.Reset();
        m_ChromaticAberration.Reset();
        m_Bloom.Reset();
        m_Luts.Clear();

        // Without a global volume, all effects stay reset and no LUT is collected.
        if (m_GlobalVolume == null)
            return;

        // Sorted by descending Weight so heavier volumes are lerped in first and lighter ones on
        // top; m_Luts follows the same order.
        m_Volumes.Sort((a, b) => b.Weight.CompareTo(a.Weight));

        for (int i = 0; i < m_Volumes.Count; i++) {
            ZenvotoPostProcessingVolume volume = m_Volumes[i];
            float weight;

            if (volume.IsGlobal) {
                weight = volume.Weight;
            } else if (volume.Collider == null || !volume.Collider.gameObject.activeInHierarchy || !volume.Collider.enabled) {
                weight = 0f;
            } else {
                float blend = volume.Blend;
                // Half the gap to the collider's closest point, squared, is compared with Blend
                // directly. For a point 2 units away, (2*0.5)^2 = 1; with Blend 4 the factor is 1
                // - 1/4 = 0.75, and Weight 0.8 gives 0.6. Inside the collider the closest point is
                // the position itself, so the factor is 1.
                float distanceSqr = ((volume.Collider.ClosestPoint(triggerPosition) - triggerPosition) * 0.5f).sqrMagnitude;
                if (distanceSqr > blend) {
                    weight = 0f;
                } else {
                    float interpFactor = 1f;
                    // With Blend 0 only a distance of 0 passes the check above, and the factor
                    // stays 1 instead of dividing by zero.
                    if (blend > 0f)
                        interpFactor = 1f - distanceSqr / blend;
                    weight = Mathf.Clamp01(volume.Weight) * interpFactor;
                }
            }

            // Each volume lerps from the running values toward its profile, so a weight of 1
            // overrides everything before it. The last contributing volume's LUT becomes
            // m_CurrentLut. Its LUT weight is weight^4, so 0.5 becomes 0.0625.
            if (weight > 0f) {
                m_CurrentLut = volume.Profile.ColorGradingLUT;
                m_PostExposureCurrent = Mathf.Lerp(m_PostExposureCurrent, volume.Profile.PostExposure, weight);
                m_Vignette.Lerp(m_Vignette, volume.Profile.Vignette, weight);
                m_ChromaticAberration.Lerp(m_ChromaticAberration, volume.Profile.ChromaticAberration, weight);
                m_Bloom.Lerp(m_Bloom, volume.Profile.Bloom, weight);
                m_Luts.Add((m_CurrentLut, Mathf.Pow(weight, 4f)));
            }
        }

        // Colour grading is on once a volume with weight adds a LUT. The other effects depend only
        // on their blended intensity.
        m_IsColorGradingEnabledCurrent = m_Luts.Count > 0;
        m_IsVignetteEnabledCurrent = m_Vignette.Intensity > 0f;
        m_IsChromaticAberrationEnabledCurrent = m_ChromaticAberration.Intensity > 0f;
        m_IsBloomEnabled = m_Bloom.Intensity > 0f;
    }

    private void BuildCommandBuffers() {
        // The buffers, target pool and context are cleared every frame before recording, so
        // nothing from the previous frame carries over.
        m_Context.Reset();
        m_Context.Camera = m_Camera;
        m_Context.SourceFormat = m_Camera.allowHDR ? RuntimeUtilities.defaultHDRRenderTextureFormat : RenderTextureFormat.Default;
        m_TargetPool.Reset();
        m_LegacyCmdBufferOpaque.Clear();
        m_LegacyCmdBuffer.Clear();

        // Both source and destination start as the camera target; later steps redirect destination
        // to temporaries or the final output.
        var cameraTarget = new RenderTargetIdentifier(BuiltinRenderTextureType.CameraTarget);
        var source = new RenderTargetIdentifier(BuiltinRenderTextureType.CameraTarget);
        RenderTargetIdentifier destination = cameraTarget;

        m_Flip = false;
        m_IsRenderingInSceneView = m_Camera.cameraType == CameraType.SceneView;

        // Fog goes into the opaque-only buffer so it is applied before image effects on opaque
        // geometry: it reads a copy of the camera target and writes the camera target.
        if (RenderSettings.fog) {
            m_Fog.ClearKeywords();
            // Exponential and squared modes get their own keywords; any other mode falls back to
            // FOG_LINEAR.
            m_Fog.EnableKeyword(RenderSettings.fogMode == FogMode.Exponential ? "FOG_EXP" : RenderSettings.fogMode == FogMode.ExponentialSquared ? "FOG_EXP2" : "FOG_LINEAR");
            Color fogColor = RuntimeUtilities.isLinearColorSpace ? RenderSettings.fogColor.linear : RenderSettings.fogColor;
            m_Fog.properties.SetVector(FogColor, fogColor);
            // Packs density, start and end distance into one vector for the fog shader.
            m_Fog.properties.SetVector(FogParams, new Vector3(RenderSettings.fogDensity, RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
            // Fog reads from a temporary copy of the camera target while pass 1 writes back into
            // the camera target.
            int fogSource = m_TargetPool.Get();
            m_Context.GetScreenSpaceTemporaryRT(m_LegacyCmdBufferOpaque, fogSource, 0, m_Context.SourceFormat, RenderTextureReadWrite.Default, FilterMode.Bilinear, 0, 0);
            m_LegacyCmdBufferOpaque.Blit(source, fogSource);
            RuntimeUtilities.BlitFullscreenTriangle(m_LegacyCmdBufferOpaque, fogSource, destination, m_Fog, 1);
            m_LegacyCmdBufferOpaque.ReleaseTemporaryRT(fogSource);
        }

        source = cameraTarget;
        destination = cameraTarget;
        int uberTarget = -1;

        // Without anti-aliasing the uber pass is last and goes to the target texture or display
        // when allowed, otherwise to the camera target. With anti-aliasing it renders into a
        // temporary for SMAA.
        if (AntiAliasing == Zenvoto.AntiAliasingType.None) {
            if (!RuntimeUtilities.scriptableRenderPipelineActive && DynamicResolutionAllowsFinalBlitToCameraTarget()) {
                if (m_Camera.targetTexture) {
                    destination = m_Camera.targetTexture.colorBuffer;
                } else {
                    m_Flip = true;
                    destination = Display.main.colorBuffer;
                }
            }
        } else {
            uberTarget = m_TargetPool.Get();
            m_Context.GetScreenSpaceTemporaryRT(m_LegacyCmdBuffer, uberTarget, 0, m_Context.SourceFormat, RenderTextureReadWrite.Default, FilterMode.Bilinear, 0, 0);
            destination = uberTarget;
        }

        if (m_IsColorGradingEnabledCurrent) {
            // Only the first four LUTs are mixed. Unused slots reuse m_Luts[1] with weight 0, so
            // two LUTs give weights (w0, w1, 0, 0).
            if (m_Luts.Count > 1) {
                ComputeShader lerper = Lerper;
                int kernel = lerper.FindKernel("KTexture3DLerp4");
                m_LegacyCmdBuffer.SetComputeVectorParam(lerper, "_DimensionsAndLerp", new Vector4(
                    m_Luts[0].Weight,
                    m_Luts[1].Weight,
                    m_Luts.Count > 2 ? m_Luts[2].Weight : 0f,
                    m_Luts.Count > 3 ? m_Luts[3].Weight : 0f));
                m_LegacyCmdBuffer.SetComputeTextureParam(lerper, kernel, "_Output", m_InternalColorGradingLut);
                m_LegacyCmdBuffer.SetComputeTextureParam(lerper, kernel, "_From0", m_Luts[0].Lut);
                m_LegacyCmdBuffer.SetComputeTextureParam(lerper, kernel, "_From1", m_Luts[1].Lut);
                m_LegacyCmdBuffer.SetComputeTextureParam(lerper, kernel, "_From2", m_Luts.Count > 2 ? m_Luts[2].Lut : m_Luts[1].Lut);
                m_LegacyCmdBuffer.SetComputeTextureParam(lerper, kernel, "_From3", m_Luts.Count > 3 ? m_Luts[3].Lut : m_Luts[1].Lut);

                // Group counts round up. With a thread group size of 8, ceil(33/8) = 5 groups per
                // axis. X and Y share the count derived from the X size.
                lerper.GetKernelThreadGroupSizes(kernel, out uint groupSizeX, out uint groupSizeY, out uint groupSizeZ);
                int groupsXY = Mathf.CeilToInt(k_Lut3DSize / (float)groupSizeX);
                int groupsZ = Mathf.CeilToInt(k_Lut3DSize / (float)groupSizeZ);
                m_LegacyCmdBuffer.DispatchCompute(lerper, kernel, groupsXY, groupsXY, groupsZ);
                m_UseRenderTextureAsColorGradingLut = true;
            } else {
                // A single LUT is sampled directly and no compute pass is recorded.
                m_ColorGradingLut = m_Luts.First().Lut;
                m_UseRenderTextureAsColorGradingLut = false;
            }
        }

        m_Uber.ClearKeywords();
        m_Uber.properties.Clear();

        // FINALPASS tells the uber shader it writes the final image, which holds only when no SMAA
        // pass follows.
        if (AntiAliasing == Zenvoto.AntiAliasingType.None)
            m_Uber.EnableKeyword("FINALPASS");

        // A white texture stands in for auto exposure.
        m_Uber.properties.SetTexture(AutoExposureTex, RuntimeUtilities.whiteTexture);

        if (m_IsBloomEnabled)
            m_Uber.EnableKeyword("BLOOM");

        if (m_IsColorGradingEnabledCurrent) {
            m_Uber.EnableKeyword("COLOR_GRADING_HDR_3D");
            Texture lut = m_UseRenderTextureAsColorGradingLut ? (Texture)m_InternalColorGradingLut : m_ColorGradingLut;
            m_Uber.properties.SetTexture(Lut3D, lut);
            // Uses m_GlobalLut's width, so the global volume must have a LUT whenever grading is
            // on. A width of 33 gives (1/33, 32).
            m_Uber.properties.SetVector(Lut3D_Params, new Vector2(1f / m_GlobalLut.width, m_GlobalLut.width - 1f));
            m_Uber.properties.SetFloat(Lut3D_T, 0f);
            // Post exposure is stored in stops and sent as a linear factor: 1 stop becomes 2.
            m_Uber.properties.SetFloat(PostExposure, RuntimeUtilities.Exp2(m_PostExposureCurrent));
        }

        if (m_IsChromaticAberrationEnabledCurrent) {
            m_Uber.EnableKeyword("CHROMATIC_ABERRATION_LOW");
            // Intensity is scaled to a shader amount, so 1 becomes 0.05.
            m_Uber.properties.SetFloat(ChromaticAberration_Amount, m_ChromaticAberration.Intensity * 0.05f);
            m_Uber.properties.SetTexture(ChromaticAberration_SpectralLut, m_InternalSpectralLut);
        }

        if (m_IsVignetteEnabledCurrent) {
            m_Uber.EnableKeyword("VIGNETTE");
            m_Uber.properties.SetColor(Vignette_Color, m_Vignette.Color);
            m_Uber.properties.SetFloat(Vignette_Mode, 0f);
            m_Uber.properties.SetVector(Vignette_Center, m_Vignette.Center);
            // Maps roundness 1 to 1 and 0 to 6, so lower settings give a larger shader value.
            float roundness = (1f - m_Vignette.Roundness) * 6f + m_Vignette.Roundness;
            m_Uber.properties.SetVector(Vignette_Settings, new Vector4(m_Vignette.Intensity * 3f, m_Vignette.Smoothness * 5f, roundness, m_Vignette.Rounded ? 1f : 0f));
        }

        ApplyFlip(m_Uber.properties);
        RuntimeUtilities.BlitFullscreenTriangle(m_LegacyCmdBuffer, source, destination, m_Uber, 0);
        // The uber output becomes the input of the SMAA chain.
        source = destination;

        if (AntiAliasing != Zenvoto.AntiAliasingType.None) {
            // The final target is chosen by the same rules as the no-anti-aliasing case and saved
            // in finalDestination, because SMAA first writes to its own temporary.
            destination = cameraTarget;
            if (!RuntimeUtilities.scriptableRenderPipelineActive && DynamicResolutionAllowsFinalBlitToCameraTarget()) {
                if (m_Camera.targetTexture) {
                    destination = m_Camera.targetTexture.colorBuffer;
                } else {
                    m_Flip = true;
                    destination = Display.main.colorBuffer;
                }
            }

            m_FinalPass.ClearKeywords();
            m_FinalPass.properties.Clear();

            int quality = (int)AntiAliasing - 1;
            int smaaTarget = m_TargetPool.Get();
            RenderTargetIdentifier finalDestination = destination;
            m_Context.GetScreenSpaceTemporaryRT(m_LegacyCmdBuffer, smaaTarget, 0, m_Context.SourceFormat, RenderTextureReadWrite.Default, FilterMode.Bilinear, 0, 0);
            destination = smaaTarget;

            Zenvoto.Context context = m_Context;
            PropertySheet sheet = m_SMAA;
            sheet.properties.SetTexture("_AreaTex", AreaSMAA);
            sheet.properties.SetTexture("_SearchTex", SearchSMAA);

            CommandBuffer cmd = m_LegacyCmdBuffer;
            cmd.BeginSample("SubpixelMorphologicalAntialiasing");
            // Two intermediates hold the edges and the blend weights; they follow the camera's
            // dynamic-resolution setting.
            cmd.GetTemporaryRT(SMAA_Flip, context.Width, context.Height, 0, FilterMode.Bilinear, context.SourceFormat, RenderTextureReadWrite.Linear, 1, false, RenderTextureMemoryless.None, m_Camera.allowDynamicResolution);
            cmd.GetTemporaryRT(SMAA_Flop, context.Width, context.Height, 0, FilterMode.Bilinear, context.SourceFormat, RenderTextureReadWrite.Linear, 1, false, RenderTextureMemoryless.None, m_Camera.allowDynamicResolution);
            // Edge detection clears SMAA_Flip before writing. Blend weights then read the edges
            // into SMAA_Flop.
            RuntimeUtilities.BlitFullscreenTriangle(cmd, source, SMAA_Flip, sheet, (int)PassSMAA.EdgeDetection + quality, true);
            RuntimeUtilities.BlitFullscreenTriangle(cmd, SMAA_Flip, SMAA_Flop, sheet, (int)PassSMAA.BlendWeights + quality);
            // The weights are bound globally as _BlendTex for neighborhood blending, which samples
            // the uber output again.
            cmd.SetGlobalTexture("_BlendTex", SMAA_Flop);
            RuntimeUtilities.BlitFullscreenTriangle(cmd, source, destination, sheet, (int)PassSMAA.NeighborhoodBlending);
            cmd.ReleaseTemporaryRT(SMAA_Flip);
            cmd.ReleaseTemporaryRT(SMAA_Flop);
            cmd.EndSample("SubpixelMorphologicalAntialiasing");

            source = smaaTarget;
            destination = finalDestination;

            // The final pass copies the SMAA result to the real target with the proper flip.
            ApplyFlip(m_FinalPass.properties);
            RuntimeUtilities.BlitFullscreenTriangle(m_LegacyCmdBuffer, source, destination, m_FinalPass, 0);

            if (smaaTarget > -1)
                m_LegacyCmdBuffer.ReleaseTemporaryRT(smaaTarget);
        }

        // uberTarget is only allocated with anti-aliasing on; it stays -1 otherwise, so nothing is
        // released.
        if (uberTarget > -1)
            m_LegacyCmdBuffer.ReleaseTemporaryRT(uberTarget);
    }
}

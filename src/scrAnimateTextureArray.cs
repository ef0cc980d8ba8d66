using UnityEngine;

/// <summary>
/// Method:
/// Tiling atlases use an uniform grid, so animating sprites only require offsets into x/y based on some static width and height, per animation.
/// This is analogous to using a Texture3D! Lets utilize it!
/// Instead of storing frame in 2D space (x, y), store frame index in 3D space (x, y, z).
/// Because there is only one way that each Texture2D inside the Texture2DArray, we change this somewhat non-standard atlas into a uniformed, standard atlas, but it's 3D!
/// Next, we expose the z offset into the shader as _Frame, and use regular indexing on frames.
/// Vertex Color appends an element -> texcoordzwOPTIONAL
///
/// Instead of changing x/y offset in u/v space, we change the z offset dependnig on desired frame in the underlying 3D equivalent z space of uniformized 3D atlases
/// </summary>
[ExecuteAlways]
public class scrAnimateTextureArray : MonoBehaviour
{
    /// <summary>
    /// Drives a billboard's frame by writing _Frame, the slice index in the Texture2DArray, into a
    /// property block.
    /// </summary>
    public MeshRenderer MeshRenderer;
    public MaterialPropertyBlock Mpb;

    public SpriteBank Bank;
    public int FrameBegin;
    /// <summary>
    /// Offset from FrameBegin. The shader gets FrameBegin + FrameOffset.
    /// </summary>
    public int FrameOffset;
    public float FrameTimer;

    public const string BillboardShaderName = "Here Comes Niko/Billboard (NPC, Items)";

    public enum TextureArrayMode
    {
        Static,
        Animate
    }
    public TextureArrayMode Mode = TextureArrayMode.Animate;

    public string AnimationStripName = string.Empty;
    /// <summary>
    /// Holds the strip's End value from the bank, an exclusive index, not a length.
    /// </summary>
    public int FrameEnd = 1;

    // Extra Properties because handling wobbling vertices etc
    public float InitialFrameDuration = 0.3f;
    public float FrameDuration = 0.3f;

    private bool isShadowColorDirty = true; // used to flag if needs update in MPB

    public Color OverallShadowColor = Color.black;

    private void OnEnable()
    {
        // Returns early without a bank or material, leaving frame state as it was.
        MeshRenderer = GetComponent<MeshRenderer>();

        // Establish some reference to bank (to just get material)
        if (Bank == null)
        {
            return;
        }

        if (Bank.Material == null)
        {
            return;
        }

        // Ensures material data is copied. Technically - if I wanted to determine shader keywords programmatically during edit mode, I could sure do that now.
        if (MeshRenderer.sharedMaterial != Bank.Material)
        {
            // Assigns the shared material so that per-renderer data goes through property blocks,
            // not new material instances.
            MeshRenderer.sharedMaterial = Bank.Material;
        }

        FrameOffset = 0;
        FrameDuration = InitialFrameDuration;
        FrameTimer = 0;

        SetAnimationStrip(AnimationStripName);
        if (Mode == TextureArrayMode.Static)
        {
            // Static strips set their frame once and then switch off Update.
            this.enabled = false;
        }
    }

    /// <summary>
    ///  Cached properties
    /// </summary>
    private static readonly int FrameProperty = Shader.PropertyToID("_Frame");
    public static readonly int ShadowColorProperty = Shader.PropertyToID("_OverallShadowColor");
    public static readonly int TextureProperty = Shader.PropertyToID("_Texture");

    private void Update()
    {
        if (Mode == TextureArrayMode.Static) return;

        // Advances at most one frame per Update, so long frames slow the animation down instead of
        // skipping frames.
        FrameTimer += Time.deltaTime;
        if (FrameTimer >= FrameDuration)
        {
            int length = GetAnimationLength();
            // For a strip 4..8, the length is 4 and the offset cycles 0,1,2,3. A length of 1 or
            // less stays on frame 0.
            FrameOffset = length <= 1 ? 0 : (FrameOffset + 1) % length;
            FrameTimer = 0; // technically should be += FrameDuration, but this allows even slow framerates ????(30fps)
            UpdateMaterialPropertyBlock();
        }
    }

    int GetAnimationLength()
    {
        // End is exclusive: Begin 4, End 8 gives 4 frames.
        return FrameEnd - FrameBegin;
    }

    public void SetAnimationMode(TextureArrayMode mode)
    {
        Mode = mode;
    }

    public void SetAnimationStrip(string name, bool setRandomFrame = false)
    {
        if (Bank == null)
        {
            return;
        }

        (int Index, int Length)? data = Bank.GetFrameData(name);

        if (data != null)
        {
            SetAnimationStrip(data.Value, setRandomFrame);
        }
        else
        {
            return;
        }
    }

    public void SetAnimationStripAndName(string name, bool setRandomFrame = false)
    {
        if (Bank == null)
        {
            return;
        }

        (int Index, int Length)? data = Bank.GetFrameData(name);

        if (data != null)
        {
            AnimationStripName = name;
            SetAnimationStrip(data.Value, setRandomFrame);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// frameData.Length receives the bank's End index, not a count of frames.
    /// </summary>
    public void SetAnimationStrip((int Index, int Length) frameData, bool setRandomFrame = false)
    {
        // For now, only reset if not same (for speed)
        if (frameData.Index != FrameBegin || frameData.Length != FrameEnd)
        {
            FrameOffset = 0;
            FrameTimer = 0;
        }

        // Update Properties in Memory
        FrameBegin = frameData.Index;
        FrameEnd = frameData.Length;
        if (Mode == TextureArrayMode.Static)
            FrameOffset = 0;
        if (setRandomFrame)
            FrameOffset = UnityEngine.Random.Range(FrameBegin, FrameEnd) - FrameBegin;

        UpdateMaterialPropertyBlock();
    }


    public void SetFrameDuration(float duration)
    {
        FrameDuration = duration;
    }

    void UpdateMaterialPropertyBlock()
    {
        if (Mpb == null)
            Mpb = new MaterialPropertyBlock();

        // Writes the absolute array slice, not the offset.
        Mpb.SetInt(FrameProperty, FrameBegin + FrameOffset);

        OnMpbUpdated(Mpb); // Call virtual method to allow subclasses to add properties/run code
                           // I foresee this causing bugs if mpb changed in subclass outside.... not too worried tho

        //  Set the block to the renderer
        MeshRenderer.SetPropertyBlock(Mpb);
    }

    /// <summary>
    /// Callback to let subclasses do custom handling to MPB (or other things)
    /// </summary>
    /// <param name="block"></param>
    protected virtual void OnMpbUpdated(MaterialPropertyBlock block)
    {
        // Written only once per component. Changing OverallShadowColor later does not reach the
        // block unless the flag is reset.
        if (isShadowColorDirty)
        {
            block.SetColor(ShadowColorProperty, OverallShadowColor);
            isShadowColorDirty = false;
        }
    }
}

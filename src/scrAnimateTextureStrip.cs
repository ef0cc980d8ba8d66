/*
 * Plays a horizontal strip texture as a flipbook by changing the texture's scale and offset
 * through a material property block. Start reads the texture and shadow settings from the
 * renderer's own material and copies them into the block. It then moves the renderer onto one
 * static base material, built on first use, so many strips share that material while each keeps
 * its own texture and frame. Update advances the frame every frameDuration seconds and wraps it.
 * SetTexture, SetFrameNumber and SetFrameDuration change the strip from outside.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class scrAnimateTextureStrip : MonoBehaviour {
    public float initialFrameDuration = 1;
    public float forcedFrameWidth = 64;
    public bool forceFrameWidth = false;
    public string textureType = "_Texture";

    private float frameWidth = 64;
    private float frameDuration = 1;
    private float frameCount = 1;
    public int frame = 0;

    private float frameTimer;

    static Material _baseMaterial = null;

    private Renderer renderer;

    private MaterialPropertyBlock mpb;

    private Texture _currentTexture;
    private Color _shadowColor;
    private float _shadowPower;
    
    private static readonly int OverallShadowColor = Shader.PropertyToID("_OverallShadowColor");
    private static readonly int OverallShadowPower = Shader.PropertyToID("_OverallShadowColorPower");

    /// <summary>
    /// Created lazily from a shader found by name, with texture transparency on, double-sided off,
    /// the L_F_SS keyword off, instancing enabled and render queue 2250. Every instance of this
    /// component uses the same material.
    /// </summary>
    public static Material BaseMaterial {
        get {
            if (_baseMaterial == null) {
                _baseMaterial = new Material(Shader.Find("Here Comes Niko/RealToon/Lite"));
                _baseMaterial.SetFloat("_EnableTextureTransparent", 1);
                _baseMaterial.SetFloat("_DoubleSided", 0);
                _baseMaterial.SetFloat("_L_F_SS", 0);
                _baseMaterial.DisableKeyword("L_F_SS_ON");
                _baseMaterial.enableInstancing = true;
                _baseMaterial.renderQueue = 2250;
            }

            return _baseMaterial;
        }
    }

    void Start() {
        renderer = GetComponent<Renderer>();

        frameDuration = initialFrameDuration;

        _currentTexture = renderer.sharedMaterial.GetTexture(textureType);
        _shadowColor = renderer.sharedMaterial.GetColor(OverallShadowColor);
        _shadowPower = renderer.sharedMaterial.GetFloat(OverallShadowPower);

        if (forceFrameWidth) {
            frameWidth = forcedFrameWidth;
        } else {
            // Without a forced width, each frame is taken to be square, so its width equals the
            // texture height.
            frameWidth = _currentTexture.height;
        }

        // A 256×64 texture gives a frameCount of 4. The division is in floats, so a width that is
        // not a whole multiple leaves a fractional count.
        frameCount = _currentTexture.width / frameWidth;

        mpb = new MaterialPropertyBlock();
        mpb.SetTexture(textureType, _currentTexture);
        mpb.SetColor(OverallShadowColor, _shadowColor);
        mpb.SetFloat(OverallShadowPower, _shadowPower);
        // The settings must be copied into the block before this line: after it, sharedMaterial is
        // the base material and no longer holds this object's texture or shadow values.
        renderer.sharedMaterial = BaseMaterial;
        SetMaterial();
    }

    private void UpdatePropertyBlock() {
        if (mpb is null || renderer == null) {
            return;
        }

        Vector4 ST;
        // The x scale shows one frame's width of the strip, and the offset shifts by whole frames.
        // With 4 frames, frame 2 gives tiling (0.25, 1) and offset (0.5, 0).
        ST = new Vector4(1 / frameCount, 1, frame / frameCount, 0);

        mpb.SetVector(textureType + "_ST", ST);
        renderer.SetPropertyBlock(mpb);
    }

    void Update() {
        frameTimer += Time.deltaTime;
        if (frameTimer >= frameDuration) {
            frame++;
            // The timer resets to 0 rather than subtracting frameDuration, so any time past the
            // threshold is dropped at each frame change.
            frameTimer = 0;

            if (frame >= frameCount) {
                frame = 0;
            }

            SetMaterial();
        }
    }

    private void SetMaterial() {
        if (renderer == null) {
            return;
        }

        UpdatePropertyBlock();
    }

    public void SetFrameNumber(int frameNumber) {
        frame = frameNumber;
        // reset counter
        frameTimer = 0;
        SetMaterial();
    }

    public void SetFrameDuration(float time) {
        frameDuration = time;
    }

    public void SetTexture(Texture texture) {
        if (renderer == null) {
            return;
        }
        if (texture == _currentTexture) {
            return;
        }

        if (renderer.sharedMaterial != null) {
            _currentTexture = texture;
            mpb.SetTexture(textureType, texture);

            if (forceFrameWidth) {
                frameWidth = forcedFrameWidth;
            } else {
                frameWidth = _currentTexture.height;
            }

            frameCount = _currentTexture.width / frameWidth;
            // A frame index beyond the new strip's end restarts at frame 0; otherwise the current
            // frame carries over to the new texture.
            if (frame >= frameCount) {
                frame = 0;
            }
            SetMaterial();
        }
    }

    public Texture GetTexture() {
        return _currentTexture;
    }
}

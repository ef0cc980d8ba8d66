using UnityEngine;

/// <summary>
/// Extend subclass from scrAnimateTextureArray to modify MPB (!!!) to create a slow spinning animation as well
/// </summary>
public class scrSpinningObjectTextureArray : scrAnimateTextureArray
{
    private static readonly int YRotProperty = Shader.PropertyToID("_RotationSpeedY");
    private static readonly int ZWobbleProperty = Shader.PropertyToID("_WobbleSpeedZ");
    private static readonly int ZWobbleIntensityProperty = Shader.PropertyToID("_WobbleIntensityZ");

    public float YRotationSpeed = 90.0f;
    public float ZWobbleSpeed = 5.0f;
    public float ZWobbleIntensity = 1.0f;

    /// <summary>
    /// Threat inserted material property blocks as exposure to get and set the property data that sits next to a renderer!
    /// </summary>
    protected override void OnMpbUpdated(MaterialPropertyBlock block)
    {
        block.SetFloat(YRotProperty, YRotationSpeed);
        block.SetFloat(ZWobbleProperty, ZWobbleSpeed);
        block.SetFloat(ZWobbleIntensityProperty, ZWobbleIntensity);
    }
}

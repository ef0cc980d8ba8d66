/*
 * Copies a RenderTexture's pixels into a new Texture2D of the same size. The texture format is
 * picked from the render texture's format. Any unlisted format falls back to ARGB32 and logs a
 * warning.
 */
using UnityEngine;

public class RenderTextureToTexture2D : MonoBehaviour
{
    public static Texture2D Convert(RenderTexture rt)
    {
        TextureFormat format;
        switch (rt.format)
        {
            case RenderTextureFormat.ARGBFloat:
                format = TextureFormat.RGBAFloat;
                break;
            case RenderTextureFormat.ARGBHalf:
                format = TextureFormat.RGBAHalf;
                break;
            case RenderTextureFormat.ARGBInt:
                format = TextureFormat.RGBA32;
                break;
            case RenderTextureFormat.ARGB32:
                format = TextureFormat.ARGB32;
                break;
            default:
                format = TextureFormat.ARGB32;
                Debug.LogWarning("Unsuported RenderTextureFormat.");
                break;
        }

        return Convert(rt, format);
    }

    private static Texture2D Convert(RenderTexture rt, TextureFormat format)
    {
        // The final false means the texture is created without mipmaps.
        var texture = new Texture2D(rt.width, rt.height, format, false);

        var rect = Rect.MinMaxRect(0, 0, texture.width, texture.height);

        // ReadPixels reads from whichever render texture is active, so rt must be made active
        // first.
        RenderTexture.active = rt;

        texture.ReadPixels(rect, 0, 0);
        // Clearing the active target afterwards stops later reads or draws from hitting rt.
        RenderTexture.active = null;

        return texture;
    }
}

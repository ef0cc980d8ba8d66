using UnityEngine;

namespace Zenvoto
{
    public static class EditorBaker
    {
        /// <summary>
        /// Format of the colour-grading LUT. The LUT holds log-encoded HDR colour, so half-float
        /// ARGB is used where supported, falling back to 8-bit ARGB, as GetCurveFormat does for
        /// curve textures.
        /// </summary>
        public static RenderTextureFormat GetLutFormat()
        {
            RenderTextureFormat format = RenderTextureFormat.ARGBHalf;
            if (!SystemInfo.SupportsRenderTextureFormat(format))
            {
                format = RenderTextureFormat.ARGB32;
            }

            return format;
        }
    }
}

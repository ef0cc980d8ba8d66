using UnityEngine;
using UnityEngine.Rendering;

namespace Zenvoto
{
    /// <summary>
    /// What the stack renders with this frame: the camera, the size of its output and the colour
    /// format of the source image. The stack resets it and fills it again each frame before
    /// recording its command buffers.
    /// </summary>
    public class Context
    {
        private Camera m_Camera;

        /// <summary>
        /// Setting the camera also takes Width and Height from its output size: its target
        /// texture, or the screen when it has none.
        /// </summary>
        public Camera Camera
        {
            set
            {
                m_Camera = value;
                Width = value != null ? value.pixelWidth : 0;
                Height = value != null ? value.pixelHeight : 0;
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public RenderTextureFormat SourceFormat { get; set; }

        /// <summary>
        /// Forgets the camera and goes back to a zero size and the default format.
        /// </summary>
        public void Reset()
        {
            Camera = null;
            SourceFormat = RenderTextureFormat.Default;
        }

        /// <summary>
        /// Records a temporary render target the size of the camera's output into cmd. A width or
        /// height override above 0 replaces that side of the camera size. The target scales with
        /// dynamic resolution when the camera allows it.
        /// </summary>
        public void GetScreenSpaceTemporaryRT(CommandBuffer cmd, int nameID, int depthBufferBits, RenderTextureFormat colorFormat,
            RenderTextureReadWrite readWrite, FilterMode filter, int widthOverride, int heightOverride)
        {
            int width = widthOverride > 0 ? widthOverride : Width;
            int height = heightOverride > 0 ? heightOverride : Height;
            cmd.GetTemporaryRT(nameID, width, height, depthBufferBits, filter, colorFormat, readWrite, 1, false,
                RenderTextureMemoryless.None, m_Camera != null && m_Camera.allowDynamicResolution);
        }
    }
}

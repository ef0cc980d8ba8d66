// Stand-in for Unity's UnityEngine.Rendering (CommandBuffer, RenderTargetIdentifier, BuiltinRenderTextureType,
// CameraEvent, TextureDimension): a command buffer keeps the list of commands recorded into it, in order,
// until it is cleared; nothing executes them, as nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum BuiltinRenderTextureType { CameraTarget = 2 }
    public enum CameraEvent { BeforeImageEffectsOpaque = 12, BeforeImageEffects = 18 }
    public enum TextureDimension { Tex2D = 2, Tex3D = 3 }

    /// <summary>Names a render target: a built-in one, a temporary one by property id, a texture or a buffer.</summary>
    public struct RenderTargetIdentifier
    {
        internal readonly BuiltinRenderTextureType? builtin;
        internal readonly int nameID;
        internal readonly object target;

        RenderTargetIdentifier(BuiltinRenderTextureType? builtin, int nameID, object target)
        {
            this.builtin = builtin; this.nameID = nameID; this.target = target;
        }

        public RenderTargetIdentifier(BuiltinRenderTextureType type) : this(type, 0, null) { }

        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(null, nameID, null);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(null, 0, tex);
        public static implicit operator RenderTargetIdentifier(RenderBuffer buf) => new RenderTargetIdentifier(null, 0, buf.owner);
    }

    public class CommandBuffer
    {
        /// <summary>The recorded commands, in order: the name of the call and its arguments.</summary>
        internal readonly List<(string command, object[] args)> commands = new List<(string, object[])>();

        public string name { get; set; } = "";
        /// <summary>For the host, which has no GPU to run them: the commands recorded since the last Clear.</summary>
        public IReadOnlyList<(string command, object[] args)> Commands => commands;

        internal void Record(string command, params object[] args) => commands.Add((command, args));

        public void Clear() => commands.Clear();
        public void BeginSample(string name) => Record("BeginSample", name);
        public void EndSample(string name) => Record("EndSample", name);
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format,
            RenderTextureReadWrite readWrite, int antiAliasing, bool enableRandomWrite, RenderTextureMemoryless memorylessMode, bool useDynamicScale)
            => Record("GetTemporaryRT", nameID, width, height, depthBuffer, filter, format, readWrite, antiAliasing, enableRandomWrite, memorylessMode, useDynamicScale);
        public void ReleaseTemporaryRT(int nameID) => Record("ReleaseTemporaryRT", nameID);
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Record("Blit", source, dest);
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) => Record("SetGlobalTexture", Shader.PropertyToID(name), value);
        public void SetComputeVectorParam(ComputeShader computeShader, string name, Vector4 val) => Record("SetComputeVectorParam", computeShader, name, val);
        public void SetComputeTextureParam(ComputeShader computeShader, int kernelIndex, string name, RenderTargetIdentifier rt)
            => Record("SetComputeTextureParam", computeShader, kernelIndex, name, rt);
        public void DispatchCompute(ComputeShader computeShader, int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
            => Record("DispatchCompute", computeShader, kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ);
    }
}

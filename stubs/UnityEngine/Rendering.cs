// Stand-in for the Unity engine's rendering assets (Shader, Material, MaterialPropertyBlock, Texture and
// its kinds, Sprite, Mesh, ComputeShader, ComputeBuffer) and rendering globals (Graphics, RenderSettings,
// SystemInfo, Display, ScalableBufferManager): data holders only. A material keeps every property and
// keyword set on it, a shader id is stable per name, global shader values are kept; nothing is drawn
// and there is no GPU.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4, RGBAHalf = 17, RGBAFloat = 20 }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7, ARGBFloat = 11, ARGBInt = 12 }
    public enum RenderTextureReadWrite { Default, Linear }
    public enum RenderTextureMemoryless { None }
    public enum FilterMode { Bilinear = 1 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum ComputeBufferType { Default = 0, IndirectArguments = 256 }
    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        /// <summary>Every shader name is known here: the same name always gives the same shader.</summary>
        public static Shader Find(string name)
        {
            if (!byName.TryGetValue(name, out var s)) byName[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => globals[nameID] = value;
        public static void SetGlobalColor(int nameID, Color value) => globals[nameID] = value;
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => globals[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[PropertyToID(name)] = value;
        /// <summary>For the host, which has no GPU to hand the globals to: a global vector or colour as set.</summary>
        public static Vector4 GetGlobalVector(int nameID)
            => globals.TryGetValue(nameID, out var v) ? (v is Vector4 w ? w : v is Color c ? (Vector4)c : Vector4.zero) : Vector4.zero;

        internal static void Reset() { globals.Clear(); byName.Clear(); }
    }

    /// <summary>Values kept by property id, shared by Material and MaterialPropertyBlock.</summary>
    internal sealed class PropertyStore
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();
        internal void Set(int id, object v) => values[id] = v;
        internal float Float(int id) => values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        internal Color Color(int id) => values.TryGetValue(id, out var v) ? (v is Color c ? c : v is Vector4 w ? (Color)w : default) : default;
        internal Vector4 Vector(int id) => values.TryGetValue(id, out var v) ? (v is Vector4 w ? w : v is Color c ? (Vector4)c : Vector4.zero) : Vector4.zero;
        internal Texture Texture(int id) => values.TryGetValue(id, out var v) ? v as Texture : null;
        internal bool Has(int id) => values.ContainsKey(id);
        internal void CopyFrom(PropertyStore o) { values.Clear(); foreach (var p in o.values) values[p.Key] = p.Value; }
    }

    public class Material : Object
    {
        internal readonly PropertyStore props = new PropertyStore();
        internal readonly HashSet<string> keywords = new HashSet<string>();
        static readonly int ColorID = Shader.PropertyToID("_Color");

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            props.CopyFrom(source.props);
            keywords.UnionWith(source.keywords);
            renderQueue = source.renderQueue;
            enableInstancing = source.enableInstancing;
        }

        public Shader shader { get; set; }
        /// <summary>The queue of a Geometry shader until one is set.</summary>
        public int renderQueue { get; set; } = 2000;
        public bool enableInstancing { get; set; }
        public Color color { get => props.Color(ColorID); set => props.Set(ColorID, value); }

        public void SetFloat(string name, float value) => props.Set(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => props.Float(nameID);
        public float GetFloat(string name) => props.Float(Shader.PropertyToID(name));
        public void SetColor(string name, Color value) => props.Set(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => props.Color(nameID);
        /// <summary>A texture's scale and offset ("name_ST") is (1, 1, 0, 0) until it is set, as for every
        /// texture slot of a material.</summary>
        public Vector4 GetVector(string name)
        {
            int id = Shader.PropertyToID(name);
            if (!props.Has(id) && name.EndsWith("_ST")) return new Vector4(1f, 1f, 0f, 0f);
            return props.Vector(id);
        }
        public void SetTexture(string name, Texture value) => props.Set(Shader.PropertyToID(name), value);
        public Texture GetTexture(string name) => props.Texture(Shader.PropertyToID(name));
        public void SetBuffer(string name, ComputeBuffer value) => props.Set(Shader.PropertyToID(name), value);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public class MaterialPropertyBlock
    {
        internal readonly PropertyStore props = new PropertyStore();

        public void SetFloat(int nameID, float value) => props.Set(nameID, value);
        public void SetFloat(string name, float value) => props.Set(Shader.PropertyToID(name), value);
        /// <summary>For the host: a float (or int) as set.</summary>
        public float GetFloat(string name) => props.Float(Shader.PropertyToID(name));
        /// <summary>An int is kept as a float, as a property block does.</summary>
        public void SetInt(int nameID, int value) => props.Set(nameID, (float)value);
        public void SetColor(int nameID, Color value) => props.Set(nameID, value);
        public void SetVector(int nameID, Vector4 value) => props.Set(nameID, value);
        public void SetVector(string name, Vector4 value) => props.Set(Shader.PropertyToID(name), value);
        public Vector4 GetVector(string name) => props.Vector(Shader.PropertyToID(name));
        public void SetTexture(int nameID, Texture value) => props.Set(nameID, value);
        public void SetTexture(string name, Texture value) => props.Set(Shader.PropertyToID(name), value);
        public void Clear() => props.values.Clear();
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        internal readonly TextureFormat format;
        internal Color[] pixels;
        internal int applied;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        /// <summary>Uploads to the GPU in the engine; here it only counts.</summary>
        public void Apply() => applied++;
        /// <summary>Reads the active render texture into this texture. Nothing is ever drawn into a render
        /// texture here, so what is read is its clear content.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    pixels[ty * width + tx] = rt == null ? Color.black : Color.clear;
                }
        }
    }

    public class Texture2DArray : Texture { }
    public class Texture3D : Texture { }

    public struct RenderBuffer
    {
        internal object owner;
    }

    public class RenderTexture : Texture
    {
        bool created;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        /// <summary>The render texture reads and blits go to; null is the screen.</summary>
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; set; }
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public bool enableRandomWrite { get; set; }
        public int volumeDepth { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }
        public RenderBuffer colorBuffer => new RenderBuffer { owner = this };
        public bool Create() { created = true; return true; }
        public bool IsCreated() => created && !destroyed;
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public RenderBuffer colorBuffer => new RenderBuffer { owner = this };
    }

    public static class ScalableBufferManager
    {
        /// <summary>Buffers are never resized here, so both factors stay 1.</summary>
        public static float widthScaleFactor => 1f;
        public static float heightScaleFactor => 1f;
    }

    public static class SystemInfo
    {
        /// <summary>Textures are plain memory here, so every format is supported.</summary>
        public static bool SupportsTextureFormat(TextureFormat format) => Enum.IsDefined(typeof(TextureFormat), format);
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => Enum.IsDefined(typeof(RenderTextureFormat), format);
        /// <summary>No graphics device: texture coordinates follow the OpenGL way, starting at the bottom.</summary>
        public static bool graphicsUVStartsAtTop => false;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }

        /// <summary>The settings of a new scene.</summary>
        internal static void Reset()
        {
            fog = false;
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        static RenderSettings() => Reset();
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class Mesh : Object
    {
        internal Vector3[] vertexData = new Vector3[0];
        internal int[] indexData = new int[0];

        /// <summary>A copy of the vertex positions; setting replaces them.</summary>
        public Vector3[] vertices { get => (Vector3[])vertexData.Clone(); set => vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }

        /// <summary>One sub-mesh: all indices, from the start, with no vertex offset.</summary>
        public uint GetIndexCount(int submesh) => submesh == 0 ? (uint)indexData.Length : throw new IndexOutOfRangeException("Specified sub mesh is out of range.");
        public uint GetIndexStart(int submesh) => submesh == 0 ? 0u : throw new IndexOutOfRangeException("Specified sub mesh is out of range.");
        public uint GetBaseVertex(int submesh) => submesh == 0 ? 0u : throw new IndexOutOfRangeException("Specified sub mesh is out of range.");

        /// <summary>Puts the meshes together into this one, each moved by its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new List<Vector3>();
            var idx = new List<int>();
            foreach (var c in combine)
            {
                if (c.mesh == null) continue;
                int offset = verts.Count;
                verts.AddRange(c.mesh.vertexData.Select(v => c.transform.MultiplyPoint3x4(v)));
                idx.AddRange(c.mesh.indexData.Select(i => i + offset));
            }
            vertexData = verts.ToArray();
            indexData = idx.ToArray();
        }

        internal Mesh Copy() => new Mesh { name = name + " Instance", vertexData = (Vector3[])vertexData.Clone(), indexData = (int[])indexData.Clone() };
    }

    public class ComputeShader : Object
    {
        readonly List<string> kernels = new List<string>();

        /// <summary>The kernels are known by the name asked for; each gets the next index.</summary>
        public int FindKernel(string name)
        {
            int i = kernels.IndexOf(name);
            if (i < 0) { kernels.Add(name); i = kernels.Count - 1; }
            return i;
        }

        /// <summary>No shader source is compiled here, so each kernel runs one thread per group.</summary>
        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z)
        {
            if (kernelIndex < 0 || kernelIndex >= kernels.Count) throw new ArgumentException("Kernel index (" + kernelIndex + ") out of range");
            x = y = z = 1;
        }
    }

    public class ComputeBuffer : IDisposable
    {
        internal readonly int count, stride;
        internal readonly ComputeBufferType type;
        internal Array data;
        internal bool released;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default) { }
        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            if (count <= 0 || stride <= 0) throw new ArgumentException("ComputeBuffer count and stride must be positive");
            this.count = count; this.stride = stride; this.type = type;
        }

        public void SetData(Array data) => this.data = (Array)data.Clone();
        public void Dispose() { released = true; data = null; }
    }

    public static class Graphics
    {
        /// <summary>What was drawn in the current frame, by the kind of call; nothing is really drawn.</summary>
        internal static readonly List<(string call, object[] args)> frameCalls = new List<(string, object[])>();
        static int frame = -1;

        static void Record(string call, params object[] args)
        {
            if (frame != Time.frameCount) { frameCalls.Clear(); frame = Time.frameCount; }
            frameCalls.Add((call, args));
        }

        public static void Blit(Texture source, RenderTexture dest) => Record("Blit", source, dest);
        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs)
            => Record("DrawMeshInstancedIndirect", mesh, submeshIndex, material, bounds, bufferWithArgs);

        internal static void Reset() { frameCalls.Clear(); frame = -1; }
    }
}

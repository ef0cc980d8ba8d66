// Stand-in for the Unity engine's rendering components (Renderer and its kinds, MeshFilter, Camera,
// Projector, LODGroup, Terrain and TerrainData, CullingGroup): they keep what is set on them and draw
// nothing. Each frame, after LateUpdate, every enabled camera "renders": it becomes Camera.current, its
// scripts get OnPreCull, OnPreRender and OnRenderImage, and the culling groups that target it raise
// their state changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Renderers and mesh filters keep their materials and meshes in memory, making their own copy
    /// on first access through material or mesh; cameras, terrains and culling groups only keep
    /// what is set on them, and RenderLoop drives the per-frame camera messages and culling-group
    /// checks.
    /// </summary>
    public class Renderer : Component, IEngineComponent
    {
        Material[] shared = new Material[0];
        bool ownsInstance;
        readonly Dictionary<int, PropertyStore> blocks = new Dictionary<int, PropertyStore>();

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
                ownsInstance = false;
            }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); ownsInstance = false; }
        }
        /// <summary>This renderer's own copy of its first material, made the first time it is asked for.</summary>
        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m == null || ownsInstance) return m;
                var copy = new Material(m) { name = m.name + " (Instance)" };
                shared[0] = copy;
                ownsInstance = true;
                return copy;
            }
            set { sharedMaterial = value; ownsInstance = true; }
        }

        /// <summary>Keeps a copy of the block's values, for the whole renderer.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetBlock(-1, properties);
        /// <summary>Keeps a copy of the block's values, for one of its materials.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetBlock(materialIndex, properties);
        /// <summary>For the host: the block set for the whole renderer.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) => GetPropertyBlock(dest, -1);
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            if (blocks.TryGetValue(materialIndex, out var b)) dest.props.CopyFrom(b);
            else dest.Clear();
        }

        void SetBlock(int index, MaterialPropertyBlock properties)
        {
            if (properties == null) { blocks.Remove(index); return; }
            if (!blocks.TryGetValue(index, out var b)) blocks[index] = b = new PropertyStore();
            b.CopyFrom(properties.props);
        }

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (Renderer)source;
            enabled = s.enabled;
            shared = (Material[])s.shared.Clone();
            foreach (var b in s.blocks) { var nb = new PropertyStore(); nb.CopyFrom(b.Value); blocks[b.Key] = nb; }
            CopyOwn(s);
        }
        internal virtual void CopyOwn(Renderer s) { }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        internal override void CopyOwn(Renderer s) => sprite = ((SpriteRenderer)s).sprite;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = position;
        }
        internal override void CopyOwn(Renderer s) => positions = (Vector3[])((LineRenderer)s).positions.Clone();
    }

    public class MeshFilter : Component, IEngineComponent
    {
        Mesh shared;
        bool ownsInstance;

        public Mesh sharedMesh { get => shared; set { shared = value; ownsInstance = false; } }
        /// <summary>This filter's own copy of its mesh, made the first time it is asked for.</summary>
        public Mesh mesh
        {
            get
            {
                if (ownsInstance && shared != null) return shared;
                shared = shared == null ? new Mesh() : shared.Copy();
                ownsInstance = true;
                return shared;
            }
            set { shared = value; ownsInstance = true; }
        }

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source) => shared = ((MeshFilter)source).shared;
    }

    public enum CameraType { Game = 1, SceneView = 2 }

    public class Camera : Behaviour, IEngineComponent
    {
        static Camera setUp;
        static Camera rendering;
        internal readonly Dictionary<CameraEvent, List<CommandBuffer>> commandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();
        internal RenderTexture frameSource;
        // the engine's defaults for the clip planes; nothing in the scripts changes them
        internal const float nearClip = 0.3f, farClip = 1000f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => EngineHost.FindObjects<Camera>(false).FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        /// <summary>The camera rendering now; outside rendering, the one given to SetupCurrent.</summary>
        public static Camera current => rendering != null ? rendering : setUp;
        public static void SetupCurrent(Camera cur) => setUp = cur;

        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public bool allowDynamicResolution { get; set; }
        public bool allowHDR { get; set; } = true;
        public CameraType cameraType { get; set; } = CameraType.Game;

        /// <summary>The output size: the target texture's, or the screen's when there is none.</summary>
        public int pixelWidth => PixelWidth;
        public int pixelHeight => PixelHeight;
        internal int PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        internal int PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        internal float Aspect => PixelHeight == 0 ? 1f : PixelWidth / (float)PixelHeight;

        /// <summary>World to camera space, looking down -z as the engine's view matrix does.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                var rot = Quaternion.Inverse(transform.rotation);
                var r = rot * Vector3.right; var u = rot * Vector3.up; var f = rot * Vector3.forward;
                var t = -(rot * transform.position);
                return new Matrix4x4
                {
                    m00 = r.x, m01 = u.x, m02 = f.x, m03 = t.x,
                    m10 = r.y, m11 = u.y, m12 = f.y, m13 = t.y,
                    m20 = -r.z, m21 = -u.z, m22 = -f.z, m23 = -t.z,
                    m33 = 1f
                };
            }
        }

        /// <summary>Pixels from the bottom left, by perspective projection; z is the depth in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Mathf.Abs(p.z) < 1E-6f) p.z = 1E-6f;
            float nx = p.x / (p.z * tanHalf * Aspect), ny = p.y / (p.z * tanHalf);
            return new Vector3((nx * 0.5f + 0.5f) * PixelWidth, (ny * 0.5f + 0.5f) * PixelHeight, p.z);
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!commandBuffers.TryGetValue(evt, out var list)) commandBuffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }
        /// <summary>For the host: the command buffers attached at this point of the camera's rendering.</summary>
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) => commandBuffers.TryGetValue(evt, out var list) ? list.ToArray() : new CommandBuffer[0];
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (commandBuffers.TryGetValue(evt, out var list)) list.Remove(buffer);
        }

        /// <summary>Whether a sphere is inside this camera's view.</summary>
        internal bool Sees(Vector3 center, float radius)
        {
            var p = Quaternion.Inverse(transform.rotation) * (center - transform.position);
            if (p.z < nearClip - radius || p.z > farClip + radius) return false;
            float a = fieldOfView * 0.5f * Mathf.Deg2Rad;
            float b = (float)Math.Atan(Math.Tan(a) * Aspect);
            // distance outside each side plane of the view (positive is outside)
            if (Mathf.Cos(b) * p.x - Mathf.Sin(b) * p.z > radius) return false;
            if (-Mathf.Cos(b) * p.x - Mathf.Sin(b) * p.z > radius) return false;
            if (Mathf.Cos(a) * p.y - Mathf.Sin(a) * p.z > radius) return false;
            if (-Mathf.Cos(a) * p.y - Mathf.Sin(a) * p.z > radius) return false;
            return true;
        }

        internal static void SetRendering(Camera cam) => rendering = cam;
        internal static void Reset() { setUp = null; rendering = null; }

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (Camera)source;
            fieldOfView = s.fieldOfView; targetTexture = s.targetTexture;
            allowDynamicResolution = s.allowDynamicResolution; allowHDR = s.allowHDR; cameraType = s.cameraType;
        }
    }

    public class Projector : Behaviour { }

    public class LODGroup : Component
    {
        /// <summary>The group's bounds come from its renderers in the engine; nothing here reads them.</summary>
        public void RecalculateBounds() { }
    }

    public class DetailPrototype
    {
        public Texture2D prototypeTexture { get; set; }
        public Color healthyColor { get; set; } = new Color(0.26f, 0.98f, 0.16f, 1f);
    }

    public class TerrainData : Object
    {
        readonly Dictionary<int, int[,]> detailLayers = new Dictionary<int, int[,]>();

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public Bounds bounds => new Bounds(size * 0.5f, size);
        public int detailWidth { get; set; }
        public int detailHeight { get; set; }
        public DetailPrototype[] detailPrototypes { get; set; } = new DetailPrototype[0];
        public Color wavingGrassTint { get; set; } = new Color(0.7f, 0.6f, 0.5f, 1f);

        /// <summary>The densities of one detail layer in a block, indexed [y, x].</summary>
        public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
        {
            var result = new int[height, width];
            if (detailLayers.TryGetValue(layer, out var stored))
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        if (yBase + y < stored.GetLength(0) && xBase + x < stored.GetLength(1))
                            result[y, x] = stored[yBase + y, xBase + x];
            return result;
        }

        public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
        {
            if (!detailLayers.TryGetValue(layer, out var stored)) detailLayers[layer] = stored = new int[detailHeight, detailWidth];
            for (int y = 0; y < details.GetLength(0); y++)
                for (int x = 0; x < details.GetLength(1); x++)
                    if (yBase + y < stored.GetLength(0) && xBase + x < stored.GetLength(1))
                        stored[yBase + y, xBase + x] = details[y, x];
        }
    }

    public class Terrain : Behaviour, IEngineComponent
    {
        public TerrainData terrainData { get; set; }
        public float detailObjectDensity { get; set; } = 1f;

        public Vector3 GetPosition() => transform.position;
        /// <summary>No height data is ever set here, so the ground lies flat at the terrain's height.</summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;

        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (Terrain)source;
            terrainData = s.terrainData; detailObjectDensity = s.detailObjectDensity;
        }
    }

    public struct BoundingSphere
    {
        internal Vector3 position;
        internal float radius;
        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }

    /// <summary>
    /// This event carries only the index and the two distance bands. It has no isVisible,
    /// wasVisible, hasBecomeVisible or hasBecomeInvisible, unlike the engine's event, so a
    /// visibility change is raised with nothing in the event to tell which way it went.
    /// </summary>
    public struct CullingGroupEvent
    {
        internal CullingGroupEvent(int index, int current, int previous) { this.index = index; currentDistance = current; previousDistance = previous; }
        public int index { get; }
        public int currentDistance { get; }
        public int previousDistance { get; }
    }

    /// <summary>Keeps bounding spheres and tells, each time its camera renders, which ones changed distance
    /// band (measured from the reference point to the sphere's surface) or visibility.</summary>
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        internal static readonly List<CullingGroup> live = new List<CullingGroup>();
        BoundingSphere[] spheres = new BoundingSphere[0];
        float[] distances = new float[0];
        Transform reference;
        int[] bands = new int[0];
        bool[] visible = new bool[0];
        bool disposed;

        public CullingGroup() { live.Add(this); }

        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged;

        public void SetDistanceReferencePoint(Transform transform) => reference = transform;
        public void SetBoundingDistances(float[] distances) => this.distances = (float[])distances.Clone();
        /// <summary>The array is kept, not copied: later changes to its spheres count.</summary>
        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array ?? new BoundingSphere[0];
            Array.Resize(ref bands, spheres.Length);
            Array.Resize(ref visible, spheres.Length);
        }
        public void Dispose() { disposed = true; live.Remove(this); onStateChanged = null; }

        internal void Evaluate(Camera cam)
        {
            if (disposed) return;
            if (bands.Length != spheres.Length) SetBoundingSpheres(spheres);
            Vector3? refPoint = reference != null ? reference.position : (Vector3?)null;
            for (int i = 0; i < spheres.Length && !disposed; i++)
            {
                var s = spheres[i];
                int band = 0;
                if (refPoint.HasValue)
                {
                    float d = Mathf.Max(0f, Vector3.Distance(refPoint.Value, s.position) - s.radius);
                    while (band < distances.Length && d >= distances[band]) band++;
                }
                bool vis = cam != null && cam.Sees(s.position, s.radius);
                if (band == bands[i] && vis == visible[i]) continue;
                var evt = new CullingGroupEvent(i, band, bands[i]);
                bands[i] = band;
                visible[i] = vis;
                onStateChanged?.Invoke(evt);
            }
        }
    }

    /// <summary>The rendering part of the frame, which EngineHost runs after LateUpdate.</summary>
    internal static class RenderLoop
    {
        internal static void Render()
        {
            var cams = EngineHost.FindObjects<Camera>(false).Where(c => c.isActiveAndEnabled).ToList();
            foreach (var cam in cams)
            {
                if (cam.destroyed || !cam.isActiveAndEnabled) continue;
                Camera.SetRendering(cam);
                try
                {
                    EngineHost.Message(cam.gameObject, "OnPreCull", null);
                    foreach (var g in CullingGroup.live.ToList()) if (g.targetCamera == cam) g.Evaluate(cam);
                    EngineHost.Message(cam.gameObject, "OnPreRender", null);
                    SendRenderImage(cam);
                }
                finally { Camera.SetRendering(null); }
            }
            // a group without a camera (or whose camera is gone) follows its distance bands only
            foreach (var g in CullingGroup.live.ToList()) if (g.targetCamera == null) g.Evaluate(null);
        }

        static void SendRenderImage(Camera cam)
        {
            if (cam.destroyed) return;
            foreach (var mb in cam.gameObject.GetComponents<MonoBehaviour>())
            {
                if (mb.destroyed || !mb.isActiveAndEnabled) continue;
                var m = EngineHost.FindMethod(mb.GetType(), "OnRenderImage");
                if (m == null || m.GetParameters().Length != 2) continue;
                // The source texture handed to OnRenderImage is only sized to the camera's output,
                // and nothing is ever drawn into it. In the engine, the source holds the image the
                // camera has just rendered.
                if (cam.frameSource == null || cam.frameSource.width != cam.PixelWidth || cam.frameSource.height != cam.PixelHeight)
                    cam.frameSource = new RenderTexture(cam.PixelWidth, cam.PixelHeight, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { name = "Camera Frame" };
                try { m.Invoke(mb, new object[] { cam.frameSource, cam.targetTexture }); }
                catch (System.Reflection.TargetInvocationException e) { EngineHost.LogException(e.InnerException); }
            }
        }

        internal static void Reset()
        {
            foreach (var g in CullingGroup.live.ToList()) g.Dispose();
            Camera.Reset();
            Shader.Reset();
            RenderSettings.Reset();
            RenderTexture.active = null;
            Graphics.Reset();
        }
    }
}

using System.Collections.Generic;
using Zenvoto;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The post-processing stack on the main camera, blending the volumes by the camera's position.</summary>
        public static ZenvotoPostProcessingStack PostProcessing(Camera camera)
        {
            var stack = camera.gameObject.AddComponent<ZenvotoPostProcessingStack>();
            stack.VolumeTransform = camera.transform;
            stack.Lerper = new ComputeShader { name = "Texture3DLerp" };
            stack.AreaSMAA = new Texture2D(160, 560, TextureFormat.RGB24, false) { name = "AreaTex" };
            stack.SearchSMAA = new Texture2D(64, 16, TextureFormat.RGB24, false) { name = "SearchTex" };
            return stack;
        }

        /// <summary>A post-processing profile: its colour-grading LUT (33 texels a side) and its effects.</summary>
        public static ZenvotoPostProcessingProfile PostProcessProfile(string name, float postExposure = 0f, VignetteSettings vignette = null,
            float chromaticAberration = 0f, float bloom = 0f)
        {
            var profile = ScriptableObject.CreateInstance<ZenvotoPostProcessingProfile>();
            profile.name = name;
            profile.UseColorGrading = true;
            profile.ColorGradingLUT = new Texture3D { name = name + " LUT", width = ZenvotoPostProcessingStack.k_Lut3DSize, height = ZenvotoPostProcessingStack.k_Lut3DSize };
            profile.PostExposure = postExposure;
            profile.UseVignette = vignette != null;
            profile.Vignette = vignette ?? new VignetteSettings();
            profile.UseChromaticAberration = chromaticAberration > 0f;
            profile.ChromaticAberration = new ChromaticAberrationSettings { Intensity = chromaticAberration };
            profile.UseBloom = bloom > 0f;
            profile.Bloom = new BloomSettings { Intensity = bloom };
            return profile;
        }

        /// <summary>A volume: global, or a trigger box that takes effect as the camera comes near it.</summary>
        public static ZenvotoPostProcessingVolume PostProcessVolume(string name, ZenvotoPostProcessingProfile profile, float weight,
            Vector3? center = null, Vector3? size = null, float blend = 1f)
        {
            var go = new GameObject(name);
            if (center.HasValue)
            {
                go.transform.position = center.Value;
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = size ?? Vector3.one;
            }
            var volume = go.AddComponent<ZenvotoPostProcessingVolume>();
            volume.IsGlobal = !center.HasValue;
            volume.Weight = weight;
            volume.Blend = blend;
            volume.Profile = profile;
            return volume;
        }

        /// <summary>A billboard drawn from a sprite bank's texture array, playing one of the bank's strips.</summary>
        public static scrAnimateTextureArray Billboard(string name, Vector3 position, SpriteBank bank, string strip, float frameDuration)
        {
            var go = new GameObject(name, typeof(MeshRenderer));
            go.transform.position = position;
            var animator = go.AddComponent<scrAnimateTextureArray>();
            animator.Bank = bank;
            animator.AnimationStripName = strip;
            animator.InitialFrameDuration = frameDuration;
            return animator;
        }

        /// <summary>A sprite bank: one texture array holding every strip, each strip's first and past-the-last slice, and the billboard material.</summary>
        public static SpriteBank Bank(string name, params (string strip, int begin, int end)[] strips)
        {
            // an asset as loaded: its lists are there before its Awake
            var bank = new SpriteBank
            {
                name = name,
                Texture = new Texture2DArray { name = name + "Sprites", width = 512, height = 512 },
                Material = new Material(Shader.Find(scrAnimateTextureArray.BillboardShaderName)) { name = name + "Billboard" },
                AnimationNames = new List<string>(),
                AnimationBeginIndices = new List<int>(),
                AnimationEndIndices = new List<int>(),
            };
            foreach (var (strip, begin, end) in strips)
            {
                bank.AnimationNames.Add(strip);
                bank.AnimationBeginIndices.Add(begin);
                bank.AnimationEndIndices.Add(end);
            }
            return bank;
        }

        /// <summary>
        /// A 40 by 40 terrain with its corner at position, a 4 by 4 detail grid whose one grass
        /// prototype grows in the given cells, and the optimizer that bakes and draws its grass.
        /// </summary>
        public static scrTerrainDetailOptimizer GrassTerrain(Vector3 position, params (int x, int y)[] cells)
        {
            var go = new GameObject("Terrain");
            go.transform.position = position;
            var data = new TerrainData { size = new Vector3(40f, 10f, 40f), detailWidth = 4, detailHeight = 4,
                detailPrototypes = new[] { new DetailPrototype { prototypeTexture = new Texture2D(64, 64, TextureFormat.RGBA32, false) { name = "Grass" } } } };
            var layer = new int[4, 4];
            foreach (var (x, y) in cells) layer[y, x] = 1;
            data.SetDetailLayer(0, 0, 0, layer);
            go.AddComponent<Terrain>().terrainData = data;
            var grass = go.AddComponent<scrTerrainDetailOptimizer>();
            grass.material = new Material(Shader.Find("GrassInstanced")) { name = "Grass" };
            grass._detailMesh = new Mesh { name = "GrassQuad" };
            return grass;
        }

        /// <summary>The frame limiter, which holds the frame rate to the MaxFramerate option.</summary>
        public static scrFrameLimiter FrameLimiter() => new GameObject("FrameLimiter").AddComponent<scrFrameLimiter>();
    }
}

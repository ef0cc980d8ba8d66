using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using Xunit;
using Zenvoto;

/// <summary>
/// What the game hands the renderer: the post-processing stack's uber pass blended from the volumes
/// around the camera, the culling of far behaviours, texture-array animation, the frame limiter and
/// the material and shader values its scripts set.
/// </summary>
public class RenderingTests : GameTest
{
    const string Uber = "Hidden/PostProcessing/Uber";
    const string SMAA = "Hidden/PostProcessing/SubpixelMorphologicalAntialiasing";
    const string FinalPass = "Hidden/PostProcessing/FinalPass";

    /// <summary>One full-screen draw recorded into the camera's post-processing buffer.</summary>
    record Draw(string Shader, int Pass, string[] Keywords, MaterialPropertyBlock Properties);

    static IEnumerable<(string command, object[] args)> Commands(Camera camera, CameraEvent at = CameraEvent.BeforeImageEffects)
        => camera.GetCommandBuffers(at).SelectMany(b => b.Commands);

    static List<Draw> Draws(Camera camera) => Commands(camera).Where(c => c.command == "BlitFullscreenTriangle")
        .Select(c => new Draw(((Material)c.args[2]).shader.name, (int)c.args[3], (string[])c.args[5], (MaterialPropertyBlock)c.args[4])).ToList();

    static Draw UberDraw(Camera camera) => Draws(camera).Single(d => d.Shader == Uber);

    static T Option<T>(string name) where T : IOption => (T)GameOptions.GetOption(name);

    /// <summary>A world whose main camera carries the post-processing stack, with a global volume and what extra adds.</summary>
    static Camera WorldWithPostProcessing(System.Action extra = null)
    {
        StartWorld(2, () =>
        {
            Example.Scenes.PostProcessing(Camera.main);
            Example.Scenes.PostProcessVolume("Global", Example.Scenes.PostProcessProfile("Global", postExposure: 0.5f), 1f);
            extra?.Invoke();
        });
        return PlayerCamera.instance.camera;
    }

    [Fact]
    public void WalkingTheCameraIntoAVolumeBlendsItsProfileIntoTheUberPass()
    {
        var cave = Example.Scenes.PostProcessProfile("Cave", postExposure: 1.5f,
            vignette: new VignetteSettings { Intensity = 0.4f, Color = Color.red }, chromaticAberration: 1f, bloom: 2f);
        var camera = WorldWithPostProcessing(() => Example.Scenes.PostProcessVolume("Cave", cave, 0.5f, new Vector3(0f, 2f, 12f), new Vector3(10f, 10f, 6f)));

        // outside the cave: the global profile alone, graded by its own LUT
        var uber = UberDraw(camera);
        Assert.Equal(new[] { "COLOR_GRADING_HDR_3D" }, uber.Keywords);
        Assert.Equal(Mathf.Pow(2f, 0.5f), uber.Properties.GetFloat("_PostExposure"), 4);
        Assert.Equal(new Vector4(1f / 33f, 32f, 0f, 0f), uber.Properties.GetVector("_Lut3D_Params"));
        Assert.DoesNotContain(Commands(camera), c => c.command == "DispatchCompute");

        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => camera.transform.position.z > 10f, 300, "the camera in the cave");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frame();

        // inside: the cave's profile at its weight 0.5 over the global one
        uber = UberDraw(camera);
        Assert.Equal(new[] { "BLOOM", "COLOR_GRADING_HDR_3D", "CHROMATIC_ABERRATION_LOW", "VIGNETTE" }, uber.Keywords);
        Assert.Equal(2f, uber.Properties.GetFloat("_PostExposure"), 4);
        Assert.Equal(0.5f * 0.05f, uber.Properties.GetFloat("_ChromaticAberration_Amount"), 5);
        Assert.Equal(new Vector4(0.5f, 0f, 0f, 1f), uber.Properties.GetVector("_Vignette_Color"));
        Assert.Equal(new Vector4(0.2f * 3f, 0.2f * 5f, 1f, 0f), uber.Properties.GetVector("_Vignette_Settings"));
        // the two LUTs are blended by the compute shader, weighted by the fourth power of each volume's weight
        var lerp = Commands(camera).Single(c => c.command == "SetComputeVectorParam");
        Assert.Equal(new Vector4(1f, 0.0625f, 0f, 0f), (Vector4)lerp.args[2]);
        Assert.Contains(Commands(camera), c => c.command == "DispatchCompute");
        AssertNoErrors();
    }

    [Fact]
    public void AVolumeNearTheCameraCountsByItsNearnessAndNotAtAllOnceSwitchedOff()
    {
        ZenvotoPostProcessingVolume near = null;
        // the camera rests at z = -8; the box's near face is 4 away, halved and squared 4, of Blend 8: half the weight
        var camera = WorldWithPostProcessing(() => near = Example.Scenes.PostProcessVolume("Near",
            Example.Scenes.PostProcessProfile("Near", vignette: new VignetteSettings { Intensity = 0.4f }), 1f,
            new Vector3(0f, 1.8f, -3f), new Vector3(4f, 4f, 2f), blend: 8f));
        Assert.Equal(new Vector3(0f, 1.8f, -8f), camera.transform.position);

        Assert.Equal(0.2f * 3f, UberDraw(camera).Properties.GetVector("_Vignette_Settings").x, 4);

        near.gameObject.SetActive(false);
        EngineHost.Frame();
        Assert.DoesNotContain("VIGNETTE", UberDraw(camera).Keywords);

        // with the global volume at weight 0 too, no volume adds a LUT and nothing is graded
        Object.FindObjectsOfType<ZenvotoPostProcessingVolume>().Single(v => v.IsGlobal).Weight = 0f;
        EngineHost.Frame();
        Assert.DoesNotContain("COLOR_GRADING_HDR_3D", UberDraw(camera).Keywords);
        AssertNoErrors();
    }

    [Fact]
    public void FogDrawsFromACopyOfTheCameraTargetInTheScenesFogMode()
    {
        var camera = WorldWithPostProcessing();
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Linear;
        EngineHost.Frame();

        var opaque = Commands(camera, CameraEvent.BeforeImageEffectsOpaque).ToList();
        Assert.Equal(new[] { "GetTemporaryRT", "Blit", "BlitFullscreenTriangle", "ReleaseTemporaryRT" }, opaque.Select(c => c.command));
        var fog = opaque[2].args;
        // the copy is read, the camera target written
        Assert.Equal(opaque[1].args[1], fog[0]);
        Assert.Equal(opaque[1].args[0], fog[1]);
        Assert.NotEqual(fog[0], fog[1]);
        Assert.Equal(new[] { "FOG_LINEAR" }, (string[])fog[5]);

        RenderSettings.fogMode = FogMode.ExponentialSquared;
        EngineHost.Frame();
        Assert.Equal(new[] { "FOG_EXP2" }, (string[])Commands(camera, CameraEvent.BeforeImageEffectsOpaque).Single(c => c.command == "BlitFullscreenTriangle").args[5]);
        AssertNoErrors();
    }

    [Fact]
    public void AntiAliasingFollowsItsOptionThroughTheSMAAPassesOrEndsWithTheUberPass()
    {
        var camera = WorldWithPostProcessing();

        // high, the default: the uber pass draws into a temporary the SMAA passes of the high quality read
        Assert.Equal(new[] { (Uber, 0), (SMAA, 2), (SMAA, 5), (SMAA, 6), (FinalPass, 0) }, Draws(camera).Select(d => (d.Shader, d.Pass)));
        Assert.DoesNotContain("FINALPASS", UberDraw(camera).Keywords);

        Option<IntOption>("AntiAliasing").Value = (int)AntiAliasingType.SMAALow;
        EngineHost.Frame();
        Assert.Equal(new[] { 0, 3, 6 }, Draws(camera).Where(d => d.Shader == SMAA).Select(d => d.Pass));

        Option<IntOption>("AntiAliasing").Value = (int)AntiAliasingType.None;
        EngineHost.Frame();
        Assert.Equal(new[] { Uber }, Draws(camera).Select(d => d.Shader));
        Assert.Contains("FINALPASS", UberDraw(camera).Keywords);
        Assert.DoesNotContain(Commands(camera), c => c.command == "GetTemporaryRT");
        AssertNoErrors();
    }

    [Fact]
    public void CullingSwitchesAFarBehaviourOffAndOnAgainWhenThePlayerComesNear()
    {
        scrSpin far = null, kept = null;
        StartWorld(2, () =>
        {
            far = new GameObject("FarWindmill").AddComponent<scrSpin>();
            far.transform.position = new Vector3(0f, 0f, 30f);
            far.speed = 90f;
            kept = new GameObject("FarFlag") { tag = "DontCull" }.AddComponent<scrSpin>();
            kept.transform.position = new Vector3(0f, 0f, -30f);
            // the level's culling manager, set to a shorter reach than its default 160
            Object.FindObjectOfType<scrCullingManager>().cullDistance = 20f;
        });

        Assert.False(far.enabled);
        Assert.True(kept.enabled);
        var turned = far.transform.eulerAngles;
        EngineHost.Frames(10);
        Assert.Equal(turned, far.transform.eulerAngles);

        // 29 from the sphere's surface at the start; under 20 once the player is past z = 9
        var player = MyCharacterController.instance;
        InputSystemHost.Press("<Keyboard>/w");
        RunUntil(() => player.transform.position.z > 9.5f, 200, "the player near the windmill");
        InputSystemHost.Release("<Keyboard>/w");
        EngineHost.Frame();
        Assert.True(far.enabled);
        EngineHost.Frames(2);
        Assert.NotEqual(turned, far.transform.eulerAngles);
        AssertNoErrors();
    }

    [Fact]
    public void ATextureArrayBillboardStepsThroughTheSlicesOfItsStrip()
    {
        scrAnimateTextureArray npc = null;
        var bank = Example.Scenes.Bank("Npc", ("NpcIdle", 0, 4), ("NpcWave", 4, 7));
        EngineHost.Build(() => npc = Example.Scenes.Billboard("Npc", Vector3.zero, bank, "NpcWave", 0.1f));
        var renderer = npc.GetComponent<MeshRenderer>();
        var block = new MaterialPropertyBlock();
        int Frame() { renderer.GetPropertyBlock(block); return (int)block.GetFloat("_Frame"); }

        Assert.Same(bank.Material, renderer.sharedMaterial);
        var shown = new List<int> { Frame() };
        while (shown.Count < 5)
        {
            int last = shown[^1];
            RunUntil(() => Frame() != last, 8, "the next slice");
            shown.Add(Frame());
        }
        // the slices of NpcWave, 4 to 6, and round again
        Assert.Equal(new[] { 4, 5, 6, 4, 5 }, shown);

        npc.SetAnimationStripAndName("NpcIdle");
        Assert.Equal(0, Frame());
        AssertNoErrors();
    }

    [Fact]
    public void TheFrameLimiterHoldsTheFrameRateToTheMaxFramerateOption()
    {
        EngineHost.Build(() => Example.Scenes.FrameLimiter());
        EngineHost.Frame();
        // After the slow first frame, a change of rate sets the limiter's deadline to now.
        Option<IntOption>("MaxFramerate").Value = 60;

        var clock = Stopwatch.StartNew();
        EngineHost.Frames(30);
        double at60 = clock.Elapsed.TotalSeconds;

        Option<IntOption>("MaxFramerate").Value = 200;
        clock.Restart();
        EngineHost.Frames(30);
        double at200 = clock.Elapsed.TotalSeconds;

        Assert.InRange(at60, 29 / 60.0, 5.0);
        Assert.InRange(at200, 29 / 200.0, at60 * 0.6);
        AssertNoErrors();
    }

    [Fact]
    public void ScrollingTexturesAndTheShaderGlobalsAreSetEachFrame()
    {
        scrScrollTexture river = null;
        var player = StartWorld(2, () =>
        {
            RenderSettings.ambientLight = new Color(0.5f, 0.5f, 0.5f, 1f);
            Camera.main.gameObject.AddComponent<scrGlobalShaderVariableManager>();
            var water = new GameObject("River", typeof(MeshRenderer));
            water.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Water")) { name = "Water" } };
            river = water.AddComponent<scrScrollTexture>();
            river.speed = new Vector2(0.5f, -0.25f);
        });

        var block = new MaterialPropertyBlock();
        river.GetComponent<Renderer>().GetPropertyBlock(block, 0);
        var st = block.GetVector("_Texture_ST");
        EngineHost.Frames(60);
        river.GetComponent<Renderer>().GetPropertyBlock(block, 0);
        var after = block.GetVector("_Texture_ST");
        // the material's tiling (1, 1) is kept, the offset moves by the speed each second
        Assert.Equal(1f, after.x);
        Assert.Equal(1f, after.y);
        Assert.Equal(0.5f, after.z - st.z, 2);
        Assert.Equal(-0.25f, after.w - st.w, 2);

        Assert.Equal((Vector4)player.transform.position, Global("PlayerWorldSpacePos"));
        Assert.Equal((Vector4)Camera.main.transform.forward, Global("CameraForward"));
        Assert.Equal(Mathf.Pow(0.5f, 2.2f), Global("AmbientColor").x, 5);
        AssertNoErrors();
    }

    [Fact]
    public void BakedGrassIsUploadedOnceDrawnWhereTheTerrainLiesAndDrawnAgainFromASerializedCopy()
    {
        scrTerrainDetailOptimizer grass = null;
        EngineHost.Build(() => grass = Example.Scenes.GrassTerrain(new Vector3(100f, 0f, 200f), (0, 0), (3, 3), (1, 2)));
        // the editor's bake, of a terrain with one grass prototype, run twice
        grass.BakeTerrainDetail();
        grass.BakeTerrainDetail();
        EngineHost.Frame();
        var first = GrassDraws().Single();
        EngineHost.Frames(3);
        var draw = GrassDraws().Single();
        Assert.Same(first[4], draw[4]);
        Assert.Equal(3u, DrawArgs(draw)[1]);
        // cell (3, 3) lies at (130, 0.5, 230)
        Assert.True(((Bounds)draw[3]).Contains(new Vector3(130f, 0.5f, 230f)));

        // a copy holds what a scene load gives it: the serialized fields alone
        var copy = Object.Instantiate(grass);
        EngineHost.Frame();
        var copied = GrassDraws()[1];
        Assert.NotNull(copied[2]);
        Assert.Equal(3u, DrawArgs(copied)[1]);
        Assert.True(((Bounds)copied[3]).Contains(new Vector3(130f, 0.5f, 230f)));
        AssertNoErrors();
    }

    /// <summary>This frame's instanced draws: mesh, submesh, material, bounds and argument buffer.</summary>
    static List<object[]> GrassDraws() => ((IEnumerable<(string call, object[] args)>)typeof(Graphics)
        .GetField("frameCalls", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))
        .Where(c => c.call == "DrawMeshInstancedIndirect").Select(c => c.args).ToList();

    static uint[] DrawArgs(object[] draw) => (uint[])typeof(ComputeBuffer)
        .GetField("data", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(draw[4]);

    [Fact]
    public void StripsDitheredObjectsDiscardedPiecesWobblersAndCombinedMeshesStartRight()
    {
        GameObject strip = null, dithered = null, wobbler = null, combined = null;
        var pieces = new List<scrDiscardAnimator>();
        EngineHost.Build(() =>
        {
            strip = new GameObject("Strip", typeof(MeshRenderer));
            strip.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprite")) { name = "Strip" };
            strip.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_Texture", new Texture2D(256, 64, TextureFormat.RGBA32, false));
            strip.AddComponent<scrAnimateTextureStrip>();

            dithered = new GameObject("Dithered", typeof(MeshRenderer));
            dithered.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Dither")) { name = "Dither" };
            dithered.AddComponent<DitherRegistrar>();

            for (int i = 0; i < 20; i++) pieces.Add(new GameObject("Piece").AddComponent<scrDiscardAnimator>());

            wobbler = new GameObject("Flower");
            wobbler.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
            var wobble = wobbler.AddComponent<scrWindWobble>();
            wobble.useScale = wobble.ForceEnableOnWindows = true;

            // the root away from the origin, turned and scaled, and a part one unit along its x
            combined = new GameObject("Fence", typeof(MeshFilter), typeof(MeshRenderer));
            combined.transform.position = new Vector3(10f, 0f, 0f);
            combined.transform.eulerAngles = new Vector3(0f, 90f, 0f);
            combined.transform.localScale = Vector3.one * 2f;
            var part = Example.Scenes.Child(combined, "Post");
            part.transform.localPosition = Vector3.right;
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero } };
            combined.AddComponent<scrCombineMeshes>();
        });
        EngineHost.Frame();

        // the strip shows its first quarter before its first step
        var block = new MaterialPropertyBlock();
        strip.GetComponent<MeshRenderer>().GetPropertyBlock(block);
        Assert.Equal(new Vector4(0.25f, 1f, 0f, 0f), block.GetVector("_Texture_ST"));

        dithered.GetComponent<DitherRegistrar>().FadeOut();
        EngineHost.Frames(40);
        Assert.Equal(0.25f, dithered.GetComponent<MeshRenderer>().material.GetFloat("_FadeFactor"));

        // pieces fly every way, not only toward negative x and z
        Assert.Contains(pieces, p => p.transform.position.x > 0f);
        Assert.Contains(pieces, p => p.transform.position.z > 0f);

        Assert.Equal(1f, wobbler.transform.localScale.y);
        Assert.Equal(1f, wobbler.transform.localScale.z);

        Assert.True(Vector3.Distance(Vector3.right, combined.GetComponent<MeshFilter>().mesh.vertices.Single()) < 1e-4f);
        AssertNoErrors();
    }

    /// <summary>The global that scrGlobalShaderVariableManager sets under the property its field ending in this name holds.</summary>
    static Vector4 Global(string property)
    {
        var field = typeof(scrGlobalShaderVariableManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
            .Single(f => f.Name.EndsWith(property));
        return Shader.GetGlobalVector((int)field.GetValue(null));
    }
}

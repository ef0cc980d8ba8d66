using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The developer and trailer tools, as a scene would hold them: the trailer camera with its menu,
    /// the dolly, the benchmark tester, the testing controls, the frame-rate text and the cave's build
    /// manager.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// The trailer camera: a second camera (off until its key turns it on) with a depth-of-field
        /// volume, its console line, and its menu of sliders, toggles and counters (hidden until its key
        /// shows it).
        /// </summary>
        public static scrTrailerTools TrailerTools()
        {
            var go = new GameObject("TrailerCamera");
            go.AddComponent<Camera>().enabled = false;
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.settings.Add(ScriptableObject.CreateInstance<DepthOfField>());
            go.AddComponent<PostProcessVolume>().profile = profile;
            var tools = go.AddComponent<scrTrailerTools>();
            tools.enableme = true;
            tools.fovCurve = AnimationCurve.Linear(0, 0, 1, 1);

            var canvas = UI(go, "TrailerCanvas");
            canvas.AddComponent<Canvas>();
            tools.console = UI(canvas, "Console").AddComponent<TextMeshProUGUI>();
            var menu = UI(canvas, "Menu");
            tools.UIparent = menu;

            Slider slider(string name, float min, float max, float value)
            {
                var s = UI(menu, name).AddComponent<Slider>();
                s.minValue = min;
                s.maxValue = max;
                s.value = value;
                return s;
            }
            Toggle toggle(string name, bool on)
            {
                var t = UI(menu, name).AddComponent<Toggle>();
                t.isOn = on;
                return t;
            }
            tools.sCamSpeed = slider("CamSpeed", 0, 10, 1);
            tools.sPlayerFOV = slider("PlayerFOV", 30, 180, 60);
            tools.sZoomDuration = slider("ZoomDuration", 0, 5, 1);
            tools.sMinZoom = slider("MinZoom", 10, 120, 30);
            tools.sMaxZoom = slider("MaxZoom", 10, 120, 70);
            tools.sFocusDuration = slider("FocusDuration", 0, 5, 1);
            tools.sNAppature = slider("NearAperture", 0.1f, 32, 2);
            tools.sNFocalLenght = slider("NearFocalLength", 1, 300, 50);
            tools.sNFocusDistance = slider("NearFocusDistance", 0.1f, 100, 2);
            tools.sFAppature = slider("FarAperture", 0.1f, 32, 8);
            tools.sFFocalLenght = slider("FarFocalLength", 1, 300, 100);
            tools.sFFocusDistance = slider("FarFocusDistance", 0.1f, 100, 40);
            tools.FOVOn = toggle("FOVOn", true);
            tools.Zoomed = toggle("Zoomed", true);
            tools.DOFON = toggle("DOFOn", false);
            tools.NearFocus = toggle("NearFocus", false);
            tools.btnResetCam = UI(menu, "ResetCam").AddComponent<UnityEngine.UI.Button>();
            tools.btnResetCam.onClick.AddListener(tools.ResetCam);
            // The counter buttons, each adding one.
            UI(menu, "AddCoin").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => tools.AddCoin(1));
            UI(menu, "AddCassette").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => tools.AddCassette(1));
            UI(menu, "AddBug").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => tools.AddBug(1));
            UI(menu, "AddKey").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => tools.AddKey(1));
            tools.txtCoin = UI(menu, "Coins").AddComponent<TextMeshProUGUI>();
            tools.txtBug = UI(menu, "Bugs").AddComponent<TextMeshProUGUI>();
            tools.txtCassette = UI(menu, "Cassettes").AddComponent<TextMeshProUGUI>();
            tools.txtKey = UI(menu, "Keys").AddComponent<TextMeshProUGUI>();
            menu.SetActive(false);
            return tools;
        }

        /// <summary>A camera dolly that flies goCam from start to end, bent toward pull, over duration seconds.</summary>
        public static scrTrailerDolly TrailerDolly(Vector3 start, Vector3 pull, Vector3 end, float duration)
        {
            var go = new GameObject("TrailerDolly");
            var dolly = go.AddComponent<scrTrailerDolly>();
            dolly.duration = duration;
            dolly.delay = 0f;
            dolly.velocityCurve = AnimationCurve.Linear(0, 0, 1, 1);
            dolly.goCam = Child(go, "DollyCamera");
            dolly.myCamera = dolly.goCam.AddComponent<Camera>();
            dolly.start = Child(go, "Start").transform;
            dolly.start.position = start;
            dolly.pull = Child(go, "Pull").transform;
            dolly.pull.position = pull;
            dolly.end = Child(go, "End").transform;
            dolly.end.position = end;
            dolly.end.eulerAngles = new Vector3(0, 90, 0);
            return dolly;
        }

        /// <summary>The benchmark's flying point: it moves at speed, and the tester parks the player and camera on it.</summary>
        public static scrBenchmarkTester BenchmarkTester(Vector3 position, Vector3 speed, int amountOfLogs, int logSpacing)
        {
            var go = new GameObject("BenchmarkPath");
            go.transform.position = position;
            go.AddComponent<scrJustMove>().speed = speed;
            var tester = go.AddComponent<scrBenchmarkTester>();
            tester.amountOfLogs = amountOfLogs;
            tester.logSpacing = logSpacing;
            return tester;
        }

        /// <summary>The testing shortcuts, with the level that key 9 loads for enough coins.</summary>
        public static TestingControls TestingControls(string nextLevel, int coinsNeeded)
        {
            var go = new GameObject("TestingControls");
            var controls = go.AddComponent<TestingControls>();
            controls.audioError = Child(go, "Error").AddComponent<AudioSource>();
            controls.audioError.clip = AudioClip.Create("sndError", 44100, 1, 44100, false);
            controls.audioSucces = Child(go, "Succes").AddComponent<AudioSource>();
            controls.audioSucces.clip = AudioClip.Create("sndSucces", 44100, 1, 44100, false);
            controls.useProgressionControls = true;
            controls.nextLevel = nextLevel;
            controls.coinsNeeded = coinsNeeded;
            return controls;
        }

        /// <summary>The frame-rate text on a canvas.</summary>
        public static DrawCallText DrawCallText()
        {
            var canvas = UI(null, "DebugCanvas");
            canvas.AddComponent<Canvas>();
            UI(canvas, "FPS").AddComponent<TextMeshProUGUI>();
            return canvas.AddComponent<DrawCallText>();
        }

        /// <summary>
        /// The cave's build manager on the level's WorldMaster: its catalog (whose scrolling items
        /// sit at catalogHome, while the inspector holds a stale home) and its furniture spots, each
        /// with the trigger, renderer and particles of its place.
        /// </summary>
        public static scrBuildManager BuildManager(Vector3 catalogHome, int places)
        {
            var world = GameObject.FindGameObjectWithTag("WorldMaster");
            world.AddComponent<AudioSource>();
            var build = world.AddComponent<scrBuildManager>();
            build.catalogParent = UI(null, "Catalog");
            build.catalogItemsParent = UI(build.catalogParent, "CatalogItems");
            build.catalogItemsParent.transform.localPosition = catalogHome;
            build.catalogItemsParentHomePosition = new Vector3(0, -100, 0);
            build.catalogNoItemsParent = UI(build.catalogParent, "NoItems");
            build.NameTextMesh = UI(build.catalogParent, "Name").AddComponent<TextMeshProUGUI>();
            build.DiscriptionTextMesh = UI(build.catalogParent, "Discription").AddComponent<TextMeshProUGUI>();
            build.catalogTrigger = Child(world, "CatalogTrigger").AddComponent<TriggerChecker>();
            build.BuildPlaceParents = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < places; i++)
            {
                var place = Child(null, "BuildPlace" + i);
                place.transform.position = new Vector3(i * 3, 0, 10);
                var trigger = Child(place, "Trigger");
                var box = trigger.AddComponent<BoxCollider>();
                box.isTrigger = true;
                trigger.AddComponent<TriggerChecker>();
                Child(place, "Marker").AddComponent<MeshRenderer>();
                Child(place, "Particles").AddComponent<ParticleSystem>();
                build.BuildPlaceParents.Add(place.transform);
            }
            return build;
        }
    }
}

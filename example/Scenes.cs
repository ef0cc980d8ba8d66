using System;
using System.Collections.Generic;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The host's part: builds the objects that the game's scenes hold, with the fields a scene would
    /// set, and registers the content of the scenes the game loads by name.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The boot scene, then the "Startup" scene and every level scene, in build order.</summary>
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("Boot", Boot);
            EngineHost.RegisterScene("Startup", Startup);
            for (int i = 0; i < 25; i++)
            {
                int level = i;
                EngineHost.RegisterScene(levelData.sceneNames[i], () => Level(level));
            }
            // Scene 25 is the train ride to the map's goal; the scenes past it ride to the level that
            // a kiosk sold.
            EngineHost.RegisterScene(levelData.sceneNames[25], () => InsideTrain());
            for (int i = 26; i < levelData.sceneNames.Count; i++)
            {
                int level = levelData.trainSceneIndexes.IndexOf(i);
                EngineHost.RegisterScene(levelData.sceneNames[i], () => InsideTrain(nextLevel: level));
            }
        }

        /// <summary>The splash screen's logos and the hopping boot icon.</summary>
        public static void Boot()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var boot = Child(canvas, "BootIcon").AddComponent<scrBoot>();
            boot.curveJump = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            boot.curveSway = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            var splash = canvas.AddComponent<scrSplashscreenUnityPro>();
            splash.TimePerLogo = 1f;
            splash.BootScript = boot;
            splash.FadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.75f, 1), new Keyframe(1, 0));
            splash._logos = new[] { Child(canvas, "Logo1").AddComponent<CanvasGroup>(), Child(canvas, "Logo2").AddComponent<CanvasGroup>() };
        }

        /// <summary>The Startup scene: the SystemMaster kept across loads, and the manager that starts the saved level.</summary>
        public static void Startup()
        {
            var system = SystemMaster();
            var startup = new GameObject("StartupManager").AddComponent<StartupManager>();
            startup.saveManager = system.GetComponent<scrGameSaveManager>();
            startup.trainManager = system.GetComponentInChildren<scrTrainManager>();
            startup.snail = system.GetComponentInChildren<scrSnail>(true);
        }

        /// <summary>The object kept across loads: the save, audio, input and travel managers, and its canvas.</summary>
        public static GameObject SystemMaster()
        {
            var go = new GameObject("SystemMaster") { tag = "SystemMaster" };
            go.AddComponent<SystemMaster>();
            go.AddComponent<scrGameSaveManager>();
            go.AddComponent<scrSpeedRunData>();
            go.AddComponent<scrAudioMixerMaster>().mixer = new AudioMixer();
            go.AddComponent<scrRumbleManager>();
            ButtonIcons(go.AddComponent<scrDeviceManager>());
            var actions = InputActionAsset.FromJson(Resources.Load<TextAsset>("Input/GameControls").text);
            var ui = actions.FindActionMap("UI");
            // The event system plays the UI input module, which is handed the UI map's actions.
            var events = go.AddComponent<EventSystem>();
            events.move = ui.FindAction("Navigate");
            events.submit = ui.FindAction("Submit");
            go.AddComponent<GameInput>().Actions = actions;

            var localization = Child(go, "Localization");
            localization.tag = "localizationManager";
            var localizer = localization.AddComponent<LocalizationManager>();
            var texts = new List<TextAsset> { Resources.Load<TextAsset>("Localization/English"), Resources.Load<TextAsset>("Localization/Japanese") };
            localizer.locationTextAsset = texts;
            localizer.generalTextAsset = texts;

            var canvas = UI(go, "Canvas");
            // The canvas of the loading icon and the transitions.
            canvas.tag = "loadingUI";
            canvas.AddComponent<Canvas>();
            Achievements(go, canvas);
            var transition = UI(canvas, "Transition").AddComponent<scrTransitionManager>();
            transition.tag = "TransitionManager";
            transition.transitionColorStandard = new Color(0.9f, 0.5f, 0.6f);
            transition.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
            transition.screenObscured = new UnityEngine.Events.UnityEvent();
            transition.screenRevealed = new UnityEngine.Events.UnityEvent();
            transition.circle = UI(transition.gameObject, "Circle");
            transition.hole = UI(transition.gameObject, "Hole");
            transition.transitionImages = new List<Image> { transition.circle.AddComponent<Image>(), transition.hole.AddComponent<Image>() };

            var train = Child(go, "TrainManager");
            train.tag = "TrainManager";
            var trainManager = train.AddComponent<scrTrainManager>();
            trainManager.myTrans = transition;
            trainManager.loadingIcon = UI(canvas, "LoadingIcon").AddComponent<scrUIhider>();

            var snailCanvas = UI(canvas, "SnailCanvas");
            snailCanvas.tag = "SnailCanvas";
            snailCanvas.AddComponent<Canvas>();
            Snail(snailCanvas.transform);
            return go;
        }

        /// <summary>A level scene: its world, and the level introduction.</summary>
        public static void Level(int level)
        {
            var hud = World(level);
            PauseMenu();
            var intro = UI(hud, "LevelIntroduction");
            intro.AddComponent<AudioSource>().clip = AudioClip.Create("startGame", 44100, 1, 44100, false);
            var introduction = intro.AddComponent<scrLevelIntroduction>();
            introduction.GameTitle = UI(intro, "GameTitle").AddComponent<Image>();
            introduction.startGameHider = UI(intro, "PressStart").AddComponent<scrUIhider>();
            introduction.titleHider = UI(intro, "Title").AddComponent<scrUIhider>();
            introduction.titleTextMesh = introduction.titleHider.gameObject.AddComponent<TextMeshProUGUI>();
            introduction.titleKey = levelData.sceneNames[level];
            var positions = new GameObject("IntroCameraPositions");
            Child(positions, "Overview").transform.position = new Vector3(0, 20, -30);
            Child(positions, "Closeup").transform.position = new Vector3(5, 5, -10);
            introduction.camPositionParent = positions.transform;
            introduction.PanSpeeds = new List<Vector3> { new Vector3(1, 0, 0), new Vector3(0, 0, 1) };
        }

        /// <summary>What every level holds: its world's save data, the ground, the HUD, the player and the camera. Returns the HUD.</summary>
        public static GameObject World(int level)
        {
            var world = new GameObject("WorldMaster") { tag = "WorldMaster" };
            // The train map sends map index i to level i + 1, so a level's world is one below it.
            world.AddComponent<scrWorldSaveDataContainer>().worldIndex = Mathf.Clamp(level - 1, 0, 15);
            world.AddComponent<scrCullingManager>();

            var ground = new GameObject("Ground");
            ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            ground.transform.position = new Vector3(0, -0.5f, 0);

            var hud = Hud();
            LetterViewer(world, hud);
            Player(Vector3.zero);
            return hud;
        }

        /// <summary>The level's canvas: the textbox, the action prompt and the waypoint marker.</summary>
        public static GameObject Hud()
        {
            var canvas = UI(null, "HUD");
            canvas.tag = "MainUI";
            canvas.AddComponent<Canvas>();

            var textboxObject = UI(canvas, "Textbox");
            textboxObject.tag = "Textbox";
            textboxObject.AddComponent<AudioSource>();
            var textbox = textboxObject.AddComponent<scrTextbox>();
            textbox.conversationLocalized = new List<string>();
            textbox.endEvent = new UnityEngine.Events.UnityEvent();
            textbox.effectEvent = new UnityEngine.Events.UnityEvent();
            textbox.imgBox = UI(textboxObject, "Box").AddComponent<Image>();
            textbox.imgNamebox = UI(textboxObject, "NameBox").AddComponent<Image>();
            textbox.imgNextboxIcon = UI(textboxObject, "NextIcon").AddComponent<Image>();
            textbox.nameMesh = UI(textboxObject, "Name").AddComponent<TextMeshProUGUI>();
            textbox.textMesh = UI(textbox.imgBox.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            TextboxParts(textbox);

            var prompt = UI(canvas, "ActionButtonPromt");
            prompt.tag = "ActionButtonPromt";
            var actionPrompt = prompt.AddComponent<scrActionButtonPromt>();
            actionPrompt.image = prompt.AddComponent<Image>();
            actionPrompt.textMesh = UI(prompt, "Text").AddComponent<TextMeshProUGUI>();
            actionPrompt.uiButton = Button(prompt, "Action");

            var waypoint = UI(canvas, "Waypoint").AddComponent<scrWaypointSystem>();
            waypoint.iconImage = UI(waypoint.gameObject, "Icon");
            waypoint.pointer = new GameObject("WaypointPointer");
            waypoint.distanceText = UI(waypoint.gameObject, "Distance").AddComponent<TextMeshProUGUI>();
            waypoint.distanceTextShadow = UI(waypoint.gameObject, "DistanceShadow").AddComponent<TextMeshProUGUI>();
            waypoint.canvasGroup = waypoint.gameObject.AddComponent<CanvasGroup>();
            Counters(canvas);
            return canvas;
        }

        /// <summary>A button glyph that shows the binding of an action.</summary>
        public static scrBlankButton Button(GameObject parent, string action)
        {
            var go = UI(parent, action + "Button");
            go.AddComponent<Image>();
            UI(go, "Text").AddComponent<TextMeshProUGUI>();
            var button = go.AddComponent<scrBlankButton>();
            button.Action = action;
            button.SubButtonBinding = SubButton.NONE;
            button.UseActiveScheme = true;
            return button;
        }

        /// <summary>An empty child object.</summary>
        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>An empty UI child object, with a RectTransform.</summary>
        public static GameObject UI(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<RectTransform>();
            return go;
        }
    }
}

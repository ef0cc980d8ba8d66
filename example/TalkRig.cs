using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Conversations, letters and collectibles as the scenes hold them: the textbox's answer boxes
    /// and events, the HUD counters, the notification displayer, the letter viewer and the counter
    /// switch on the WorldMaster, the achievement manager and its popup on the SystemMaster, and
    /// the NPCs, envelopes, coins and cassettes that a level places.
    /// </summary>
    public static partial class Scenes
    {
        static List<AudioClip> TalkClips(string name, float seconds = 1f)
            => new List<AudioClip> { AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false) };

        static GameObject TalkOneShot() => EngineHost.Prefab("AudioOneShot", go => { go.AddComponent<AudioSource>(); go.AddComponent<scrAudioOneShot>(); });

        static Sprite TalkSprite(string name) => new Sprite { name = name };

        /// <summary>The textbox's parts that the scene sets besides its texts: its four answer boxes, the box sprites and the walk-away sound.</summary>
        public static void TextboxParts(scrTextbox textbox)
        {
            textbox.sprTextbox = TalkSprite("sprTextbox");
            textbox.sprThoughtBox = TalkSprite("sprThoughtBox");
            textbox.sprNextbox = TalkSprite("sprNextbox");
            textbox.sprLastbox = TalkSprite("sprLastbox");
            for (int i = 0; i < 4; i++)
            {
                var box = UI(textbox.gameObject, "Answer" + i);
                box.AddComponent<Image>();
                textbox.answerBoxes.Add(box);
                textbox.answerTextObjects.Add(UI(box, "Text").AddComponent<TextMeshProUGUI>());
            }
            textbox.AudioOneshot = TalkOneShot();
            textbox.sndWalkaway = TalkClips("sndWalkaway");
            textbox.sndWalkawayWobble = TalkClips("sndWalkawayWobble");
        }

        /// <summary>
        /// The HUD's counters, each shown and hidden by its scrUIhider: coins (tag UIcoins, found by name too), cassettes
        /// (tag UIcassettes), fish, bugs (tag UIbugs), keys and apples; and the notification displayer (tag NoteDisplayer).
        /// </summary>
        public static void Counters(GameObject canvas)
        {
            scrUIhider Hider(string name)
            {
                var go = UI(canvas, name);
                go.AddComponent<CanvasGroup>();
                return go.AddComponent<scrUIhider>();
            }

            var coins = Hider("CoinDisplayer").gameObject.AddComponent<scrCoinDisplayer>();
            coins.tag = "UIcoins";
            coins.hider = coins.GetComponent<scrUIhider>();
            coins.textMesh = UI(coins.gameObject, "Text").AddComponent<TextMeshProUGUI>();

            var cassettes = Hider("CassetteDisplayer").gameObject.AddComponent<scrCassetteDisplayer>();
            cassettes.tag = "UIcassettes";
            cassettes.hider = cassettes.GetComponent<scrUIhider>();
            cassettes.textMesh = UI(cassettes.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            cassettes.title = UI(cassettes.gameObject, "Title").AddComponent<TextMeshProUGUI>();
            cassettes.artist = UI(cassettes.gameObject, "Artist").AddComponent<TextMeshProUGUI>();
            // An icon for each cassette song of a world, in the order its jukebox plays them.
            for (int i = 0; i < levelData.cassettesPerLevel.Max(); i++)
            {
                cassettes.icons.Add(UI(cassettes.gameObject, "Icon" + i));
            }

            var fish = Hider("FishDisplayer").gameObject.AddComponent<scrFishDisplayer>();
            fish.hider = fish.GetComponent<scrUIhider>();
            fish.textMesh = UI(fish.gameObject, "Text").AddComponent<TextMeshProUGUI>();

            var bugs = Hider("BugDisplayer");
            bugs.tag = "UIbugs";
            bugs.gameObject.AddComponent<TextMeshProUGUI>();
            bugs.gameObject.AddComponent<scrBugDisplayer>();

            var keys = Hider("KeyDisplayer");
            keys.gameObject.AddComponent<TextMeshProUGUI>();
            keys.gameObject.AddComponent<scrKeyCounter>();

            var apples = Hider("AppleDisplayer").gameObject.AddComponent<scrAppleDisplayer>();
            apples.hider = apples.GetComponent<scrUIhider>();
            apples.textMesh = UI(apples.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            apples.shakeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.25f, 1), new Keyframe(0.75f, -1), new Keyframe(1, 0));

            var note = UI(canvas, "NotificationDisplayer");
            note.tag = "NoteDisplayer";
            var notes = note.AddComponent<scrNotificationDisplayer>();
            notes.avatar = UI(note, "Avatar").AddComponent<Image>();
            notes.textMesh = UI(note, "Text").AddComponent<TextMeshProUGUI>();
            notes.audioSource = note.AddComponent<AudioSource>();
            notes.group = note.AddComponent<CanvasGroup>();
            notes.popupAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            notes.skip = ScriptableObject.CreateInstance<Notification>();
            notes.skip.name = "notSkip";
            notes.skip.skip = true;
        }

        /// <summary>
        /// What the WorldMaster holds besides the world's save data: the letter viewer, whose strip of
        /// letters sits on the HUD, and the switch that shows every counter on the Hud button.
        /// </summary>
        public static void LetterViewer(GameObject world, GameObject hud)
        {
            var letters = world.AddComponent<scrLetterDisplayer>();
            letters.audioOneshot = TalkOneShot();
            letters.lettersParent = UI(hud, "Letters");
            letters.letterPrefab = EngineHost.Prefab("Letter", go =>
            {
                go.AddComponent<RectTransform>();
                UI(go, "Paper").AddComponent<Image>();
                UI(go, "Photo").AddComponent<Image>();
                UI(go, "Text").AddComponent<TextMeshProUGUI>();
            });
            letters.sndUp = TalkClips("sndLetterUp");
            letters.sndDown = TalkClips("sndLetterDown");
            letters.sndError = TalkClips("sndLetterError");
            letters.downButtonPromt = "putback";
            letters.buttonSprite = TalkSprite("sprLetterButton");
            letters.buttonSpriteReturn = TalkSprite("sprLetterButtonReturn");
            letters.obtainedLetters = new List<Letter>();
            letters.letterLastPickedUp = "";

            var counters = world.AddComponent<scrDisplayerSwitch>();
            counters.coinDisplayer = hud.GetComponentInChildren<scrCoinDisplayer>();
            counters.cassetteDisplayer = hud.GetComponentInChildren<scrCassetteDisplayer>();
            counters.fishDisplayer = hud.GetComponentInChildren<scrFishDisplayer>();
            counters.bugDisplayer = hud.GetComponentInChildren<scrBugDisplayer>().GetComponent<scrUIhider>();
            counters.keyDisplayer = hud.GetComponentInChildren<scrKeyCounter>().GetComponent<scrUIhider>();
            counters.appleDisplayer = hud.GetComponentInChildren<scrAppleDisplayer>().hider;
            counters.audioOneshot = letters.audioOneshot;
            counters.sndDown = TalkClips("sndHudDown");
        }

        /// <summary>The achievement manager, kept on the SystemMaster with the achievements it watches, and the popup that shows an unlock.</summary>
        public static void Achievements(GameObject system, GameObject canvas)
        {
            static AchievementObject Achievement(string name)
            {
                var achievement = ScriptableObject.CreateInstance<AchievementObject>();
                achievement.name = "ach" + name;
                achievement.icon = TalkSprite("sprAch" + name);
                achievement.nameKey = "ach" + name;
                achievement.descriptionKey = "ach" + name + "Description";
                achievement.flag = "ach" + name;
                return achievement;
            }

            var manager = system.AddComponent<scrAchievementManager>();
            manager.obj_frogFan = Achievement("FrogFan");
            manager.obj_lostAtSea = Achievement("LostAtSea");
            manager.obj_hopelessRomantic = Achievement("HopelessRomantic");
            manager.obj_employeeOfTheMonth = Achievement("EmployeeOfTheMonth");
            manager.obj_bottledUp = Achievement("BottledUp");
            manager.obj_volleyDreams = Achievement("VolleyDreams");
            manager.obj_snailFashionShow = Achievement("SnailFashionShow");

            var go = UI(canvas, "AchievementPopup");
            go.AddComponent<CanvasGroup>();
            var popup = go.AddComponent<AchievementPopup>();
            popup.UIhider = go.AddComponent<scrUIhider>();
            popup.icon = UI(go, "Icon").AddComponent<Image>();
            popup.nameMesh = UI(go, "Name").AddComponent<TextMeshProUGUI>();
            popup.audioSource = go.AddComponent<AudioSource>();
            popup.audioSource.clip = AudioClip.Create("sndAchievement", 44100, 1, 44100, false);
        }

        /// <summary>A trigger box under parent, centred above its foot, that tells whether the player is inside.</summary>
        static TriggerChecker TalkTrigger(GameObject parent, Vector3 size)
        {
            var go = Child(parent, "Trigger");
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            return go.AddComponent<TriggerChecker>();
        }

        /// <summary>
        /// An NPC: its talk zone (a trigger box), its icon, its camera follow point and its voices (one
        /// for each ##voice index), saving flag in the world's misc flags when saveIfTalked.
        /// </summary>
        public static scrTextboxTrigger NPC(string name, Vector3 position, string conversation, string flag = "", int voices = 2)
        {
            var npc = new GameObject(name);
            npc.transform.position = position;
            var zone = npc.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.center = new Vector3(0, 1, 0);
            zone.size = new Vector3(3, 2, 3);
            var trigger = npc.AddComponent<scrTextboxTrigger>();
            trigger.conversation = conversation;
            trigger.saveIfTalked = flag != "";
            trigger.flag = flag;
            trigger.strIcons = new[] { "talk", "quest", "reward" };
            trigger.objIcon = Child(npc, "Icon");
            trigger.objIcon.transform.localPosition = new Vector3(0, 3, 0);
            trigger.objIcon.AddComponent<SpriteRenderer>();
            trigger.objIcon.AddComponent<scrNPCIcon>().sprites = trigger.strIcons.Select(TalkSprite).ToList();
            trigger.myCameraFollowPoint = Child(npc, "CameraFollowPoint");
            trigger.myCameraFollowPoint.transform.localPosition = new Vector3(0, 1.5f, 0);
            trigger.effects = new List<GameObject>();
            trigger.eventEffectZero = new UnityEvent();
            for (int i = 0; i < voices; i++)
            {
                var voice = ScriptableObject.CreateInstance<Voice>();
                voice.name = name + "Voice" + i;
                voice.clips = TalkClips(name + "Voice" + i, 0.05f);
                voice.pitch = 1 + i * 0.5f;
                voice.pitchRandomness = 0.1f;
                trigger.voices.Add(voice);
            }
            return trigger;
        }

        /// <summary>The NPC's animated sprite, with one strip per expression that ##talkanim picks (expression 0 after the talk).</summary>
        public static scrAnimateTextureArray NPCFace(scrTextboxTrigger npc, params string[] expressions)
        {
            var sprite = Child(npc.gameObject, "Sprite");
            sprite.transform.localPosition = new Vector3(0, 1, 0);
            var renderer = sprite.AddComponent<MeshRenderer>();
            var animator = sprite.AddComponent<scrAnimateTextureArray>();
            animator.MeshRenderer = renderer;
            animator.Bank = Bank(npc.name + "SpriteBank", expressions.Select((e, i) => (e, i * 4, i * 4 + 4)).ToArray());
            animator.AnimationStripName = expressions[0];
            npc.usesExpressions = true;
            npc.strExpressions = expressions;
            npc.arrayAnimator = animator;
            return animator;
        }

        /// <summary>A camera point of the NPC (##cam1 is the first added), at position looking at target.</summary>
        public static Transform NPCCamera(scrTextboxTrigger npc, Vector3 position, Vector3 target)
        {
            var points = npc.transform.Find("CameraPoints")?.gameObject ?? Child(npc.gameObject, "CameraPoints");
            var point = Child(points, "CamPoint" + (npc.camPoints.Count + 1));
            point.transform.position = position;
            point.transform.rotation = Quaternion.LookRotation(target - position);
            npc.camPoints.Add(point.transform);
            return point.transform;
        }

        /// <summary>Keeps the NPC's icon at this type, as a new talk, whatever else changes it.</summary>
        public static scrForceNPCIcon NPCForcedIcon(scrTextboxTrigger npc, scrTextboxTrigger.IconType type)
        {
            var force = npc.gameObject.AddComponent<scrForceNPCIcon>();
            force.type = type;
            return force;
        }

        /// <summary>An effect the NPC's conversation spawns with ##fx (its index in the list).</summary>
        public static void NPCEffect(scrTextboxTrigger npc, GameObject effect)
        {
            npc.usesEffects = true;
            npc.effects.Add(effect);
        }

        /// <summary>An effect prefab that sends the activate-object cue with this key.</summary>
        public static GameObject ActivateObjectCue(string key)
            => EngineHost.Prefab("ActivateObjectCue " + key, go => go.AddComponent<scrActivateObjectCue>().key = key);

        /// <summary>An effect prefab that sends the move-up cue.</summary>
        public static GameObject MoveUpCue() => EngineHost.Prefab("MoveUpCue", go => go.AddComponent<scrMoveUpCue>());

        /// <summary>A listener that sets target active when the activate-object cue with this key comes.</summary>
        public static scrActivateObject ActivatedObject(string key, GameObject target)
        {
            var listener = new GameObject("ActivateObject " + key).AddComponent<scrActivateObject>();
            listener.key = key;
            listener.objectToActivate = target;
            return listener;
        }

        /// <summary>An object that rises once the move-up cue comes.</summary>
        public static scrMoveUp MovingUp(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var moveUp = go.AddComponent<scrMoveUp>();
            moveUp.speed = 2;
            return moveUp;
        }

        /// <summary>An envelope holding the letter with this key (from Resources/Collectables/AllLetters).</summary>
        public static scrEnvelope Envelope(Vector3 position, string letter)
        {
            var go = new GameObject("Envelope " + letter);
            go.transform.position = position;
            var envelope = go.AddComponent<scrEnvelope>();
            envelope.myLetter = Resources.Load<Letter>("Collectables/AllLetters/" + letter);
            envelope.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            envelope.quads = Child(go, "Quads");
            envelope.quads.AddComponent<MeshRenderer>();
            envelope.audioOneshot = TalkOneShot();
            envelope.sndNewletter = TalkClips("sndNewletter");
            envelope.cassetteObtainer = CassetteObtainer(letter + "Gift");
            return envelope;
        }

        /// <summary>A coin saved under flag; touching it spawns the coin obtainer.</summary>
        public static scrCoin Coin(Vector3 position, string flag)
        {
            var go = new GameObject("Coin " + flag);
            go.transform.position = position;
            var coin = go.AddComponent<scrCoin>();
            coin.myFlag = flag;
            coin.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            coin.quads = Child(go, "Quads");
            coin.quads.AddComponent<MeshRenderer>();
            coin.coinObtainer = EngineHost.Prefab("CoinObtainer", prefab =>
            {
                prefab.AddComponent<AudioSource>().clip = AudioClip.Create("sndCoinGet", 44100, 1, 44100, false);
                prefab.AddComponent<scrObtainCoin>().txrCoin = new Texture2D(32, 32, TextureFormat.RGBA32, false) { name = "txrCoin" };
            });
            return coin;
        }

        /// <summary>An apple lying still (no launch), taken when the player comes near or touches it.</summary>
        public static scrApple Apple(Vector3 position)
        {
            var go = new GameObject("Apple");
            go.transform.position = position;
            var apple = go.AddComponent<scrApple>();
            apple.usesPhysics = false;
            apple.rb = go.AddComponent<Rigidbody>();
            apple.rb.useGravity = false;
            var col = go.AddComponent<SphereCollider>();
            col.isTrigger = true;
            col.radius = 0.5f;
            apple.col = col;
            apple.quad = Child(go, "Quad");
            apple.rnd = apple.quad.AddComponent<MeshRenderer>();
            apple.particles = go.AddComponent<ParticleSystem>();
            apple.audioSource = go.AddComponent<AudioSource>();
            apple.audioSource.clip = AudioClip.Create("sndApple", 22050, 1, 44100, false);
            apple.audioSourceCollision = go.AddComponent<AudioSource>();
            apple.materials = new List<Material>();
            return apple;
        }

        /// <summary>A bug sitting among the level's bugs; touching it catches it.</summary>
        public static scrBugCatchable Bug(Vector3 position)
        {
            var bugs = GameObject.Find("Bugs") ?? new GameObject("Bugs");
            var go = Child(bugs, "Bug");
            go.transform.position = position;
            var bug = go.AddComponent<scrBugCatchable>();
            bug.functionality = Child(go, "Functionality");
            bug.functionality.AddComponent<MeshRenderer>();
            bug.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            bug.audioClipsObtain = TalkClips("sndBugCatch");
            bug.audioOneShot = TalkOneShot();
            bug.particleEffect = EngineHost.Prefab("BugParticles", p => p.AddComponent<ParticleSystem>());
            bug.noise = go.AddComponent<AudioSource>();
            return bug;
        }

        /// <summary>A butterfly among the level's butterflies, which their manager flies; coming close catches it.</summary>
        public static scrBugButterfly Butterfly(Vector3 position)
        {
            if (GameObject.Find("ButterflyManager") == null) new GameObject("ButterflyManager", typeof(scrButterflyManager));
            var butterflies = GameObject.Find("Butterflies") ?? new GameObject("Butterflies");
            var go = Child(butterflies, "Butterfly");
            go.transform.position = position;
            var butterfly = go.AddComponent<scrBugButterfly>();
            butterfly.flightSpeed = 0.2f;
            butterfly.flightRage = 0.05f;
            butterfly.functionality = Child(go, "Functionality");
            butterfly.functionality.AddComponent<MeshRenderer>();
            butterfly.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            butterfly.audioClipsObtain = TalkClips("sndBugCatch");
            butterfly.audioOneShot = TalkOneShot();
            butterfly.particleEffect = EngineHost.Prefab("BugParticles", p => p.AddComponent<ParticleSystem>());
            return butterfly;
        }

        /// <summary>A note that queues its notification (text key) on the HUD once waitFor seconds have passed.</summary>
        public static scrAddNote Note(string key, float waitFor, bool timed, float duration = 10)
        {
            var note = ScriptableObject.CreateInstance<Notification>();
            note.name = "not" + key;
            note.key = key;
            note.avatar = TalkSprite("spr" + key);
            note.sound = AudioClip.Create("snd" + key, 22050, 1, 44100, false);
            note.timed = timed;
            note.duration = duration;
            var adder = new GameObject("AddNote " + key).AddComponent<scrAddNote>();
            adder.note = note;
            adder.waitFor = waitFor;
            return adder;
        }

        /// <summary>A cassette; its object's name is its flag.</summary>
        public static scrCassette Cassette(Vector3 position, string flag)
        {
            var go = new GameObject(flag);
            go.transform.position = position;
            var cassette = go.AddComponent<scrCassette>();
            cassette.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            cassette.quads = Child(go, "Quads");
            cassette.quads.AddComponent<MeshRenderer>();
            cassette.cassetteObtainer = CassetteObtainer(null);
            return cassette;
        }

        /// <summary>
        /// The prefab spawned when a cassette is taken: it holds the player and saves the cassette. A
        /// cassette hands it its flag; an envelope's gift obtainer holds its own.
        /// </summary>
        static GameObject CassetteObtainer(string flag) => EngineHost.Prefab("CassetteObtainer", prefab =>
        {
            prefab.AddComponent<AudioSource>().clip = AudioClip.Create("sndCassetteGet", 44100, 1, 44100, false);
            var obtainer = prefab.AddComponent<scrObtainCassette>();
            obtainer.txrCassette = new Texture2D(32, 32, TextureFormat.RGBA32, false) { name = "txrCassette" };
            obtainer.flag = flag;
        });
    }
}

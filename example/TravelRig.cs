using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>How many dots the train map shows: map index i stands for level i + 1.</summary>
        const int TrainMapDots = 7;

        /// <summary>
        /// The map at a level's train stop: the trigger in front of the train that opens it, and its
        /// screen (one dot and one "new" icon per level, the collectible counts, the level's title)
        /// with its sounds.
        /// </summary>
        public static scrTrainMap TrainMap(Vector3 position)
        {
            var go = TravelTrigger("TrainMap", position, new Vector3(3, 3, 2));
            var map = go.AddComponent<scrTrainMap>();
            map.trigger = go.GetComponent<TriggerChecker>();

            var screen = UI(null, "TrainMapScreen");
            screen.AddComponent<Canvas>();
            screen.AddComponent<CanvasGroup>();
            map.mapHider = screen.AddComponent<scrUIhider>();
            map.levelDots = new List<GameObject>();
            map.levelNewIcons = new List<GameObject>();
            for (int i = 0; i < TrainMapDots; i++)
            {
                var dot = UI(screen, "Dot" + (i + 1));
                dot.AddComponent<Image>();
                map.levelDots.Add(dot);
                var icon = UI(dot, "NewIcon");
                icon.AddComponent<Image>();
                map.levelNewIcons.Add(icon);
                map.levelTitleKeys.Add(levelData.sceneNames[i + 1]);
            }
            map.coinsTextmesh = UI(screen, "Coins").AddComponent<TextMeshProUGUI>();
            map.cassetesTextmesh = UI(screen, "Cassettes").AddComponent<TextMeshProUGUI>();
            map.bugsTextmesh = UI(screen, "Bugs").AddComponent<TextMeshProUGUI>();
            map.keyTextmesh = UI(screen, "Keys").AddComponent<TextMeshProUGUI>();
            map.lettersTextmesh = UI(screen, "Letters").AddComponent<TextMeshProUGUI>();
            map.levelTitleTextmesh = UI(screen, "Title").AddComponent<TextMeshProUGUI>();

            map.audioSource = go.AddComponent<AudioSource>();
            map.sndOpen = TravelClip("sndMapOpen", 0.3f);
            map.sndClose = TravelClip("sndMapClose", 0.3f);
            map.sndSelect = TravelClip("sndMapSelect", 0.1f);
            map.sndConfirm = TravelClip("sndMapConfirm", 0.5f);
            return map;
        }

        /// <summary>
        /// The train ride between levels: the HUD, Niko sitting at the window, the phone call's
        /// conversation trigger and the music that fades as the train leaves. Without a nextLevel
        /// (scene 25) the manager takes the map's goal (SystemMaster.mapSceneGoal); with one (a
        /// kiosk's ride) the phone call comes first. The ride lasts about animationDuration seconds
        /// before the train leaves.
        /// </summary>
        public static scrInsideTrainManager InsideTrain(float animationDuration = 1f, int? nextLevel = null)
        {
            var hud = Hud();
            var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraObject.AddComponent<Camera>();
            // The phone call's trigger turns it.
            cameraObject.AddComponent<PlayerCamera>();

            var train = new GameObject("InsideTrainManager");
            var manager = train.AddComponent<scrInsideTrainManager>();
            manager.loadMapGoal = nextLevel == null;
            manager.nextLevel = nextLevel ?? manager.nextLevel;
            manager.animationDuration = animationDuration;
            manager.textKey = "trainPhoneCall";
            manager.textbox = hud.GetComponentInChildren<scrTextbox>();

            manager.txrNikoSit = new Texture { name = "NikoSit" };
            manager.txrNikoLookThroughWindow = new Texture { name = "NikoLookThroughWindow" };
            manager.txrNikoLookAtPhone = new Texture { name = "NikoLookAtPhone" };
            manager.txrNikoListenToPhone = new Texture { name = "NikoListenToPhone" };
            var strips = new List<string> { "NikoSit", "NikoLookThroughWindow", "NikoLookAtPhone", "NikoListenToPhone" };
            var bank = Bank("NikoTrainBank", strips.Select((n, i) => (n, i * 4, i * 4 + 4)).ToArray());
            bank.Material.SetTexture("_Texture", bank.Texture);
            var niko = Child(train, "NikoSitting");
            var renderer = niko.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = bank.Material;
            manager.NikoAnimations = niko.AddComponent<scrAnimateTextureStrip>();
            var array = niko.AddComponent<scrAnimateTextureArray>();
            array.Bank = bank;
            array.MeshRenderer = renderer;

            manager.textboxTrigger = NPC("Phone", Vector3.zero, manager.textKey, "", 1);
            manager.textboxTrigger.transform.SetParent(train.transform, false);

            var music = new GameObject("TrainMusic");
            music.AddComponent<AudioSource>().clip = TravelClip("musTrain", 60f);
            manager.fadeOutMusic = music.AddComponent<scrFadeOutMusic>();
            return manager;
        }

        /// <summary>
        /// A kiosk that sells the level after buyableLevel (the kiosk and its purchase both add one): a
        /// clerk for each state (short of coins, can buy, bought) with their conversations, the price
        /// sign, and the elevator it fixes. The buying clerk's conversation spawns the purchase, which
        /// unlocks the level, takes the coins and boards the train.
        /// </summary>
        public static scrKioskManager Kiosk(Vector3 position, int buyableLevel)
        {
            var go = new GameObject("Kiosk");
            go.transform.position = position;
            var kiosk = go.AddComponent<scrKioskManager>();
            kiosk.buyableLevel = buyableLevel;
            kiosk.NPCnomoney = KioskClerk(go, "ClerkNoMoney", "kioskNoMoney").gameObject;
            var seller = KioskClerk(go, "ClerkBuy", "kioskBuy");
            seller.usesEffects = true;
            seller.effects.Add(EngineHost.Prefab("ObtainNewLevel", prefab =>
            {
                var purchase = prefab.AddComponent<scrObtainNewLevel>();
                purchase.buyableLevel = buyableLevel;
                purchase.insideTrainScene = buyableLevel + 1;
            }));
            kiosk.NPCbuy = seller.gameObject;
            kiosk.NPCbought = KioskClerk(go, "ClerkBought", "kioskBought").gameObject;
            var sign = Child(go, "PriceSign");
            sign.transform.localPosition = new Vector3(0, 3, 0);
            kiosk.textMesh = sign.AddComponent<TextMeshPro>();
            kiosk.brokenElevator = Child(go, "BrokenElevator");
            kiosk.fixedElevator = Child(go, "FixedElevator");
            kiosk.noteEnough = KioskNote("kioskNoteEnough");
            kiosk.noteAlmost = KioskNote("kioskNoteAlmost");
            return kiosk;
        }

        static Notification KioskNote(string key)
        {
            var note = ScriptableObject.CreateInstance<Notification>();
            note.name = key;
            note.key = key;
            note.avatar = new Sprite { name = "sprClerk" };
            note.sound = TravelClip("sndNotification", 0.5f);
            return note;
        }

        static scrTextboxTrigger KioskClerk(GameObject kiosk, string name, string conversation)
        {
            var clerk = NPC(name, Vector3.zero, conversation, "", 1);
            clerk.transform.SetParent(kiosk.transform, false);
            return clerk;
        }

        /// <summary>
        /// The ending: the camera zone the player walks into at the end, the logo it fades in and the
        /// credits rolling beside it, and the waypoint it points at. Once the credits have run out and
        /// the logo has faded again, it takes the train to nextLevel.
        /// </summary>
        public static scrEndingScreen EndingScreen(Vector3 position, int nextLevel)
        {
            var go = new GameObject("EndingScreen");
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6, 3, 4);
            var area = go.AddComponent<scrPassiveCameraArea>();
            area.requestedAngleTransform = Child(go, "EndingView").transform;
            area.requestedAngleTransform.localPosition = new Vector3(0, 5, -10);
            area.requestedAngleTransform.eulerAngles = new Vector3(15, 0, 0);
            area.requestedDistance = 12;
            area.blockInput = true;
            area.locked = true;

            var ending = go.AddComponent<scrEndingScreen>();
            ending.cameraArea = area;
            ending.nextLevel = nextLevel;
            ending.durationLogoShow = 2f;
            ending.waypointEnd = Child(go, "WaypointEnd").transform;

            var screen = UI(null, "EndingCanvas");
            screen.AddComponent<Canvas>();
            ending.endingGroup = UI(screen, "EndingLogo").AddComponent<CanvasGroup>();
            ending.endingGroup.alpha = 0;
            ending.endingGroup.gameObject.AddComponent<Image>();
            ending.credits = Credits(screen, 100f, 400f);
            return ending;
        }

        /// <summary>The credits' text, rolling up under parent at speed until rollLength, looping until told to stop.</summary>
        public static scrCredits Credits(GameObject parent, float speed, float rollLength)
        {
            var go = UI(parent, "Credits");
            go.AddComponent<TextMeshProUGUI>().text = "Thank you for playing!";
            var credits = go.AddComponent<scrCredits>();
            credits.speed = speed;
            credits.rollLength = rollLength;
            return credits;
        }

        /// <summary>A barrier that stands until the level with this index is unlocked.</summary>
        public static scrCheckForLevelUnlock LevelBarrier(Vector3 position, int level)
        {
            var go = new GameObject("Barrier" + level);
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(4, 3, 1);
            go.AddComponent<MeshRenderer>();
            var barrier = go.AddComponent<scrCheckForLevelUnlock>();
            barrier.level = level;
            return barrier;
        }

        /// <summary>Objects that a wave brings (turnsOn) or takes away: they start the other way and switch once the save holds the wave.</summary>
        public static scrWaveCheck WaveContent(scrWaveCheck.Waves wave, bool turnsOn, params string[] names)
        {
            var go = new GameObject("Wave" + ((int)wave + 1) + (turnsOn ? "Content" : "Leftovers"));
            var check = go.AddComponent<scrWaveCheck>();
            check.wave = wave;
            check.turnsOn = turnsOn;
            check.affectedObjects = new List<GameObject>();
            foreach (var name in names) check.affectedObjects.Add(Child(go, name));
            return check;
        }

        /// <summary>Someone whose news ("waveNews") spawns the object that starts a wave.</summary>
        public static scrTextboxTrigger WaveAnnouncer(Vector3 position, scrTriggerWave.Waves wave)
        {
            var npc = NPC("Conductor", position, "waveNews", "", 1);
            npc.usesEffects = true;
            npc.effects.Add(EngineHost.Prefab("TriggerWave", prefab => prefab.AddComponent<scrTriggerWave>().wave = wave));
            return npc;
        }

        /// <summary>A screen that waits for Action, then fades to white with its music and loads scene.</summary>
        public static scrPressToNextScene PressToNextScene(string scene)
        {
            var canvas = UI(null, "PressToContinue");
            canvas.AddComponent<Canvas>();
            var press = canvas.AddComponent<scrPressToNextScene>();
            press.scene = scene;
            press.fadeImage = UI(canvas, "Fade").AddComponent<Image>();
            press.audio = canvas.AddComponent<AudioSource>();
            press.audio.clip = TravelClip("musTitle", 60f);
            return press;
        }

        /// <summary>The developer's scene switcher, with its Next and Back buttons.</summary>
        public static SceneLoader SceneSwitcher() => new GameObject("SceneLoader").AddComponent<SceneLoader>();

        /// <summary>
        /// The cassette buyer: an NPC who trades price cassettes for a coin and dances for it. Its three
        /// faces (can't buy, can buy, bought) each hold a talker; the buying talk's effect calls
        /// buyCassette. The dance plays its own music, zooms the camera on the beat and ends with the
        /// coin obtainer saving myFlag.
        /// </summary>
        public static scrCassetteBuyer CassetteBuyer(Vector3 position, int price)
        {
            var go = new GameObject("CassetteBuyer");
            go.transform.position = position;
            var zone = go.AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.center = new Vector3(0, 1.5f, 0);
            zone.size = new Vector3(8, 3, 8);
            go.AddComponent<TriggerChecker>();
            var buyer = go.AddComponent<scrCassetteBuyer>();
            buyer.price = price;
            buyer.myFlag = "CassetteCoin";
            buyer.coinObtainer = CoinObtainer();

            buyer.parentNotBought = Child(go, "NotBought");
            buyer.NPCNotBought = BuyerFace(buyer.parentNotBought, "cassetteBuyerBuy");
            buyer.NPCNotBought.usesEffects = true;
            buyer.NPCNotBought.effects.Add(EngineHost.Prefab("DanceSparkles", prefab => prefab.AddComponent<ParticleSystem>()));
            buyer.NPCNotBought.eventEffectZero.AddListener(buyer.buyCassette);
            buyer.parentCantBuy = Child(go, "CantBuy");
            BuyerFace(buyer.parentCantBuy, "cassetteBuyerCantBuy");
            buyer.parentBought = Child(go, "Bought");
            BuyerFace(buyer.parentBought, "cassetteBuyerThanks");

            var body = Child(go, "Body");
            body.transform.localPosition = new Vector3(0, 1, 0);
            buyer.NPCSquisher = body.AddComponent<Squisher>();
            buyer.NPCSquisher.superSquishAnimation = AnimationCurve.EaseInOut(0, 0, 1, 1);
            buyer.NPCSquisher.customAnimation = AnimationCurve.EaseInOut(0, 0, 1, 1);
            var sprite = Child(body, "Sprite");
            var strips = new List<string> { "MitchIdle", "MitchDance1", "MitchDance2", "MitchDance3", "MitchEndPose" };
            var bank = Bank("MitchBank", strips.Select((n, i) => (n, i * 2, i * 2 + 2)).ToArray());
            bank.Material.SetTexture("_Texture", bank.Texture);
            sprite.AddComponent<MeshRenderer>().sharedMaterial = bank.Material;
            buyer.NPCAnimator = sprite.AddComponent<scrAnimateTextureStrip>();
            buyer.NPCArrayAnimator = sprite.AddComponent<scrAnimateTextureArray>();
            buyer.NPCArrayAnimator.Bank = bank;
            buyer.NPCArrayAnimator.AnimationStripName = "MitchIdle";
            buyer.strIdle = "MitchIdle";
            buyer.strsDance = new[] { "MitchDance1", "MitchDance2", "MitchDance3" };
            buyer.strEndPose = "MitchEndPose";
            buyer.NPCCameraFollow = Child(go, "DanceCamera").transform;
            buyer.NPCCameraFollow.localPosition = new Vector3(0, 1.5f, 0);
            buyer.camFOVAnimation = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            buyer.danceMusic = go.AddComponent<AudioSource>();
            buyer.danceMusic.clip = TravelClip("musDance", 7f);
            return buyer;
        }

        static scrTextboxTrigger BuyerFace(GameObject parent, string conversation)
        {
            var npc = NPC("Mitch", Vector3.zero, conversation, "", 1);
            npc.transform.SetParent(parent.transform, false);
            return npc;
        }

        /// <summary>The cassettes a level's jukebox knows, by flag "cassette1" to "cassette3", each with its song.</summary>
        public static List<Cassette> JukeboxCassettes(float songSeconds)
        {
            var list = new List<Cassette>();
            for (int i = 1; i <= 3; i++)
            {
                var cassette = ScriptableObject.CreateInstance<Cassette>();
                cassette.name = "casSong" + i;
                cassette.flag = "cassette" + i;
                cassette.titleEn = "Song " + i;
                cassette.artistEn = "Band " + i;
                cassette.clip = TravelClip("musSong" + i, songSeconds);
                list.Add(cassette);
            }
            return list;
        }

        /// <summary>
        /// A jukebox that plays the world's collected cassettes one after another: its listening zone
        /// (showing the song's title on the cassette counter) and its body, which skips to the next
        /// song when the player bumps into it.
        /// </summary>
        public static scrJukebox Jukebox(Vector3 position, List<Cassette> cassettes)
        {
            var go = new GameObject("Jukebox");
            go.transform.position = position;
            go.AddComponent<AudioSource>();
            var jukebox = go.AddComponent<scrJukebox>();
            jukebox.myCassettes = new List<Cassette>();
            jukebox.allCassettes = cassettes;
            jukebox.flags = new List<string>();
            foreach (var cassette in cassettes) jukebox.flags.Add(cassette.flag);

            var zone = Child(go, "ListeningZone");
            var box = zone.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0, 1.5f, 0);
            box.size = new Vector3(8, 3, 8);
            jukebox.trigger = zone.AddComponent<TriggerChecker>();

            var body = Child(go, "Body");
            var bump = body.AddComponent<BoxCollider>();
            bump.isTrigger = true;
            bump.center = new Vector3(0, 1, 0);
            bump.size = new Vector3(2, 2, 2);
            body.AddComponent<AudioSource>().clip = TravelClip("sndJukeboxBump", 0.3f);
            jukebox.hopper = body.AddComponent<scrHopOnBump>();
            return jukebox;
        }

        /// <summary>
        /// Someone whose talk ("cutsceneTalk") starts a little cutscene: its effect mutes the music
        /// through the mixer while it lives, and goes away a second after the talk.
        /// </summary>
        public static scrTextboxTrigger CutsceneTalker(Vector3 position)
        {
            var npc = NPC("Narrator", position, "cutsceneTalk", "", 1);
            npc.usesEffects = true;
            npc.effects.Add(EngineHost.Prefab("Cutscene", prefab =>
            {
                prefab.AddComponent<scrStopMusic>();
                prefab.AddComponent<scrDieAfterTextbox>().duration = 1;
            }));
            return npc;
        }

        /// <summary>An object with a trigger box and the checker that notes the player in it.</summary>
        static GameObject TravelTrigger(string name, Vector3 position, Vector3 size)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            go.AddComponent<TriggerChecker>();
            return go;
        }

        static AudioClip TravelClip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }
}

using System.Collections.Generic;
using System.Linq;
using KinematicCharacterController.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The minigames as a level scene holds them: the volleyball court with its opponent and
    /// scoreboard, the fishing pond with its fisher, the hamster ball course with its seeds, the
    /// bug challenge, the flower puzzle with its pots, seeds and shovel, and the arcade.
    /// </summary>
    public static partial class Scenes
    {
        static List<AudioClip> MiniClips(string name) => new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false) };

        static AudioSource MiniAudio(GameObject go, string clip)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = AudioClip.Create(clip, 44100, 1, 44100, false);
            return source;
        }

        static GameObject MiniOneShot() => EngineHost.Prefab("AudioOneShot", go => { go.AddComponent<AudioSource>(); go.AddComponent<scrAudioOneShot>(); });

        static GameObject MiniParticles(string name) => EngineHost.Prefab(name, go => go.AddComponent<ParticleSystem>());

        /// <summary>A sprite strip of frames of 64 pixels: a texture of the given frame count.</summary>
        static Texture2D MiniStrip(string name, int frames = 2) => new Texture2D(64 * frames, 64, TextureFormat.RGBA32, false) { name = name };

        /// <summary>A quad whose material shows texture under "_Texture".</summary>
        static MeshRenderer MiniQuad(GameObject parent, string name, Texture texture)
        {
            var go = Child(parent, name);
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(scrAnimateTextureStrip.BaseMaterial.shader) { name = "mtr" + name };
            renderer.sharedMaterial.SetTexture("_Texture", texture);
            return renderer;
        }

        /// <summary>A water splash: its rising parts, its ripple, drips and sound.</summary>
        static scrSplashAnimator MiniSplash(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<AudioSource>();
            var splash = go.AddComponent<scrSplashAnimator>();
            splash.splashIn = Child(go, "SplashIn");
            splash.splashIn.AddComponent<MeshRenderer>();
            splash.splashOut = Child(go, "SplashOut");
            splash.splashOut.AddComponent<MeshRenderer>();
            splash.ripple = Child(go, "Ripple");
            splash.ripple.AddComponent<MeshRenderer>();
            splash.drips = Child(go, "Drips").AddComponent<ParticleSystem>();
            splash.audioClips = MiniClips("splash");
            return splash;
        }

        /// <summary>A pool of splashes handed out in turn, found by its tag (as the level's splash pools are).</summary>
        static scrInstantiable MiniSplashPool(string tag, int count)
        {
            var pool = new GameObject(tag) { tag = tag };
            var instantiable = pool.AddComponent<scrInstantiable>();
            instantiable.instances = new List<GameObject>();
            for (int i = 0; i < count; i++)
            {
                instantiable.instances.Add(MiniSplash(pool, tag + " " + i).gameObject);
            }
            return instantiable;
        }

        /// <summary>
        /// The volleyball court: the ball rests at ball until the player first hits it; it then flies
        /// to the opponent (the child named "opponent" of the NPC at opponent) and back to a point on
        /// the player's court around ball. The scoreboard shows the pass and the highscore, two digits
        /// each; reaching passWinAmount passes wins the NPC's coin.
        /// </summary>
        public static scrVolleyball Volleyball(Vector3 ball, Vector3 opponent, int passWinAmount)
        {
            var go = new GameObject("Volleyball");
            go.transform.position = ball;
            var sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 0.75f;
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            MiniAudio(go, "sndVolleyWin");
            var volley = go.AddComponent<scrVolleyball>();
            volley.passWinAmount = passWinAmount;
            volley.passDuration = 1f;
            volley.verticalCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            volley.horizontalCurve = AnimationCurve.Linear(0, 0, 1, 1);
            volley.audioOneShot = MiniOneShot();
            volley.audioClips = MiniClips("sndVolleyHit");
            volley.audioClipsCrash = MiniClips("sndVolleyCrash");
            volley.soundCount = MiniAudio(Child(go, "Count"), "sndVolleyCount");
            volley.shadowForScaling = Child(go, "Shadow");

            var npc = NPC("VolleyOpponent", opponent, "volleyQuest");
            volley.textboxTrigger = npc;
            volley.convWin = "volleyWin";
            volley.convWon = "volleyWon";
            volley.coinObtainer = CoinObtainer();
            volley.opponent = Child(npc.gameObject, "opponent");
            volley.opponent.transform.localPosition = new Vector3(0, 2.5f, 0);
            var reach = volley.opponent.AddComponent<SphereCollider>();
            reach.isTrigger = true;
            reach.radius = 0.75f;
            volley.txrIdle = MiniStrip("txrVolleyIdle");
            volley.txrJump = MiniStrip("txrVolleyJump");
            volley.txrWow = MiniStrip("txrVolleyWow");
            volley.opponentImage = MiniQuad(npc.gameObject, "Image", volley.txrIdle).gameObject;
            volley.opponentAnimator = volley.opponentImage.AddComponent<scrAnimateTextureStrip>();
            volley.hopper = volley.opponentImage.AddComponent<scrHopOnBump>();
            volley.note = ScriptableObject.CreateInstance<Notification>();
            volley.note.name = "notVolley";
            volley.note.key = "volleyNote";

            var court = new GameObject("PlayerCourt");
            court.transform.position = ball;
            volley.playerCourt = court.transform;
            volley.playerCourtWidth = 0.5f;
            volley.playerCourtLenght = 0.5f;

            var board = new GameObject("Scoreboard");
            board.transform.position = ball + new Vector3(6, 3, 0);
            volley.highscoreText = Child(board, "HighscoreLeft").AddComponent<TextMeshPro>();
            volley.highscoreTextRight = Child(board, "HighscoreRight").AddComponent<TextMeshPro>();
            volley.scoreText = Child(board, "ScoreLeft").AddComponent<TextMeshPro>();
            volley.scoreTextRight = Child(board, "ScoreRight").AddComponent<TextMeshPro>();
            volley.scoreboardConfetti = board.AddComponent<ParticleSystem>();
            volley.scoreboardAudioSource = MiniAudio(board, "sndScoreboard");
            volley.scoreboardHopper = Child(board, "Board").AddComponent<scrHopOnBump>();
            return volley;
        }

        /// <summary>
        /// The bug challenge: the quest NPC asks for requested bugs and shows the bug counter while
        /// it talks; once the world holds that many, the reward NPC stands in its place. The bugs to
        /// catch sit at the given positions, siblings under one parent as their save slots are.
        /// </summary>
        public static scrBugCatchingMaster BugChallenge(Vector3 npc, int requested, params Vector3[] bugs)
        {
            var go = new GameObject("BugCatchingMaster");
            var master = go.AddComponent<scrBugCatchingMaster>();
            master.bugRequestedAmount = requested;
            master.NPCQuestTrigger = NPC("BugQuest", npc, "bugQuest");
            master.NPCQuest = master.NPCQuestTrigger.gameObject;
            master.NPCReward = NPC("BugReward", npc, "bugReward").gameObject;

            var parent = new GameObject("Bugs");
            for (int i = 0; i < bugs.Length; i++)
            {
                var bug = Child(parent, "Bug" + i);
                bug.transform.position = bugs[i];
                var catchable = bug.AddComponent<scrBugCatchable>();
                catchable.functionality = Child(bug, "Functionality");
                catchable.functionality.AddComponent<MeshRenderer>();
                catchable.trigger = QuestTrigger(catchable.functionality, "Trigger", bugs[i], new Vector3(1.5f, 2, 1.5f));
                catchable.audioClipsObtain = MiniClips("sndBugObtain");
                catchable.audioOneShot = MiniOneShot();
                catchable.particleEffect = MiniParticles("BugParticles");
                catchable.noise = MiniAudio(bug, "sndBugNoise");
            }
            return master;
        }

        /// <summary>A carriable object: its model (the first child), hidden while carried, and the trigger that picks it up.</summary>
        static scrCarrable MiniCarrable(GameObject parent, string name, Vector3 position)
        {
            var go = Child(parent, name);
            go.transform.position = position;
            Child(go, "Model").AddComponent<MeshRenderer>();
            var carrable = go.AddComponent<scrCarrable>();
            carrable.trigger = QuestTrigger(go, "Trigger", position, new Vector3(1.5f, 2, 1.5f));
            carrable.txrOnBack = new List<Texture> { MiniStrip("txr" + name + "Front"), MiniStrip("txr" + name + "Back") };
            carrable.txrDisgard = MiniStrip("txr" + name + "Disgard", 1);
            carrable.disgardPrefab = EngineHost.Prefab("Disgard", quad =>
            {
                var renderer = quad.AddComponent<MeshRenderer>();
                renderer.sharedMaterial = new Material(scrAnimateTextureStrip.BaseMaterial.shader) { name = "mtrDisgard" };
            });
            carrable.SmokeParticle = MiniParticles("SmokeParticle");
            carrable.audioOneshot = MiniOneShot();
            carrable.sndGrab = MiniClips("sndGrab");
            carrable.sndPutdown = MiniClips("sndPutdown");
            return carrable;
        }

        /// <summary>
        /// The flower puzzles of a level and the NPC who asks for them: each puzzle is a grid (its
        /// object's name is its save flag) with one pot at each of potCells and one red seed at each of
        /// seedCells (cells in the grid's whole units, from origin), and a shovel at its side that
        /// empties every pot. It lends no extra pots. A seed carried onto a cell plants there when the player lands.
        /// </summary>
        public static scrFlowerPuzzleMaster FlowerPuzzle(Vector3 origin, Vector3 npc, Vector3[] potCells, Vector3[] seedCells)
        {
            var master = new GameObject("FlowerPuzzleMaster").AddComponent<scrFlowerPuzzleMaster>();
            master.NPCTrigger = NPC("FlowerQuest", npc, "flowerQuest");
            master.NPCQuest = master.NPCTrigger.gameObject;
            master.NPCReward = NPC("FlowerReward", npc, "flowerReward").gameObject;
            master.PuzzleParent = Child(master.gameObject, "Puzzles").transform;

            var go = Child(master.PuzzleParent.gameObject, "flowerPuzzle1");
            go.transform.position = origin;
            var area = go.AddComponent<BoxCollider>();
            area.isTrigger = true;
            area.center = new Vector3(0, 2, 0);
            area.size = new Vector3(30, 4, 30);
            go.AddComponent<TriggerChecker>();
            var puzzle = go.AddComponent<scrFlowerPuzzle>();
            puzzle.audioOneshot = MiniOneShot();
            puzzle.sndComplete = MiniClips("sndPuzzleComplete");

            var tulips = new[] { "txrTulipsRed", "txrTulipsBlue", "txrTulipsYellow", "txrTulipsWhite" };
            var bank = Bank("TulipBank", tulips.Select((n, i) => (n, i * 2, i * 2 + 2)).ToArray());
            Material Colour(string name) => new Material(scrAnimateTextureStrip.BaseMaterial.shader) { name = name };
            puzzle.pots = Child(go, "Pots").transform;
            for (int i = 0; i < potCells.Length; i++)
            {
                var potObject = Child(puzzle.pots.gameObject, "Pot" + i);
                potObject.transform.position = origin + potCells[i];
                var box = potObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = new Vector3(0, 0.5f, 0);
                box.size = new Vector3(0.8f, 1, 0.8f);
                var flower = Child(potObject, "Flower");
                flower.transform.localPosition = new Vector3(0, 1, 0);
                var flowerRenderer = flower.AddComponent<MeshRenderer>();
                flowerRenderer.enabled = false;
                flower.AddComponent<scrAnimateTextureArray>().Bank = bank;
                var pot = potObject.AddComponent<scrPot>();
                pot.rndFlower = flowerRenderer;
                pot.objFlower = flower;
                pot.particles = potObject.AddComponent<ParticleSystem>();
                pot.rndParticles = potObject.AddComponent<ParticleSystemRenderer>();
                pot.mtrRed = Colour("mtrRed"); pot.mtrBlue = Colour("mtrBlue"); pot.mtrYellow = Colour("mtrYellow"); pot.mtrWhite = Colour("mtrWhite"); pot.mtrEmpty = Colour("mtrEmpty");
                pot.mtrPRed = Colour("mtrPRed"); pot.mtrPBlue = Colour("mtrPBlue"); pot.mtrPYellow = Colour("mtrPYellow"); pot.mtrPWhite = Colour("mtrPWhite"); pot.mtrPEmpty = Colour("mtrPEmpty");
                pot.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.2f), new Keyframe(1, 1));
            }

            var planter = EngineHost.Prefab("SeedPlanterRed", prefab =>
            {
                prefab.tag = "flowerPlanter";
                var box = prefab.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.center = new Vector3(0, 0.25f, 0);
                box.size = new Vector3(0.5f, 0.5f, 0.5f);
                var body = prefab.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.useGravity = false;
                prefab.AddComponent<scrFlowerPlanter>().state = scrPot.States.red;
            });
            puzzle.seeds = Child(go, "Seeds").transform;
            for (int i = 0; i < seedCells.Length; i++)
            {
                var seed = MiniCarrable(puzzle.seeds.gameObject, "SeedRed" + i, origin + seedCells[i]).gameObject.AddComponent<scrFlowerSeed>();
                seed.SeedPlanter = planter;
                seed.sndDropSeed = MiniClips("sndDropSeed");
                seed.sndPlantSeed = MiniClips("sndPlantSeed");
            }

            puzzle.shovel = MiniCarrable(go, "Shovel", origin + new Vector3(-4, 0, 0));
            puzzle.extraPotParent = Child(go, "ExtraPots").transform;
            puzzle.newPotParent = Child(go, "NewPots").transform;
            puzzle.extraPotShadow = Child(go, "ExtraPotShadow");
            return master;
        }

        /// <summary>The player's blob shadow, a child of the player that the minigames hide and move.</summary>
        static GameObject MiniPlayerShadow()
        {
            var player = GameObject.FindGameObjectWithTag("CharacterController");
            var shadow = player.transform.Find("Shadow");
            if (shadow != null) return shadow.gameObject;
            var go = Child(player, "Shadow");
            go.transform.localPosition = new Vector3(0, 0.05f, 0);
            go.AddComponent<MeshRenderer>();
            return go;
        }

        /// <summary>
        /// The hamster ball course: the waiting ball at start (a player diving into its trigger gets
        /// in), the rolling ball with its ground check and sounds, the course's walls and obstacles,
        /// a pond of water 1 deep across the course pondAhead in front of the start, sunflower seeds
        /// at the given positions with one HUD icon each, and the quest NPC at npc whom the reward
        /// NPC replaces once every seed is taken. Getting out puts the player at exit.
        /// </summary>
        public static scrHamsterballMaster HamsterballCourse(Vector3 start, float pondAhead, Vector3 npc, Vector3 exit, params Vector3[] seeds)
        {
            MiniSplashPool("instancesSplashesBig", 2);
            var go = new GameObject("HamsterballMaster");
            MiniAudio(go, "musHamsterball");
            var master = go.AddComponent<scrHamsterballMaster>();
            master.hamsterballStart = Child(go, "HamsterballStart");
            master.hamsterballStart.transform.position = start;
            Child(master.hamsterballStart, "Model").AddComponent<MeshRenderer>();
            master.hamsterballStartTrigger = QuestTrigger(master.hamsterballStart, "Trigger", start + new Vector3(0, -2, 0), new Vector3(5, 4, 5));
            master.walls = Child(go, "Walls");
            master.obstacles = Child(go, "Obstacles");

            var ball = Child(go, "hamsterball");
            ball.tag = "Hamsterball";
            ball.transform.position = start;
            ball.transform.localScale = new Vector3(4, 4, 4);
            ball.AddComponent<SphereCollider>().radius = 0.5f;
            ball.AddComponent<Rigidbody>();
            MiniAudio(ball, "sndHamsterballRoll");
            master.hamsterball = ball;
            master.visuals = Child(ball, "Visuals");
            master.bottom = Child(master.visuals, "Bottom").AddComponent<scrHamsterJumpCheck>();
            master.bottom.transform.localPosition = new Vector3(0, -0.5f, 0);
            var bottomBox = master.bottom.gameObject.AddComponent<BoxCollider>();
            bottomBox.isTrigger = true;
            bottomBox.size = new Vector3(0.25f, 0.1f, 0.25f);
            master.ballVisual = Child(master.visuals, "Ball");
            master.ballVisual.AddComponent<MeshRenderer>();
            master.nikoInBall = Child(go, "RiderInBall");
            master.nikoInBall.AddComponent<MeshRenderer>();
            master.jumpAnimation = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
            var pond = Water(start + new Vector3(0, -2, pondAhead), new Vector3(12, 2, 4));
            var waterSurface = pond.waterSurface.gameObject;
            master.waterSurface = waterSurface.transform;
            var sound = ball.AddComponent<scrHamsterBallSound>();
            sound.splash = MiniParticles("HamsterballSplash");
            sound.audioOneShot = MiniOneShot();
            sound.audioClipsBoing = MiniClips("sndHamsterballBoing");
            sound.audioClipsJump = MiniClips("sndHamsterballJump");
            sound.audioClipsShoot = MiniClips("sndHamsterballShoot");
            sound.audioShots = new List<GameObject>();
            sound.waterSurface = waterSurface;
            sound.audioSourceWater = MiniAudio(Child(ball, "Water"), "sndHamsterballWater");
            sound.waterParticle = Child(ball, "WaterParticles").AddComponent<ParticleSystem>();
            master.soundMaster = sound;
            master.soundPreShoot = MiniAudio(ball, "sndHamsterballPreShoot");
            master.hamsterballFollow = Child(go, "HamsterballFollow");

            master.sunflowerSeedsParent = Child(go, "SunflowerSeeds");
            master.seedDisplayer = UI(Object.FindObjectOfType<Canvas>().gameObject, "SeedDisplayer").AddComponent<scrUIhider>();
            master.seedUIParent = UI(master.seedDisplayer.gameObject, "Icons").transform;
            for (int i = 0; i < seeds.Length; i++)
            {
                var seedObject = Child(master.sunflowerSeedsParent, "sunflowerSeed" + i);
                seedObject.transform.position = seeds[i];
                var box = seedObject.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1.5f, 1.5f, 1.5f);
                var seed = seedObject.AddComponent<scrSunflowerSeed>();
                seed.quads = Child(seedObject, "Quads");
                seed.quads.AddComponent<MeshRenderer>();
                seed.particleEffect = MiniParticles("SeedParticles");
                seed.ballMaster = master;
                seed.audioOneShot = MiniOneShot();
                seed.audioClipsObtain = MiniClips("sndSeedObtain");
                seed.audioClipsFinish = MiniClips("sndSeedFinish");
                UI(master.seedUIParent.gameObject, "SeedIcon" + i).AddComponent<Image>();
            }

            master.NPCTrigger = NPC("HamsterQuest", npc, "hamsterQuest");
            master.NPC = master.NPCTrigger.gameObject;
            master.NPCReward = NPC("HamsterReward", npc, "hamsterReward").gameObject;
            master.NPCReward.SetActive(false);
            master.NPCReward.AddComponent<scrHopOnBump>();
            master.NPCRewardIcon = Child(master.NPCReward, "RewardIcon");

            master.playerResetPoint = Child(go, "PlayerResetPoint").transform;
            master.playerResetPoint.position = exit;
            master.characterShadow = MiniPlayerShadow();
            return master;
        }

        /// <summary>
        /// The arcade: a room around room (its inside trigger) holding the coin saved under flag at
        /// coin; taking it sends the player out through the teleporter to exit, then the arcade's
        /// machines are switched off and its prize shelf on. Walking in switches its secret level on.
        /// </summary>
        public static scrArcadeManager Arcade(Vector3 room, Vector3 coin, Vector3 exit, string flag)
        {
            var go = new GameObject("ArcadeManager");
            go.transform.position = room;
            var arcade = go.AddComponent<scrArcadeManager>();
            arcade.myFlag = flag;
            arcade.insideTrigger = QuestTrigger(go, "Inside", room, new Vector3(12, 4, 12));
            arcade.coin = Coin(coin, flag).gameObject;
            arcade.teleporter = Teleporter(room + new Vector3(0, 0, -8), exit);
            arcade.SecretLevel = Child(go, "SecretLevel");
            arcade.SecretLevel.SetActive(false);
            arcade.objectsToTurnOff = new List<GameObject> { Child(go, "Machines") };
            arcade.objectsToTurnOn = new List<GameObject> { Child(go, "PrizeShelf") };
            return arcade;
        }

        /// <summary>
        /// The fishing spot: the fisher beside the dock (the player talks to him first, then fishing
        /// starts on the dock), the pond in front of the dock whose two halves are the two fish
        /// locations (fish 0 near, fish 1 far), a fish in the pond and one in the sea for each, the
        /// hook that pulls the player back to the dock, and the effect that drops a new fish into the
        /// pond (effect 0 of the fisher's conversations).
        /// </summary>
        public static scrFishingMaster FishingSpot(Vector3 dock)
        {
            MiniSplashPool("instancesSplashesSmall", 4);
            var go = new GameObject("FishingMaster");
            go.transform.position = dock;
            var master = go.AddComponent<scrFishingMaster>();
            master.fishTextures = new List<Texture> { MiniStrip("txrFish0"), MiniStrip("txrFish1") };
            master.noCatchTextures = new List<Texture> { MiniStrip("txrBoot"), MiniStrip("txrCan") };
            master.txrEmpty = MiniStrip("txrEmpty", 1);
            var strips = master.fishTextures.Concat(master.noCatchTextures).Select(t => t.name).ToList();
            var bank = Bank("FishBank", strips.Select((n, i) => (n, i * 2, i * 2 + 2)).ToArray());

            master.startTrigger = QuestTrigger(go, "StartTrigger", dock + new Vector3(0, -1, 0), new Vector3(4, 4, 4));
            master.areaTrigger = QuestTrigger(go, "AreaTrigger", dock + new Vector3(0, -1, 8), new Vector3(20, 10, 24));
            Water(dock + new Vector3(0, -0.9f, 12), new Vector3(12, 3, 16));
            master.fishLocations = new List<TriggerChecker>
            {
                QuestTrigger(go, "FishLocation0", dock + new Vector3(0, -1, 8), new Vector3(12, 4, 8)),
                QuestTrigger(go, "FishLocation1", dock + new Vector3(0, -1, 16), new Vector3(12, 4, 8)),
            };
            scrFishInPond Fish(string name, Vector3 position)
            {
                var fishObject = Child(go, name);
                fishObject.transform.position = position;
                var fish = fishObject.AddComponent<scrFishInPond>();
                fish.quad = Child(fishObject, "Quad");
                fish.quad.AddComponent<MeshRenderer>();
                fish.quad.AddComponent<scrAnimateTextureArray>().Bank = bank;
                fish.water = Child(fishObject, "Water");
                fish.water.transform.position = new Vector3(position.x, dock.y + 0.5f, position.z);
                fish.jumpCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
                fish.jumpDuration = 1;
                return fish;
            }
            master.pondFish = new List<scrFishInPond> { Fish("PondFish0", dock + new Vector3(-8, 0, 2)), Fish("PondFish1", dock + new Vector3(-8, 0, 4)) };
            master.seaFish = new List<scrFishInPond> { Fish("SeaFish0", dock + new Vector3(0, 0, 8)), Fish("SeaFish1", dock + new Vector3(0, 0, 16)) };

            master.pullupAnimationVertical = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.5f), new Keyframe(1, 1));
            master.pullupAnimationLateral = AnimationCurve.Linear(0, 0, 1, 1);
            master.pullupAnimationDuration = 1;
            master.pullupAnimationEndPoint = Child(go, "PullupEnd");
            master.pullupAnimationEndPoint.transform.position = dock + new Vector3(0, 0, 1);
            master.hook = Child(go, "Hook");
            master.hookFish = Child(master.hook, "HookFish");
            master.hookFish.AddComponent<MeshRenderer>();
            master.hookFish.AddComponent<scrAnimateTextureArray>().Bank = bank;
            master.characterShadow = MiniPlayerShadow();
            master.vignette = UI(Object.FindObjectOfType<Canvas>().gameObject, "FishingVignette");
            master.vignette.AddComponent<Image>();
            master.vignetteCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            master.vignetteSpeed = 2;
            master.HUD = Object.FindObjectOfType<scrFishDisplayer>();

            var pond = Child(go, "PondEnter");
            pond.transform.position = dock + new Vector3(-8, 0, 3);
            master.pondEnter = pond.AddComponent<scrFishFall>();
            master.pondEnter.quad = Child(pond, "Quad");
            master.pondEnterRenderer = MiniQuad(master.pondEnter.quad, "Fish", master.txrEmpty);
            master.pondEnter.fallHeight = 10;
            master.pondEnter.duration = 0.5f;
            master.pondEnter.spinSpeed = new Vector3(0, 0, 360);
            master.pondEnterSplash = MiniSplash(pond, "Splash");
            master.bigSplashAudio = MiniAudio(pond, "sndBigSplash");

            master.txrFisherIdle = MiniStrip("txrFisherIdle");
            master.txrFisherGotFish = MiniStrip("txrFisherGotFish");
            master.txrFisherGotWeird = MiniStrip("txrFisherGotWeird");
            master.txrFisherFishing = MiniStrip("txrFisherFishing");
            master.txrFisherPulling = MiniStrip("txrFisherPulling");
            master.txrFisherDance = MiniStrip("txrFisherDance");
            var fisher = NPC("Fisher", dock + new Vector3(1.5f, 0, 0), "fisherIdle");
            fisher.usesEffects = true;
            fisher.effects.Add(EngineHost.Prefab("FXFishEnterPond", fx => fx.AddComponent<scrFXFishEnterPond>()));
            master.fisher = fisher.gameObject;
            master.fisherTextbox = fisher.gameObject;
            master.idleConverstation = "fisherIdle";
            master.noCatchConversation = "fisherNoCatch";
            master.oldCatchConversation = "fisherOldCatch";
            master.caughtAllConversation = "fisherCaughtAll";
            var image = MiniQuad(fisher.gameObject, "Image", master.txrFisherIdle).gameObject;
            image.transform.localPosition = new Vector3(0, 1, 0);
            master.animator = image.AddComponent<scrAnimateTextureStrip>();
            master.animatorArray = image.AddComponent<scrAnimateTextureArray>();
            master.hopper = image.AddComponent<scrHopOnBump>();
            master.fisherNewFish = MiniQuad(fisher.gameObject, "NewFish", master.txrEmpty).gameObject;
            master.fisherNewFish.SetActive(false);
            master.coinObtainer = CoinObtainer();
            master.lineStart = Child(image, "RodTip").transform;
            master.line = Child(go, "Line").AddComponent<LineRenderer>();

            master.audioOneShot = MiniOneShot();
            master.audioClipsStart = MiniClips("sndFishingStart");
            master.audioClipsEnd = MiniClips("sndFishingEnd");
            master.audioClipsNewFish = MiniClips("sndNewFish");
            master.audioClipsPullUp = MiniClips("sndPullUp");
            return master;
        }
    }
}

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
    /// The quests' objects as a level scene holds them: their triggers, the NPCs that hand them out
    /// and reward them, the things carried, and the coin obtainer prefab that the rewards spawn.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>An object at a world position under the given parent.</summary>
        static GameObject QuestObject(GameObject parent, string name, Vector3 position)
        {
            var go = Child(parent, name);
            go.transform.position = position;
            return go;
        }

        /// <summary>A trigger box that tells whether the player is inside (a TriggerChecker).</summary>
        public static TriggerChecker QuestTrigger(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            var go = QuestObject(parent, name, position);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            box.center = new Vector3(0, size.y / 2, 0);
            return go.AddComponent<TriggerChecker>();
        }

        /// <summary>A smoke puff prefab.</summary>
        static GameObject QuestSmoke() => EngineHost.Prefab("SmokeParticle", go => go.AddComponent<ParticleSystem>());

        /// <summary>
        /// The coin obtainer prefab: spawned by a reward, it holds the player, shows the coin above
        /// them and saves its flag with the coin.
        /// </summary>
        public static GameObject CoinObtainer() => EngineHost.Prefab("CoinObtainer", go =>
        {
            go.AddComponent<AudioSource>().clip = AudioClip.Create("sndCoinGet", 44100, 1, 44100, false);
            var obtain = go.AddComponent<scrObtainCoin>();
            obtain.txrCoin = new Texture2D(32, 32, TextureFormat.RGBA32, false) { name = "txrCoin" };
        });

        static Texture QuestTexture(string name) => new Texture2D(32, 32, TextureFormat.RGBA32, false) { name = name };

        /// <summary>
        /// A thing the player picks up by walking into it: its model (the first child, hidden while
        /// carried), its trigger, what the player shows on its back, the quad thrown off when it is
        /// put down, and its smoke and sounds. With a textbox trigger, it can only be taken once
        /// that talk has been had.
        /// </summary>
        public static scrCarrable Carrable(string name, Vector3 position, scrTextboxTrigger onlyAfter = null)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            Child(go, "Model").AddComponent<MeshRenderer>();
            var carrable = go.AddComponent<scrCarrable>();
            carrable.trigger = TalkTrigger(go, new Vector3(1.5f, 2, 1.5f));
            carrable.txrOnBack = new List<Texture> { QuestTexture(name + "_front"), QuestTexture(name + "_back") };
            carrable.txrDisgard = QuestTexture(name + "_disgard");
            carrable.disgardPrefab = EngineHost.Prefab("Disgard", quad =>
                quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "mtrDisgard" });
            carrable.SmokeParticle = QuestSmoke();
            carrable.audioOneshot = TalkOneShot();
            carrable.sndGrab = TalkClips("sndGrab");
            carrable.sndPutdown = TalkClips("sndPutdown");
            carrable.textboxTrigger = onlyAfter;
            carrable.onlyCarrableAfterConversation = onlyAfter != null;
            return carrable;
        }

        /// <summary>
        /// A reward that follows a chain of talks: the trigger's conversations in order; after the
        /// second to last one it spawns the coin obtainer saved under flag.
        /// </summary>
        public static scrGetCoinsAfterConversation CoinsAfterConversation(scrTextboxTrigger npc, string flag, params string[] conversations)
        {
            var reward = npc.gameObject.AddComponent<scrGetCoinsAfterConversation>();
            reward.textboxTrigger = npc;
            reward.conversations = conversations.ToList();
            reward.myFlag = flag;
            reward.coinObtainer = CoinObtainer();
            return reward;
        }

        /// <summary>
        /// A fetch quest: the NPC at giver asks for the thing at item (which can only be taken after
        /// that talk); bringing it into the NPC's zone swaps the NPC for its thankful self, whose
        /// talk gives the coin saved under flag. Its talks are flag + "Quest", "Reward" and "Post".
        /// </summary>
        public static scrFetchQuest FetchQuest(string flag, Vector3 giver, Vector3 item)
        {
            var quest = new GameObject("FetchQuest " + flag);
            quest.transform.position = giver;
            var fetch = quest.AddComponent<scrFetchQuest>();
            fetch.myFlag = flag;
            var asking = NPC("Giver", giver, flag + "Quest");
            var thanking = NPC("GiverReward", giver, flag + "Reward");
            CoinsAfterConversation(thanking, flag, flag + "Reward", flag + "Post");
            fetch.NPCsQuest = asking.gameObject;
            fetch.NPCsReward = thanking.gameObject;
            fetch.item = Carrable("Hat", item, asking);
            fetch.Trigger = TalkTrigger(quest, new Vector3(3, 2, 3));
            return fetch;
        }

        /// <summary>
        /// The cat on the roof: its talks (catTalk1..3) one after the other; the last one gives the
        /// coin saved under "gunter", and the cat jumps down. Once the guide (pepper) has been
        /// talked to, the waypoint points at the roof.
        /// </summary>
        public static scrRoofCat RoofCat(Vector3 position, scrTextboxTrigger pepper)
        {
            var root = new GameObject("RoofCat");
            root.transform.position = position;
            var cat = root.AddComponent<scrRoofCat>();
            cat.conversations = new List<string> { "catTalk1", "catTalk2", "catTalk3" };
            cat.textboxTrigger = NPC("Gunter", position, "catTalk1");
            cat.textboxTrigger.transform.SetParent(root.transform, true);
            // the roof is wide: each talk pushes the player aside, and it is still in reach
            cat.textboxTrigger.GetComponent<BoxCollider>().size = new Vector3(8, 2, 8);
            cat.functionality = cat.textboxTrigger.gameObject;
            cat.npcDown = QuestObject(root, "GunterDown", position + new Vector3(2, 0, 0));
            cat.npcDown.AddComponent<MeshRenderer>();
            cat.npcDown.SetActive(false);
            cat.gunterJump = QuestObject(root, "GunterJump", position);
            cat.gunterJump.AddComponent<ParticleSystem>();
            cat.gunterJump.SetActive(false);
            cat.particleSystem = root.AddComponent<ParticleSystem>();
            cat.coinObtainer = CoinObtainer();
            cat.pepperText = pepper;
            cat.waypointQuest = QuestObject(root, "WaypointRoof", position + new Vector3(0, 6, 0)).transform;
            return cat;
        }

        /// <summary>
        /// The graffiti quest: the NPC at npcPosition asks for paint (graffitiQuest), says more
        /// is needed once some is sprayed (graffitiTooFew), and gives the coin saved under
        /// "graffiti" once five are (graffitiReward, then graffitiPost). Spray cans lie at the
        /// given positions, the mop that cleans paint at mopPosition. Each landing with a can
        /// sprays a paint of its colour where the player stands.
        /// </summary>
        public static scrGraffitiMaster Graffiti(Vector3 npcPosition, Vector3 mopPosition, params Vector3[] canPositions)
        {
            var master = new GameObject("GraffitiMaster").AddComponent<scrGraffitiMaster>();
            Color[] colours = { new Color(1, 0.3f, 0.6f), new Color(0.3f, 0.6f, 1), new Color(1, 0.9f, 0.2f) };
            master.spraycans = new List<scrCarrable>();
            master.spraycanMaterials = new List<Material>();
            for (int i = 0; i < canPositions.Length; i++)
            {
                master.spraycans.Add(Carrable("Spraycan" + i, canPositions[i]));
                master.spraycanMaterials.Add(new Material(Shader.Find("Decal/Graffiti")) { name = "mtrGraffiti" + i, color = colours[i % colours.Length] });
            }
            master.mop = Carrable("Mop", mopPosition);
            master.mop.tag = "mop";
            master.paintPrefab = EngineHost.Prefab("GraffitiPaint", paint =>
            {
                Child(paint, "Decal").AddComponent<MeshRenderer>();
                paint.AddComponent<LODGroup>();
                var zone = paint.AddComponent<BoxCollider>();
                zone.isTrigger = true;
                zone.size = new Vector3(2, 2, 2);
                paint.AddComponent<TriggerChecker>();
                paint.AddComponent<scrGraffitiPaint>();
            });
            master.splahEffect = EngineHost.Prefab("SplashPaint", splash => splash.AddComponent<ParticleSystem>());
            master.splahClean = EngineHost.Prefab("SplashClean", splash => splash.AddComponent<ParticleSystem>());

            master.NPCQuestTrigger = NPC("Graffiti", npcPosition, "graffitiQuest");
            master.NPC = master.NPCQuestTrigger.gameObject;
            master.NPCTooFew = NPC("GraffitiTooFew", npcPosition, "graffitiTooFew").gameObject;
            var reward = NPC("GraffitiReward", npcPosition, "graffitiReward");
            CoinsAfterConversation(reward, "graffiti", "graffitiReward", "graffitiPost");
            master.NPCReward = reward.gameObject;
            return master;
        }

        /// <summary>An NPC (see NPC) put under a parent object, which shows and hides it with the quest's stage.</summary>
        static scrTextboxTrigger QuestNPC(GameObject parent, string name, Vector3 position, string conversation)
        {
            var npc = NPC(name, position, conversation);
            npc.transform.SetParent(parent.transform, true);
            return npc;
        }

        /// <summary>
        /// The wind dragon's quest: Pelly (pellyQuest) at pellyPosition wants the wind back. The
        /// torii stand at toriiPositions, each a gate to pass, and a bad gate at badToriiPosition
        /// undoes the gates passed; once every gate is passed, the spirit realm opens with the
        /// dragon at dragonPosition. The dragon's talk (dragonTalk) sends the wind (its effect 0,
        /// the wind cue), which turns the turbine and swaps Pelly for her thankful self
        /// (pellyReward, then pellyPost), who gives the coin saved under "main". Two tippers and
        /// Pepper stand aside; the HUD counts the gates passed.
        /// </summary>
        public static scrWindDragonManager WindDragon(Vector3 pellyPosition, Vector3 dragonPosition, Vector3 badToriiPosition, params Vector3[] toriiPositions)
        {
            var root = new GameObject("WindDragonManager");
            var dragon = root.AddComponent<scrWindDragonManager>();

            dragon.Quest = Child(root, "Quest");
            dragon.pellyTrigger = QuestNPC(dragon.Quest, "Pelly", pellyPosition, "pellyQuest");
            dragon.Reward = Child(root, "Reward");
            dragon.pellyRewardTrigger = QuestNPC(dragon.Reward, "PellyReward", pellyPosition, "pellyReward");
            CoinsAfterConversation(dragon.pellyRewardTrigger, "main", "pellyReward", "pellyPost");
            dragon.tipTrigger1 = QuestNPC(root, "Tipper1", new Vector3(-20, 0, 0), "windTip1");
            dragon.tipTrigger2 = QuestNPC(root, "Tipper2", new Vector3(-20, 0, 10), "windTip2");
            dragon.PepperTrigger = QuestNPC(root, "Pepper", new Vector3(20, 0, 0), "pepperTalk");

            dragon.toriiTriggers = toriiPositions.Select((p, i) => QuestTrigger(root, "Torii" + i, p, new Vector3(3, 3, 1))).ToList();
            dragon.badToriiTrigger = QuestTrigger(root, "ToriiBad", badToriiPosition, new Vector3(3, 3, 1));

            dragon.spiritRealm = Child(root, "SpiritRealm");
            dragon.spiritRealTrigger = QuestTrigger(dragon.spiritRealm, "SpiritRealmZone", dragonPosition, new Vector3(10, 4, 10));
            dragon.dragonTextTrigger = QuestNPC(dragon.spiritRealm, "Dragon", dragonPosition, "dragonTalk");
            dragon.dragonTextTrigger.usesEffects = true;
            dragon.dragonTextTrigger.effects.Add(EngineHost.Prefab("WindCue", cue => cue.AddComponent<scrWindCue>()));
            dragon.dragonTextPost = "dragonPost";
            var dragonBody = QuestObject(dragon.spiritRealm, "DragonBody", dragonPosition + new Vector3(0, 3, 3));
            dragonBody.AddComponent<MeshRenderer>();
            dragon.dragonFader = dragonBody.AddComponent<scrFadeCharacter>();
            dragon.dragonParticles = dragonBody.AddComponent<ParticleSystem>();

            dragon.audioSource = root.AddComponent<AudioSource>();
            dragon.goodSound = AudioClip.Create("sndToriiGood", 44100, 1, 44100, false);
            dragon.badSound = AudioClip.Create("sndToriiBad", 44100, 1, 44100, false);
            dragon.wind = QuestObject(root, "Wind", pellyPosition + new Vector3(0, 5, 0));
            dragon.wind.AddComponent<ParticleSystem>();
            dragon.turbine = QuestObject(root, "Turbine", pellyPosition + new Vector3(5, 0, 0)).AddComponent<scrPropeller>();

            dragon.waypointInitial = QuestObject(root, "WaypointPelly", pellyPosition + new Vector3(0, 3, 0)).transform;
            dragon.waypointCity = QuestObject(root, "WaypointCity", new Vector3(0, 3, 40)).transform;
            dragon.waypointTorii = QuestObject(root, "WaypointTorii", toriiPositions[0] + new Vector3(0, 3, 0)).transform;
            dragon.waypointDragon = QuestObject(root, "WaypointDragon", dragonPosition + new Vector3(0, 3, 0)).transform;

            var hud = GameObject.Find("HUD");
            var counter = UI(hud, "ToriiCounter");
            dragon.counterGroup = counter.AddComponent<CanvasGroup>();
            dragon.counterTextMesh = UI(counter, "Text").AddComponent<TextMeshProUGUI>();
            dragon.counterShadowTextMesh = UI(counter, "Shadow").AddComponent<TextMeshProUGUI>();
            dragon.counterFallGroup = UI(hud, "ToriiCounterFall");
            dragon.counterFallTextMesh = UI(dragon.counterFallGroup, "Text").AddComponent<TextMeshProUGUI>();
            dragon.counterFallShadowTextMesh = UI(dragon.counterFallGroup, "Shadow").AddComponent<TextMeshProUGUI>();
            dragon.counterFallGroup.SetActive(false);
            dragon.counterAnimation = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(0.5f, 0.2f), new Keyframe(1, 0));
            return dragon;
        }

        /// <summary>
        /// The carry-without-jumping quest: Serschel (carryQuest) at giver has lost Louist, who
        /// waits at louist to be carried to the destination; more than maxJumps jumps on the way
        /// throw him off. A counter above the player shows the jumps left. Serschel, happy then
        /// (carryReward, then carryPost), gives the coin saved under the quest's flag.
        /// </summary>
        public static scrCarryWithoutJumpQuest CarryWithoutJump(Vector3 giver, Vector3 louist, Vector3 destination, int maxJumps)
        {
            var root = new GameObject("CarryWithoutJumpQuest");
            var quest = root.AddComponent<scrCarryWithoutJumpQuest>();
            quest.maxJumpValue = maxJumps;
            quest.SerschelSearch = Child(root, "SerschelSearch");
            quest.startTextboxTrigger = QuestNPC(quest.SerschelSearch, "Serschel", giver, "carryQuest");
            quest.SerschelHappy = Child(root, "SerschelHappy");
            CoinsAfterConversation(QuestNPC(quest.SerschelHappy, "SerschelHappy", giver, "carryReward"), quest.myFlag, "carryReward", "carryPost");
            quest.LouistLost = Child(root, "LouistLost");
            quest.carrable = Carrable("Louist", louist, quest.startTextboxTrigger);
            quest.carrable.transform.SetParent(quest.LouistLost.transform, true);
            quest.LouistHappy = QuestObject(root, "LouistHappy", destination);
            quest.LouistHappy.AddComponent<MeshRenderer>();
            quest.triggerDestination = QuestTrigger(root, "Destination", destination, new Vector3(3, 2, 3));
            quest.objJumpCounter = Child(root, "JumpCounter");
            quest.txtJumpCounter = quest.objJumpCounter.AddComponent<TextMeshPro>();
            quest.counterMesh = quest.objJumpCounter.AddComponent<MeshRenderer>();
            quest.audioOneshot = TalkOneShot();
            quest.sndVictory = TalkClips("sndVictory");
            return quest;
        }

        /// <summary>
        /// The bone quest: bones at the given positions, counted on the HUD while the player is in
        /// the area; the last one swaps the dog for its happy self and shows the coin saved under
        /// flag at coinPosition.
        /// </summary>
        public static scrBoneQuest BoneQuest(Vector3 dog, Vector3 coinPosition, string flag, params Vector3[] bones)
        {
            var root = new GameObject("BoneQuest");
            var quest = root.AddComponent<scrBoneQuest>();
            quest.areaTrigger = QuestTrigger(root, "Area", Vector3.zero, new Vector3(60, 10, 60));
            quest.boneParent = Child(root, "Bones");
            var effect = QuestSmoke();
            for (int i = 0; i < bones.Length; i++)
            {
                var bone = QuestObject(quest.boneParent, "Bone" + i, bones[i]).AddComponent<scrBone>();
                bone.trigger = TalkTrigger(bone.gameObject, new Vector3(1.5f, 2, 1.5f));
                bone.quads = Child(bone.gameObject, "Quads");
                bone.quads.AddComponent<MeshRenderer>();
                bone.effect = effect;
            }
            quest.NPCQuest = NPC("Dog", dog, "boneQuest").gameObject;
            quest.NPCPost = NPC("DogHappy", dog, "bonePost").gameObject;
            quest.coin = Coin(coinPosition, flag).gameObject;
            var hud = GameObject.Find("HUD");
            var counter = UI(hud, "BoneCounter");
            counter.AddComponent<CanvasGroup>();
            quest.UIhider = counter.AddComponent<scrUIhider>();
            quest.UItext = UI(counter, "Text").AddComponent<TextMeshProUGUI>();
            quest.smoke = QuestSmoke();
            quest.audioOneShot = TalkOneShot();
            quest.sndBoneGotAll = TalkClips("sndBoneGotAll");
            return quest;
        }

        /// <summary>A door that swings open by angleOffset while the player stands in its trigger, squeaking and closing with a bang.</summary>
        public static scrDoor Door(Vector3 position, Vector3 angleOffset)
        {
            var go = QuestObject(null, "Door", position);
            go.AddComponent<MeshRenderer>();
            var door = go.AddComponent<scrDoor>();
            door.trigger = QuestTrigger(null, "DoorTrigger", position, new Vector3(4, 2, 4));
            door.angleOffset = angleOffset;
            door.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
            door.audioSource = go.AddComponent<AudioSource>();
            door.sndClose = AudioClip.Create("sndDoorClose", 44100, 1, 44100, false);
            door.sndSqueek = AudioClip.Create("sndDoorSqueek", 44100, 1, 44100, false);
            return door;
        }

        /// <summary>A frog that hops when the player bumps into it; its voice is the frog bump sound that the save counts.</summary>
        public static scrHopOnBump BumpFrog(Vector3 position)
        {
            var go = QuestObject(null, "BumpFrog", position);
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0, 0.5f, 0);
            box.size = new Vector3(1.5f, 1, 1.5f);
            go.AddComponent<AudioSource>().clip = AudioClip.Create("sndFrogBump", 44100, 1, 44100, false);
            go.AddComponent<Squisher>();
            return go.AddComponent<scrHopOnBump>();
        }

        /// <summary>A trigger that sets the world's colour to pink or to the other colour when the player enters it.</summary>
        public static scrColorSetTrigger ColorSetTrigger(Vector3 position, bool isPink)
        {
            var trigger = QuestTrigger(null, isPink ? "PinkTrigger" : "OtherTrigger", position, new Vector3(3, 2, 1)).gameObject;
            trigger.AddComponent<scrColorSetTrigger>().isPink = isPink;
            return trigger.GetComponent<scrColorSetTrigger>();
        }

        /// <summary>The platforms of the two colours, only one colour of which stands at a time.</summary>
        public static scrColorSwitch ColorSwitch(Vector3 pinkPosition, Vector3 otherPosition)
        {
            var colorSwitch = new GameObject("ColorSwitch").AddComponent<scrColorSwitch>();
            var pink = QuestObject(colorSwitch.gameObject, "PinkPlatform", pinkPosition);
            pink.AddComponent<BoxCollider>().size = new Vector3(3, 0.5f, 3);
            colorSwitch.pinkObjects.Add(pink);
            var other = QuestObject(colorSwitch.gameObject, "OtherPlatform", otherPosition);
            other.AddComponent<BoxCollider>().size = new Vector3(3, 0.5f, 3);
            colorSwitch.otherObjects.Add(other);
            return colorSwitch;
        }

        /// <summary>
        /// Objects shown by what the save holds: turnOn once the flag of the given kind is saved in
        /// world, turnOff until then.
        /// </summary>
        public static scrCheckTag CheckTag(int world, scrCheckTag.Flagtypes kind, string flag, GameObject turnOn, GameObject turnOff)
        {
            var check = new GameObject("CheckTag " + flag).AddComponent<scrCheckTag>();
            check.worldIndex = world;
            check.flagType = kind;
            check.tagToCheck = flag;
            check.objectsToTurnOn = new List<GameObject> { turnOn };
            check.objectsToTurnOff = new List<GameObject> { turnOff };
            return check;
        }

        /// <summary>An object that a conversation's cue with this key switches on (or off); the cue is the NPC's effect 0.</summary>
        public static scrActivateObject ActivateOnCue(scrTextboxTrigger npc, string key, GameObject target, bool activate = true)
        {
            npc.usesEffects = true;
            npc.effects.Add(EngineHost.Prefab("ActivateObjectCue", cue => cue.AddComponent<scrActivateObjectCue>().key = key));
            var activator = new GameObject("ActivateObject " + key).AddComponent<scrActivateObject>();
            activator.key = key;
            activator.objectToActivate = target;
            activator.shouldActivate = activate;
            return activator;
        }

        /// <summary>A timer that raises its event waitfor seconds after the scene starts.</summary>
        public static scrEventTimer EventTimer(float waitfor, UnityAction onEvent)
        {
            var timer = new GameObject("EventTimer").AddComponent<scrEventTimer>();
            timer.waitfor = waitfor;
            timer.onEvent.AddListener(onEvent);
            return timer;
        }

        /// <summary>
        /// Pepper, the guide: the first time the player comes near she talks by herself. Until the
        /// level's main coin is saved she talks of the main quest (pepperMain); then she shows the
        /// first coin of the given flags not yet saved (with one of her hints, pepperHint1 or 2), or
        /// says that all are found (pepperAllCoins). Her board counts the level's collectibles.
        /// </summary>
        public static scrPepperAdvice Pepper(Vector3 position, string[] coinFlags, Vector3[] coinPositions)
        {
            var pepper = NPC("Pepper", position, "pepperMain");
            var advice = pepper.gameObject.AddComponent<scrPepperAdvice>();
            advice.textboxTrigger = pepper;
            advice.trigger = QuestTrigger(pepper.gameObject, "Area", position, new Vector3(8, 3, 8));
            advice.coinFlags = coinFlags.ToList();
            // one point for each coin
            advice.cameraPoints = coinPositions.Select((p, i) => QuestObject(pepper.gameObject, "CoinPoint" + i, p + new Vector3(0, 2, -4)).transform).ToList();
            advice.conversationKeys = new List<string> { "pepperHint1", "pepperHint2" };
            advice.mainCameraPoint = QuestObject(pepper.gameObject, "MainPoint", position + new Vector3(0, 5, -6)).transform;
            advice.mainConversation = "pepperMain";
            advice.allCoinsConversation = "pepperAllCoins";
            var board = UI(GameObject.Find("HUD"), "PepperBoard");
            advice.coinsTextmesh = UI(board, "Coins").AddComponent<TextMeshProUGUI>();
            advice.cassetesTextmesh = UI(board, "Cassettes").AddComponent<TextMeshProUGUI>();
            advice.keyTextmesh = UI(board, "Keys").AddComponent<TextMeshProUGUI>();
            advice.lettersTextmesh = UI(board, "Letters").AddComponent<TextMeshProUGUI>();
            return advice;
        }

        /// <summary>Pepper's interview, shown until the save's general flags hold flag, and her place after it.</summary>
        public static scrPepperInterview PepperInterview(Vector3 position, string flag)
        {
            var root = new GameObject("PepperInterview");
            var interview = root.AddComponent<scrPepperInterview>();
            interview.flag = flag;
            interview.interview = QuestObject(root, "Interview", position);
            interview.postInterview = QuestObject(root, "PostInterview", position);
            interview.postInterview2 = QuestObject(root, "PostInterviewBoard", position + new Vector3(2, 0, 0));
            interview.waypointPepper = QuestObject(root, "WaypointPepper", position + new Vector3(0, 3, 0)).transform;
            return interview;
        }

        /// <summary>
        /// Dustan, the distant traveler: his talk (DustanTalk, or DustanFirstTime until the save's
        /// general flags say he was met) gives the coin saved under "distanttraveler", then he says
        /// DustanPost.
        /// </summary>
        public static scrDustanCheck Dustan(Vector3 position)
        {
            var dustan = NPC("Dustan", position, "DustanTalk");
            var check = dustan.gameObject.AddComponent<scrDustanCheck>();
            check.rewardScript = CoinsAfterConversation(dustan, "distanttraveler", "DustanTalk", "DustanPost");
            return check;
        }

        /// <summary>
        /// The talking tree: each dive into it (after its talk has been heard) shakes one of the
        /// given things out of it, and its talk moves on (treeTalk0, 1, ...). The last thing is
        /// the coin saved under "tree".
        /// </summary>
        public static scrTreeQuest TreeQuest(Vector3 position, params Vector3[] drops)
        {
            var tree = NPC("Tree", position, "treeTalk0");
            var quest = tree.gameObject.AddComponent<scrTreeQuest>();
            quest.treeText = tree;
            quest.trigger = QuestTrigger(tree.gameObject, "Trunk", position, new Vector3(5, 3, 2));
            quest.shakeFX = QuestSmoke();
            quest.objects = new List<scrUIhider>();
            for (int i = 0; i < drops.Length; i++)
            {
                var drop = i == drops.Length - 1 ? Coin(drops[i], "tree").gameObject : QuestObject(null, "Apple" + i, drops[i]);
                quest.objects.Add(drop.AddComponent<scrUIhider>());
            }
            quest.conversationKeys = Enumerable.Range(0, drops.Length + 1).Select(i => "treeTalk" + i).ToList();
            return quest;
        }

        /// <summary>
        /// The planter a blue seed drops: planted into a pot, it sends an echo planter one cell
        /// out in each of the four directions, and each echo walks on a cell every time it plants
        /// a pot. Planters are found by pots through their tag and kinematic body.
        /// </summary>
        public static GameObject BluePlanter() => EngineHost.Prefab("SeedPlanterBlue", prefab =>
        {
            Planter(prefab, scrPot.States.blue, false);
            var blue = prefab.AddComponent<scrFlowerPlanterBlue>();
            blue.particles = Child(prefab, "Particles");
            blue.particles.AddComponent<ParticleSystem>();
            blue.particles.SetActive(false);
            blue.echo = EngineHost.Prefab("SeedPlanterBlueEcho", echo =>
            {
                Planter(echo, scrPot.States.blue, true);
                echo.AddComponent<scrFlowerPlanterBlueEcho>();
            });
        });

        static scrFlowerPlanter Planter(GameObject go, scrPot.States state, bool isEcho)
        {
            go.tag = "flowerPlanter";
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0, 0.25f, 0);
            box.size = new Vector3(0.5f, 0.5f, 0.5f);
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            var planter = go.AddComponent<scrFlowerPlanter>();
            planter.state = state;
            planter.isEcho = isEcho;
            return planter;
        }

        /// <summary>
        /// The garden: seeds named by their flags lie at the given positions; each brings the
        /// player back to the daisy and raises the next piece of scenery. The flag count shows one
        /// of the switch objects (one more than the seeds); collecting every seed ends the
        /// garden's danger: its snipping, moving scissors are removed.
        /// </summary>
        public static scrMiscFlagCountSwitch Garden(Vector3 daisyPosition, params Vector3[] seedPositions)
        {
            var garden = new GameObject("Garden");
            var daisy = QuestObject(garden, "Daisy", daisyPosition);
            var endDaisy = QuestObject(garden, "EndDaisy", daisyPosition + new Vector3(0, 0, -3));

            for (int i = 0; i < seedPositions.Length; i++)
            {
                var seed = QuestObject(garden, "gardenSeed" + (i + 1), seedPositions[i]).AddComponent<scrGardenSeed>();
                seed.trigger = QuestTrigger(seed.gameObject, "Trigger", seedPositions[i], new Vector3(1.5f, 2, 1.5f));
                seed.quads = Child(seed.gameObject, "Quads");
                seed.quads.AddComponent<MeshRenderer>();
                seed.targetDaisy = daisy;
            }

            var counter = garden.AddComponent<scrMiscFlagCountSwitch>();
            counter.endDaisy = endDaisy;
            counter.objectsToSwitch = Enumerable.Range(0, seedPositions.Length + 1).Select(i => Child(garden, "Stage" + i)).ToList();
            counter.objectsToRise = Enumerable.Range(0, seedPositions.Length + 2).Select(i => QuestObject(garden, "Rise" + i, new Vector3(i * 10, 0, 30))).ToList();

            var scissors = Child(garden, "Scissors");
            for (int i = 0; i < 2; i++)
            {
                var scissor = QuestObject(scissors, "Scissor" + i, new Vector3(-10 + i * 20, 0, 20));
                var snip = scissor.AddComponent<scrScissor>();
                snip.audioSource = scissor.AddComponent<AudioSource>();
                snip.audioSource.clip = AudioClip.Create("sndSnip", 44100, 1, 44100, false);
                snip.audioSource.maxDistance = 30;
                snip.modelOpen = Child(scissor, "Open");
                snip.modelOpen.AddComponent<MeshRenderer>();
                snip.modelClosed = Child(scissor, "Closed");
                snip.modelClosed.AddComponent<MeshRenderer>();
                snip.move = i == 0;
                snip.moveDuration = 1f;
                snip.moveCurve = AnimationCurve.Linear(0, 0, 1, 1);
                snip.moveTarget = QuestObject(scissors, "Target" + i, scissor.transform.position + new Vector3(0, 0, 5)).transform;
            }
            scissors.AddComponent<scrGarysGardenScissorManager>();
            return counter;
        }
    }
}

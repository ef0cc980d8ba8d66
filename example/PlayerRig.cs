/*
 * Builds the controllable character, its camera and everything the controller reads, all inside
 * one callback passed to EngineHost.Build. The callback first makes the shared pieces (footstep
 * and splash pools found by tag, one audio one-shot prefab, a level-bottom marker), then the
 * character object with its motor and controller. It goes on to the facing object and its trigger
 * checkers, particles, sounds and rumbles, movement values, and a sprite hierarchy whose animators
 * all read one sprite bank. Last come the main camera and an input object that links camera,
 * character and follow point. Static local functions supply the repeated shapes: children, box
 * triggers, particle systems, animated renderers, pools, clips and rumbles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KinematicCharacterController;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    public static partial class Scenes
    {
        /// builds the player (tag "CharacterController") at position with everything its code reaches, and the main camera
        public static MyCharacterController Player(Vector3 position)
        {
            // Assigned inside the callback and read by the return below, so the result is null
            // unless Build has run the callback before returning.
            MyCharacterController cc = null;
            EngineHost.Build(() =>
            {
                // the pools the player finds by tag
                var footsteps = Pool("instancesFootsteps", 8, go =>
                {
                    go.AddComponent<AudioSource>();
                    var step = go.AddComponent<scrAudioFootstep>();
                    step.defaultClips = Clips("footstep");
                    // Each ground tag gets its own clip list named after it, e.g. "swim" gets a
                    // list holding one clip named "footstep_swim"; ground without a matching tag
                    // falls back to defaultClips.
                    step.groundSounds = new[] { "groundWater", "swim", "synth" }
                        .Select(t => new scrAudioFootstep.GroundSounds { groundTag = t, clips = Clips("footstep_" + t) }).ToList();
                });
                var splashes = Pool("instancesSplashes", 4, go =>
                {
                    go.AddComponent<AudioSource>();
                    var splash = go.AddComponent<scrSplashAnimator>();
                    splash.splashIn = Child(go, "SplashIn", Vector3.zero, typeof(MeshRenderer));
                    splash.splashOut = Child(go, "SplashOut", Vector3.zero, typeof(MeshRenderer));
                    splash.ripple = Child(go, "Ripple", Vector3.zero, typeof(MeshRenderer));
                    splash.drips = Child(go, "Drips", Vector3.zero, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                    splash.audioClips = Clips("splash");
                });
                // One prefab is handed to the controller as its one-shot source rather than one
                // per sound.
                var oneShot = EngineHost.Prefab("AudioOneShot", go => { go.AddComponent<AudioSource>(); go.AddComponent<scrAudioOneShot>(); });
                var levelBottom = new GameObject("LevelBottom");
                // Sits 100 units straight below the start, e.g. a start at (0, 5, 0) puts it at
                // (0, -95, 0); it becomes cc.levelBottom.
                levelBottom.transform.position = position + new Vector3(0f, -100f, 0f);

                // the character: capsule, motor and controller on one object
                var player = new GameObject("Niko") { tag = "CharacterController" };
                player.transform.position = position;
                var capsule = player.AddComponent<CapsuleCollider>();
                // Centre 1 and height 2 make the capsule span local y 0 to 2, so the object's
                // origin is at the feet.
                capsule.center = new Vector3(0f, 1f, 0f);
                capsule.radius = 0.5f;
                capsule.height = 2f;
                player.AddComponent<KinematicCharacterMotor>();
                cc = player.AddComponent<MyCharacterController>();

                // facing, with the trigger checkers in front
                var direction = Child(player, "Direction", Vector3.zero);
                // The front triggers are children of this object, so they turn with the facing and
                // not with the root.
                cc.directionObject = direction;
                // Both top checkers sit above the capsule's top at 2: one at 2.6 and one at 3.1,
                // each 0.75 forward; the mid one is at 1.25.
                cc.trigFrontTop = Trigger(direction, "trigFrontTop", new Vector3(0f, 2.6f, 0.75f), new Vector3(0.5f, 0.5f, 0.5f));
                cc.trigFrontTop2 = Trigger(direction, "trigFrontTop2", new Vector3(0f, 3.1f, 0.75f), new Vector3(0.5f, 0.5f, 0.5f));
                cc.trigFrontMid = Trigger(direction, "trigFrontMid", new Vector3(0f, 1.25f, 0.75f), new Vector3(0.5f, 0.5f, 0.5f));
                // Centred on the character at height 1 and wider than the capsule, so it covers
                // the space around it, not just in front.
                cc.trigNear = Trigger(direction, "trigNear", new Vector3(0f, 1f, 0f), new Vector3(1.5f, 1.6f, 1.5f));
                var hitDetector = Child(player, "HitDetector", Vector3.zero, typeof(BoxCollider), typeof(PlayerHitDetector)).GetComponent<BoxCollider>();
                hitDetector.isTrigger = true;
                // Centre 1 and height 1.8 make the box span local y 0.1 to 1.9, inside the
                // capsule's 0 to 2.
                hitDetector.center = new Vector3(0f, 1f, 0f);
                hitDetector.size = new Vector3(1f, 1.8f, 1f);
                // Handed to the input object below as the point the camera follows, at the same
                // height as the camera's start.
                var followPoint = Child(player, "CameraFollowPoint", new Vector3(0f, 1.8f, 0f));

                // particles and sounds
                cc.dustParticleFeet = Particles(player, "DustFeet", Vector3.zero);
                cc.dustParticleMid = Particles(player, "DustMid", new Vector3(0f, 1f, 0f));
                cc.waterParticle = Particles(player, "WaterParticles", Vector3.zero);
                cc.secretMoveParticles = Particles(player, "SecretMoveParticles", Vector3.zero);
                cc.secretMoveParticles2 = Particles(player, "SecretMoveParticles2", new Vector3(0f, 1f, 0f));
                cc.appleParticles = Particles(player, "AppleParticles", new Vector3(0f, 1f, 0f));
                cc.audioSlide = Child(player, "AudioSlide", Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
                cc.audioSlide.clip = AudioClip.Create("slide", 44100, 1, 44100, false);
                // Starts silent, so the slide sound is heard only once its volume is raised.
                cc.audioSlide.volume = 0f;
                cc.audioOneShot = oneShot;
                cc.audioFootstep = footsteps;
                cc.sfxSplash = splashes;
                cc.diveSounds = Clips("dive");
                cc.impactSounds = Clips("impact");
                cc.hurtSounds = Clips("hurt");
                cc.hangSounds = Clips("hang");
                cc.wallJumpSounds = Clips("walljump");
                cc.wallClimbSounds = Clips("wallclimb");
                cc.RecoverSounds = Clips("recover");
                cc.SuperSquishSounds = Clips("supersquish");
                cc.airhopSounds = Clips("airhop");
                cc.secretMoveSounds = Clips("secretmove");
                cc.secretMoveWindupSounds = Clips("secretmove_windup");
                cc.secretMoveReadySounds = Clips("secretmove_ready");
                cc.secretMoveNoSounds = Clips("secretmove_no");
                cc.rumbleBoing = Rumble("rumbleBoing", 0.4f);
                cc.rumbleSplash = Rumble("rumbleSplash", 0.3f);
                cc.rumbleLightBurst = Rumble("rumbleLightBurst", 0.2f);
                cc.rumbleSlide = Rumble("rumbleSlide", 0.1f);
                cc.rumbleShake = Rumble("rumbleShake", 0.5f);

                // movement values
                cc.eventJump = new UnityEvent();
                cc.eventLand = new UnityEvent();
                cc.JumpPreGroundingGraceTime = 0.1f;
                cc.JumpPostGroundingGraceTime = 0.1f;
                cc.DiveCancelVelocityDamp = 2f;
                // the release that fires the secret move also halves its upward speed (jump release
                // damping); the level's force leaves it above 40, fast enough to arm the hard landing
                cc.secretMoveForce = 100f;
                cc.backToDaisyCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
                cc.levelBottom = levelBottom.transform;

                // the sprite: squisher, billboard with its animators, and the image above the character
                var mesh = Child(player, "Mesh", Vector3.zero, typeof(Squisher));
                cc.MeshRoot = mesh.transform;
                cc.squisher = mesh.GetComponent<Squisher>();
                cc.squisher.superSquishAnimation = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                cc.squisher.customAnimation = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                var names = new List<string>();
                // Adds the back name before the front name to names, so the bank's frame ranges
                // follow the order of these calls.
                string[] Strip(string name) { var s = new[] { name + "_back", name + "_front" }; names.AddRange(s); return s; }
                var sprite = Child(mesh, "Sprite", new Vector3(0f, 1f, 0f));
                var anim = sprite.AddComponent<PlayerAnimations>();
                anim.strIdle = Strip("NikoIdle");
                anim.strWalk = Strip("NikoWalk");
                anim.strRun = Strip("NikoRun");
                anim.strJump = Strip("NikoJump");
                anim.strFall = Strip("NikoFall");
                anim.strDive = Strip("NikoDive");
                anim.strSwim = Strip("NikoSwim");
                anim.strHurt = Strip("NikoHurt");
                anim.strHang = Strip("NikoHang");
                anim.strGotItem = Strip("NikoGotItem");
                anim.strClimb = Strip("NikoClimb");
                anim.strWallRun = Strip("NikoWallRun");
                anim.strPreWalljump = Strip("NikoPreWalljump");
                anim.strWalljump = Strip("NikoWalljump");
                anim.strWallclimb = Strip("NikoWallclimb");
                anim.strSit = Strip("NikoSit");
                anim.strInvisible = Strip("NikoInvisible");
                anim.strSecretMove = Strip("NikoSecretMove");
                anim.strCarry = Strip("NikoCarry");
                anim.strExpressions = Enumerable.Range(0, 4).Select(i => "NikoExpression" + i).ToArray();
                names.AddRange(anim.strExpressions);
                // Every name gets six frames, name i covering i*6 to i*6+6: NikoIdle_back is 0 to
                // 6, NikoIdle_front 6 to 12, NikoWalk_back 12 to 18. The 19 strips make 38 names
                // and the four expressions follow, so NikoExpression3 ends at 252. The bank has to
                // be built after every name has been added.
                var bank = Bank("NikoSpriteBank", names.Select((n, i) => (n, i * 6, i * 6 + 6)).ToArray());
                // The sprite child has no renderer yet, so Animated adds one; the GetComponent
                // further down reads that renderer.
                Animated(sprite, bank);
                anim.characterController = cc;
                anim.lookDirectionObject = direction;
                anim.audioFootstep = footsteps;
                anim.meshRenderer = sprite.GetComponent<MeshRenderer>();
                anim.meshRendererFront = Animated(Child(sprite, "SpriteFront", Vector3.zero), bank);
                anim.meshRendererBack = Animated(Child(sprite, "SpriteBack", Vector3.zero), bank);
                // Sits one unit above the sprite with its own Squisher and starts disabled.
                anim.meshRendererCarry = Animated(Child(sprite, "SpriteCarry", new Vector3(0f, 1f, 0f), typeof(Squisher)), bank);
                anim.meshRendererCarry.enabled = false;
                anim.squisher = cc.squisher;
                anim.deSquishCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                // The field name must match PlayerAnimations' non-public field exactly; otherwise
                // GetField yields null and the SetValue call throws.
                typeof(PlayerAnimations).GetField("flipCurve", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(anim, AnimationCurve.Linear(0f, 0.2f, 1f, 1f));
                cc.playerAnimationManager = anim;
                var image = Child(player, "ImageAboveCharacter", new Vector3(0f, 3f, 0f), typeof(MeshRenderer));
                image.tag = "ImageAboveCharacter";
                // Uses the built-in unlit texture shader, and the renderer starts hidden.
                image.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { name = "ImageAboveCharacter" };
                image.GetComponent<MeshRenderer>().enabled = false;

                // the main camera, and the input reader that drives camera and character
                var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
                // Starts 8 units behind the character and 1.8 up, level with the follow point and
                // at the free-roam distance set below.
                cameraObject.transform.position = position + new Vector3(0f, 1.8f, -8f);
                cameraObject.AddComponent<Camera>();
                var orbit = cameraObject.AddComponent<PlayerCamera>();
                // The input reader is its own object, separate from both the character and the
                // camera.
                var input = new GameObject("Player").AddComponent<MyPlayer>();
                input.OrbitCamera = orbit;
                input.Character = cc;
                input.CameraFollowPoint = followPoint;
                // the free-roam distance it hands the camera every frame
                input.cameraDistance = 8f;
            });
            return cc;

            // repeated shapes
            static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components)
            {
                var go = new GameObject(name, components);
                // With worldPositionStays false the child keeps local coordinates, so the
                // localPosition set next is relative to the parent.
                go.transform.SetParent(parent.transform, false);
                go.transform.localPosition = localPosition;
                return go;
            }

            static TriggerChecker Trigger(GameObject parent, string name, Vector3 localPosition, Vector3 size)
            {
                // Only the box size is set and its centre stays at zero, so localPosition marks
                // the trigger's centre.
                var go = Child(parent, name, localPosition, typeof(BoxCollider), typeof(TriggerChecker));
                var box = go.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = size;
                return go.GetComponent<TriggerChecker>();
            }

            static ParticleSystem Particles(GameObject parent, string name, Vector3 localPosition)
                => Child(parent, name, localPosition, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            static MeshRenderer Animated(GameObject go, SpriteBank bank)
            {
                // Uses an existing renderer, such as one made by Child with typeof(MeshRenderer),
                // or else adds one; either way the array animator is pointed at it and at bank.
                var renderer = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
                var animator = go.AddComponent<scrAnimateTextureArray>();
                animator.Bank = bank;
                animator.MeshRenderer = renderer;
                return renderer;
            }

            static scrInstantiable Pool(string tag, int count, Action<GameObject> build)
            {
                // Name and tag are both the given tag, so the pool is found by the tag that is
                // passed in.
                var pool = new GameObject(tag) { tag = tag };
                var instantiable = pool.AddComponent<scrInstantiable>();
                instantiable.instances = new List<GameObject>();
                for (int i = 0; i < count; i++)
                {
                    // Children are named tag, a space and the index, e.g. "instancesSplashes 0" to
                    // "instancesSplashes 3" for a count of 4; each is filled by build before it
                    // joins instances.
                    var go = Child(pool, tag + " " + i, Vector3.zero);
                    build(go);
                    instantiable.instances.Add(go);
                }
                return instantiable;
            }

            // One clip of 44100 samples on one channel at 44100 Hz, so one second long.
            static List<AudioClip> Clips(string name) => new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false) };

            static RumbleType Rumble(string name, float amplitude)
            {
                var rumble = ScriptableObject.CreateInstance<RumbleType>();
                rumble.name = name;
                // Every rumble lasts 0.3 seconds whatever its strength.
                rumble.duration = 0.3f;
                // All curves fall linearly from amplitude to zero, e.g. rumbleBoing at 0.4 is 0.2
                // halfway; frequency and both PC channels share the same shape.
                rumble.amplitudeLow = rumble.amplitudeHigh = AnimationCurve.Linear(0f, amplitude, 1f, 0f);
                rumble.frequencyLow = rumble.frequencyHigh = rumble.pcLeft = rumble.pcRight = AnimationCurve.Linear(0f, amplitude, 1f, 0f);
                return rumble;
            }
        }
    }
}

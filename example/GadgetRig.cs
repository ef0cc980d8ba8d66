using System.Collections.Generic;
using KinematicCharacterController.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    /// <summary>
    /// The world objects the player meets: water, checkpoint daisies, pain, ladders, and the traversal
    /// gadgets (cannon, bouncer, teleporter, hang glider, kickable), each with the fields a scene sets.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>A body of water: a trigger box with its surface on top.</summary>
        public static scrWater Water(Vector3 center, Vector3 size)
        {
            var go = new GameObject("Water");
            go.transform.position = center;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            var water = go.AddComponent<scrWater>();
            water.waterSurface = Child(go, "WaterSurface").transform;
            water.waterSurface.localPosition = new Vector3(0f, size.y / 2f, 0f);
            return water;
        }

        /// <summary>A checkpoint daisy: the trigger the player's hit detector records, and its two models.</summary>
        public static scrDaisy Daisy(Vector3 position)
        {
            var go = new GameObject("Daisy") { tag = "Daisy" };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(1f, 2f, 1f);
            var daisy = go.AddComponent<scrDaisy>();
            daisy.modelOpen = Child(go, "ModelOpen");
            daisy.modelOpen.SetActive(false);
            daisy.modelClosed = Child(go, "ModelClosed");
            daisy.audioSource = go.AddComponent<AudioSource>();
            daisy.audioSource.clip = GadgetClips("daisy")[0];
            daisy.particles = go.AddComponent<ParticleSystem>();
            return daisy;
        }

        /// <summary>A trigger box tagged Pain, such as spikes or a bottomless pit.</summary>
        public static GameObject Pain(Vector3 center, Vector3 size)
        {
            var go = new GameObject("Pain") { tag = "Pain" };
            go.transform.position = center;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go;
        }

        /// <summary>A ledge four deep with a ladder up its face: the ladder stands at position (the bottom, where the
        /// climber's centre goes, a hand's width more than a body's radius off the wall) and faces out
        /// of the wall along facing.</summary>
        public static scrLadder Ladder(Vector3 position, Vector3 facing, float height)
        {
            var wall = new GameObject("Ledge");
            wall.transform.position = position - facing * 2.6f + new Vector3(0f, height / 2f, 0f);
            wall.transform.rotation = Quaternion.LookRotation(facing);
            wall.AddComponent<BoxCollider>().size = new Vector3(3f, height, 4f);

            var go = new GameObject("Ladder");
            go.transform.position = position;
            go.transform.rotation = Quaternion.LookRotation(facing);
            var ladder = go.AddComponent<scrLadder>();
            var trigger = Child(go, "Trigger");
            trigger.transform.localPosition = new Vector3(0f, height / 2f, 0.5f);
            var box = trigger.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.5f, height, 1.5f);
            ladder.trigger = trigger.AddComponent<TriggerChecker>();
            return ladder;
        }

        /// <summary>A cannon at position that fires along its forward axis; its mouth is a trigger.</summary>
        public static scrCannon Cannon(Vector3 position, Quaternion rotation, float force)
        {
            var go = new GameObject("Cannon");
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.AddComponent<AudioSource>().clip = GadgetClips("cannon")[0];
            var cannon = go.AddComponent<scrCannon>();
            cannon.force = force;
            cannon.mesh = Child(go, "Barrel");
            cannon.myTrigger = GadgetTrigger(go, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
            cannon.travelAnimation = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            cannon.rumble = GadgetRumble("rumbleCannon");
            return cannon;
        }

        /// <summary>A bounce pad at position that throws the player up with force.</summary>
        public static scrBouncer Bouncer(Vector3 position, float force)
        {
            var go = new GameObject("Bouncer");
            go.transform.position = position;
            var bouncer = go.AddComponent<scrBouncer>();
            bouncer.force = force;
            bouncer.spinsObject = true;
            bouncer.objectToAnimate = Child(go, "Mushroom");
            bouncer.myTrigger = GadgetTrigger(go, new Vector3(0f, 0.5f, 0f), new Vector3(2f, 1f, 2f));
            bouncer.audioOneShot = GadgetOneShot();
            bouncer.audioOneShot2D = bouncer.audioOneShot;
            bouncer.audioClips = GadgetClips("boing");
            bouncer.onBounce = new UnityEvent();
            return bouncer;
        }

        /// <summary>A teleporter: a trigger at position that sends a diving player to destination behind
        /// the transition wipe, and fires it on along the destination's forward axis.</summary>
        public static scrTeleporter Teleporter(Vector3 position, Vector3 destination)
        {
            var go = new GameObject("Teleporter");
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(2f, 2f, 2f);
            go.AddComponent<TriggerChecker>();
            go.AddComponent<AudioSource>().clip = GadgetClips("teleport")[0];
            var teleporter = go.AddComponent<scrTeleporter>();
            teleporter.destination = Child(go, "Destination").transform;
            teleporter.destination.position = destination;
            teleporter.objectEnterAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            return teleporter;
        }

        /// <summary>A hang glider hanging at position from its rope under a perch, pointing along the
        /// rotation's forward axis; the player takes it by walking into it.</summary>
        public static scrHangglider Hangglider(Vector3 position, Quaternion rotation)
        {
            var go = new GameObject("Hangglider");
            go.transform.position = position;
            go.transform.rotation = rotation;
            // a moving trigger body, so that its triggers meet the static world
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<AudioSource>().clip = GadgetClips("wind")[0];
            var glider = go.AddComponent<scrHangglider>();
            glider.NikoImage = Child(go, "NikoImage");
            glider.rope = Child(go, "Rope");
            glider.visuals = Child(go, "Visuals");
            glider.turnOnDuringFlight = new List<GameObject> { Child(go, "WindTrail") };
            glider.turnOnDuringFlight[0].SetActive(false);
            glider.trigger = GadgetTrigger(go, new Vector3(0f, 1f, 0f), new Vector3(1.5f, 2f, 1.5f));
            var crash = Child(go, "CrashTrigger");
            crash.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            var box = crash.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 1f, 2f);
            glider.triggerHangglider = crash.AddComponent<scrHanggliderTrigger>();
            // the beam the rope hangs from: the crash trigger starts in it and leaves it on take-off
            var perch = new GameObject("Perch");
            perch.transform.position = position + new Vector3(0f, 3.15f, 0f);
            perch.AddComponent<BoxCollider>().size = new Vector3(2f, 0.7f, 2f);
            glider.explosion = EngineHost.Prefab("Explosion", e => e.AddComponent<ParticleSystem>());
            return glider;
        }

        /// <summary>A kickable crate at position, resting (kinematic) until the player runs into it.</summary>
        public static scrKickable Kickable(Vector3 position)
        {
            var go = new GameObject("Crate");
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var kickable = go.AddComponent<scrKickable>();
            kickable.trigger = GadgetTrigger(go, Vector3.zero, new Vector3(1.6f, 1.6f, 1.6f));
            kickable.audioOneShot = GadgetOneShot();
            kickable.audioClips = GadgetClips("crate_hit");
            kickable.audioClipsReleaseSound = GadgetClips("crate_release");
            kickable.killEffect = EngineHost.Prefab("CratePoof", e => e.AddComponent<ParticleSystem>());
            kickable.bottom = Child(go, "Bottom").transform;
            kickable.bottom.localPosition = new Vector3(0f, -0.4f, 0f);
            return kickable;
        }

        /// <summary>A breakable prop at position: its model bursts into particles when the player touches it.</summary>
        public static scrExplodeInParticles Breakable(Vector3 position)
        {
            var go = new GameObject("Breakable");
            go.transform.position = position;
            var breakable = go.AddComponent<scrExplodeInParticles>();
            breakable.objectToRemove = Child(go, "Model");
            breakable.particleEffect = Child(go, "Burst");
            breakable.particleEffect.AddComponent<ParticleSystem>();
            breakable.trigger = GadgetTrigger(go, new Vector3(0f, 0.5f, 0f), new Vector3(1.5f, 1f, 1.5f));
            breakable.audioSource = go.AddComponent<AudioSource>();
            breakable.destroyTimer = 0.5f;
            return breakable;
        }

        /// <summary>A room whose fog turns to color while the player is inside it.</summary>
        public static scrFogColorSetter FogRoom(Vector3 center, Vector3 size, Color color)
        {
            var go = new GameObject("FogRoom");
            go.transform.position = center;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            var fog = go.AddComponent<scrFogColorSetter>();
            fog.colorInside = color;
            return fog;
        }

        // ---------- parts the gadgets share ----------

        static TriggerChecker GadgetTrigger(GameObject parent, Vector3 localPosition, Vector3 size)
        {
            var go = Child(parent, "Trigger");
            go.transform.localPosition = localPosition;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return go.AddComponent<TriggerChecker>();
        }

        static GameObject GadgetOneShot()
            => EngineHost.Prefab("AudioOneShot", go => { go.AddComponent<AudioSource>(); go.AddComponent<scrAudioOneShot>(); });

        static List<AudioClip> GadgetClips(string name) => new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false) };

        static RumbleType GadgetRumble(string name)
        {
            var rumble = ScriptableObject.CreateInstance<RumbleType>();
            rumble.name = name;
            rumble.duration = 0.3f;
            rumble.amplitudeLow = rumble.amplitudeHigh = AnimationCurve.Linear(0f, 0.5f, 1f, 0f);
            rumble.frequencyLow = rumble.frequencyHigh = rumble.pcLeft = rumble.pcRight = AnimationCurve.Linear(0f, 0.5f, 1f, 0f);
            return rumble;
        }
    }
}

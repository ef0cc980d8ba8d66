// Stand-in for the core of the Kinematic Character Controller package (KinematicCharacterMotor,
// BaseCharacterController, KinematicCharacterSystem, CharacterTransientGroundingReport): a small working
// motor. Each physics step it calls the controller's callbacks, moves the character's box (the world
// bounds of its capsule) by the velocity the controller returns, sliding along the solid colliders it
// meets and stepping up low ledges, then reports grounding from a short downward probe. The KCC value
// types (HitStabilityReport, KinematicCharacterMotorState...) live in src/KinematicCharacterController.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>What the last downward probe found under the character.</summary>
    public struct CharacterTransientGroundingReport
    {
        public bool FoundAnyGround;
        public bool IsStableOnGround;
        /// <summary>The ground's normal, or the character's up when no ground was found.</summary>
        public Vector3 GroundNormal;
        public Collider GroundCollider;
    }

    /// <summary>The game's character logic: the motor calls these each physics step.</summary>
    public abstract class BaseCharacterController : MonoBehaviour
    {
        public KinematicCharacterMotor Motor { get; private set; }

        /// <summary>Links this controller and the motor that drives it.</summary>
        public void SetupCharacterMotor(KinematicCharacterMotor motor)
        {
            Motor = motor;
            motor.CharacterController = this;
        }

        public abstract void BeforeCharacterUpdate(float deltaTime);
        public abstract void UpdateRotation(ref Quaternion currentRotation, float deltaTime);
        public abstract void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
        public abstract void PostGroundingUpdate(float deltaTime);
        public abstract void AfterCharacterUpdate(float deltaTime);
        public abstract bool IsColliderValidForCollisions(Collider coll);
        public abstract void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);
        public abstract void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);
        public abstract void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport);
    }

    /// <summary>
    /// The character's body: it owns the character's position, rotation and velocity between steps.
    /// It needs a CapsuleCollider and a kinematic Rigidbody on its object (added when missing), so that
    /// the physics step reports the character's trigger contacts.
    /// </summary>
    [RequireComponent(typeof(CapsuleCollider), typeof(Rigidbody))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        const float MaxStableSlopeAngle = 60f;
        const float MaxStepHeight = 0.5f;
        /// <summary>How far down a character that stood on stable ground is pulled back onto it.</summary>
        const float GroundSnapDistance = 0.5f;
        /// <summary>The gap kept between the character's box and what it touches.</summary>
        const float Skin = 0.01f;
        const int MaxMoveIterations = 6;

        /// <summary>The controller this motor drives; found on the same object when not set.</summary>
        public BaseCharacterController CharacterController;

        public Vector3 TransientPosition { get; private set; }
        public Vector3 Velocity { get; private set; }
        public CharacterTransientGroundingReport GroundingStatus { get; private set; }
        public Vector3 CharacterUp => transientRotation * Vector3.up;
        /// <summary>Where the character shows; no interpolation runs here, so this is the transform's place.</summary>
        public Vector3 InterpolatedPosition => transform.position;

        Quaternion transientRotation = Quaternion.identity;
        CapsuleCollider capsule;
        Rigidbody body;
        bool mustUnground;
        float mustUngroundTime;
        Vector3 pendingMove;

        struct Hit
        {
            public Collider collider;
            public float distance;
            public Vector3 normal;
            public Vector3 point;
        }

        void Awake()
        {
            capsule = GetComponent<CapsuleCollider>() ?? gameObject.AddComponent<CapsuleCollider>();
            body = GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            TransientPosition = transform.position;
            transientRotation = transform.rotation;
            GroundingStatus = new CharacterTransientGroundingReport { GroundNormal = CharacterUp };
            LinkController();
        }

        void Start()
        {
            // a host may place the character between its Awake and its first step
            TransientPosition = transform.position;
            transientRotation = transform.rotation;
            LinkController();
        }

        void OnEnable() => KinematicCharacterSystem.RegisterCharacterMotor(this);
        void OnDisable() => KinematicCharacterSystem.UnregisterCharacterMotor(this);

        void LinkController()
        {
            if (CharacterController == null) CharacterController = GetComponent<BaseCharacterController>();
            if (CharacterController != null && CharacterController.Motor != this) CharacterController.SetupCharacterMotor(this);
        }

        /// <summary>Lets the character leave the ground: for the given time (and at least the next step)
        /// the probe neither snaps it to the ground nor reports ground under it.</summary>
        public void ForceUnground(float time = 0.1f)
        {
            mustUnground = true;
            mustUngroundTime = time;
        }

        bool Ungrounding => mustUnground || mustUngroundTime > 0f;

        /// <summary>Places the character at once. No interpolation runs here, so the transform follows
        /// either way.</summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            TransientPosition = position;
            transform.position = position;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            TransientPosition = position;
            transientRotation = rotation;
            transform.position = position;
            transform.rotation = rotation;
        }

        /// <summary>Pushes the character by the offset during the next step, against the colliders.
        /// Pushes asked for before one step add up.</summary>
        public void MoveCharacter(Vector3 offset) => pendingMove += offset;

        public KinematicCharacterMotorState GetState() => new KinematicCharacterMotorState
        {
            Position = TransientPosition,
            Rotation = transientRotation,
            BaseVelocity = Velocity,
            MustUnground = Ungrounding,
            LastMovementIterationFoundAnyGround = GroundingStatus.FoundAnyGround,
            GroundingStatus = GroundingStatus,
        };

        /// <summary>The direction turned onto the surface, keeping its sideways heading.</summary>
        public Vector3 GetDirectionTangentToSurface(Vector3 direction, Vector3 surfaceNormal)
        {
            Vector3 right = Vector3.Cross(direction, CharacterUp);
            return Vector3.Cross(surfaceNormal, right).normalized;
        }

        /// <summary>One physics step of this character, run by the KinematicCharacterSystem.</summary>
        internal void Simulate(float deltaTime)
        {
            if (CharacterController == null) LinkController();
            var controller = CharacterController;
            if (controller == null) return;

            controller.BeforeCharacterUpdate(deltaTime);
            controller.UpdateRotation(ref transientRotation, deltaTime);
            transform.rotation = transientRotation;
            Vector3 velocity = Velocity;
            controller.UpdateVelocity(ref velocity, deltaTime);
            Velocity = velocity;

            var obstacles = Obstacles(controller);
            Vector3 position = Depenetrate(TransientPosition, obstacles);
            bool wasStable = GroundingStatus.IsStableOnGround;
            position = Move(position, Velocity * deltaTime + pendingMove, wasStable && !Ungrounding, obstacles, controller);
            pendingMove = Vector3.zero;
            TransientPosition = Probe(position, wasStable, obstacles, controller);
            if (mustUngroundTime > 0f) mustUngroundTime -= deltaTime;
            mustUnground = false;

            controller.PostGroundingUpdate(deltaTime);
            transform.position = TransientPosition;
            transform.rotation = transientRotation;
            controller.AfterCharacterUpdate(deltaTime);
        }

        // ---------- collision ----------

        /// <summary>The solid colliders the character collides with: not its own, not triggers, not
        /// bodies the physics step moves (those are pushed out of the character there), and only those
        /// the controller accepts.</summary>
        List<Collider> Obstacles(BaseCharacterController controller)
        {
            var own = new HashSet<Collider>(GetComponentsInChildren<Collider>(true));
            return Physics.LiveColliders().Where(c =>
            {
                if (c.isTrigger || own.Contains(c)) return false;
                var rb = c.attachedRigidbody;
                return (rb == null || (rb != body && rb.isKinematic)) && controller.IsColliderValidForCollisions(c);
            }).ToList();
        }

        /// <summary>The character's box with the character at the given position.</summary>
        Bounds BoxAt(Vector3 position)
        {
            var b = capsule.bounds;
            b.center += position - transform.position;
            return b;
        }

        bool IsStableNormal(Vector3 normal) => Vector3.Angle(CharacterUp, normal) <= MaxStableSlopeAngle;

        /// <summary>The first collider the character's box meets when moved from position along the
        /// direction, within the distance.</summary>
        bool Sweep(Vector3 position, Vector3 direction, float distance, List<Collider> obstacles, out Hit hit)
        {
            hit = default;
            var box = BoxAt(position);
            var ray = new Ray(box.center, direction);
            float best = distance;
            bool found = false;
            foreach (var c in obstacles)
            {
                var ob = c.bounds;
                var grown = new Bounds(ob.center, ob.size + box.size);
                if (!grown.IntersectRay(ray, out float d) || d > best) continue;
                var normal = Physics.FaceNormal(grown, ray.GetPoint(d));
                if (Vector3.Dot(normal, direction) >= 0f) continue; // leaving or sliding along it
                best = d;
                found = true;
                var at = box.center + direction * d;
                hit = new Hit { collider = c, distance = d, normal = normal, point = ob.ClosestPoint(at) };
            }
            return found;
        }

        /// <summary>Pushes the character's box out of solid colliders it overlaps, along the shortest way.</summary>
        Vector3 Depenetrate(Vector3 position, List<Collider> obstacles)
        {
            for (int pass = 0; pass < 4; pass++)
            {
                bool moved = false;
                foreach (var c in obstacles)
                {
                    Bounds a = BoxAt(position), b = c.bounds;
                    float best = float.PositiveInfinity;
                    Vector3 push = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                        if (up <= 1E-4f || down <= 1E-4f) { best = 0f; break; }
                        var axis = Vector3.zero;
                        if (up < best) { best = up; axis[i] = up + Skin; push = axis; }
                        axis = Vector3.zero;
                        if (down < best) { best = down; axis[i] = -(down + Skin); push = axis; }
                    }
                    if (best <= 0f) continue;
                    position += push;
                    moved = true;
                }
                if (!moved) break;
            }
            return position;
        }

        /// <summary>Moves by the displacement, sliding along what it hits; a grounded character steps
        /// up ledges no higher than MaxStepHeight.</summary>
        Vector3 Move(Vector3 position, Vector3 displacement, bool canStep, List<Collider> obstacles, BaseCharacterController controller)
        {
            Vector3 remaining = displacement;
            for (int iteration = 0; iteration < MaxMoveIterations && remaining.sqrMagnitude > 1E-10f; iteration++)
            {
                float distance = remaining.magnitude;
                Vector3 direction = remaining / distance;
                if (!Sweep(position, direction, distance + Skin, obstacles, out var hit) || hit.distance - Skin >= distance)
                {
                    position += remaining;
                    break;
                }
                float travel = Mathf.Max(0f, hit.distance - Skin);
                position += direction * travel;
                remaining = direction * (distance - travel);

                var report = new HitStabilityReport { IsStable = IsStableNormal(hit.normal), InnerNormal = hit.normal, OuterNormal = hit.normal };
                if (!report.IsStable && canStep && TryStep(position, remaining, obstacles, out var stepped, out var stepCollider))
                {
                    report.ValidStepDetected = true;
                    report.SteppedCollider = stepCollider;
                    controller.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, position, transientRotation, ref report);
                    controller.OnMovementHit(hit.collider, hit.normal, hit.point, ref report);
                    position = stepped;
                    remaining = Vector3.zero;
                    break;
                }
                controller.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, position, transientRotation, ref report);
                controller.OnMovementHit(hit.collider, hit.normal, hit.point, ref report);

                remaining = Vector3.ProjectOnPlane(remaining, hit.normal);
                if (Vector3.Dot(Velocity, hit.normal) < 0f) Velocity = Vector3.ProjectOnPlane(Velocity, hit.normal);
            }
            return position;
        }

        /// <summary>Up by the step height, across by the sideways part of the move, then down onto stable
        /// ground; true when that ground was found higher than the character stands.</summary>
        bool TryStep(Vector3 position, Vector3 remaining, List<Collider> obstacles, out Vector3 stepped, out Collider ground)
        {
            stepped = position;
            ground = null;
            Vector3 up = CharacterUp;
            Vector3 across = Vector3.ProjectOnPlane(remaining, up);
            float acrossDistance = across.magnitude;
            if (acrossDistance < 1E-5f) return false;
            float rise = Sweep(position, up, MaxStepHeight + Skin, obstacles, out var ceiling) ? Mathf.Max(0f, ceiling.distance - Skin) : MaxStepHeight;
            Vector3 raised = position + up * rise;
            Vector3 acrossDirection = across / acrossDistance;
            if (Sweep(raised, acrossDirection, acrossDistance + Skin, obstacles, out var wall))
                acrossDistance = Mathf.Max(0f, wall.distance - Skin);
            if (acrossDistance < 1E-3f) return false;
            Vector3 moved = raised + acrossDirection * acrossDistance;
            if (!Sweep(moved, -up, rise + Skin, obstacles, out var floor) || !IsStableNormal(floor.normal)) return false;
            float drop = Mathf.Max(0f, floor.distance - Skin);
            if (drop >= rise - 1E-4f) return false; // no higher ground: not a step
            stepped = moved - up * drop;
            ground = floor.collider;
            return true;
        }

        /// <summary>The downward probe: finds the ground under the character, reports it to the
        /// controller and pulls the character onto stable ground unless it is being ungrounded.</summary>
        Vector3 Probe(Vector3 position, bool wasStable, List<Collider> obstacles, BaseCharacterController controller)
        {
            var status = new CharacterTransientGroundingReport { GroundNormal = CharacterUp };
            if (Ungrounding)
            {
                GroundingStatus = status;
                return position;
            }
            Vector3 down = -CharacterUp;
            float reach = (wasStable ? GroundSnapDistance : Skin * 2f) + Skin;
            if (Sweep(position, down, reach, obstacles, out var hit))
            {
                var report = new HitStabilityReport { IsStable = IsStableNormal(hit.normal), InnerNormal = hit.normal, OuterNormal = hit.normal };
                controller.ProcessHitStabilityReport(hit.collider, hit.normal, hit.point, position, transientRotation, ref report);
                status.FoundAnyGround = true;
                status.IsStableOnGround = report.IsStable;
                status.GroundNormal = hit.normal;
                status.GroundCollider = hit.collider;
                if (report.IsStable)
                {
                    position += down * Mathf.Max(0f, hit.distance - Skin);
                    if (Vector3.Dot(Velocity, hit.normal) < 0f) Velocity = Vector3.ProjectOnPlane(Velocity, hit.normal);
                }
                GroundingStatus = status;
                controller.OnGroundHit(hit.collider, hit.normal, hit.point, ref report);
                return position;
            }
            GroundingStatus = status;
            return position;
        }
    }

    /// <summary>Runs every enabled character motor once per physics step. Made on demand when the first
    /// motor is enabled, on an object kept across scene loads.</summary>
    public class KinematicCharacterSystem : MonoBehaviour
    {
        static KinematicCharacterSystem instance;
        readonly List<KinematicCharacterMotor> motors = new List<KinematicCharacterMotor>();

        internal static void RegisterCharacterMotor(KinematicCharacterMotor motor)
        {
            if (instance == null)
            {
                var go = new GameObject("KinematicCharacterSystem");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<KinematicCharacterSystem>();
            }
            if (!instance.motors.Contains(motor)) instance.motors.Add(motor);
        }

        internal static void UnregisterCharacterMotor(KinematicCharacterMotor motor)
        {
            if (instance != null) instance.motors.Remove(motor);
        }

        void FixedUpdate()
        {
            float deltaTime = Time.deltaTime;
            foreach (var motor in motors.ToList())
                if (motor != null && motor.isActiveAndEnabled) motor.Simulate(deltaTime);
        }
    }
}

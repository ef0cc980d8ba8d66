// Stand-in for the Unity engine's physics (Collider and its shapes, Rigidbody, Physics, RaycastHit,
// Collision, LayerMask): colliders have world bounds (axis-aligned boxes), the physics step moves
// rigidbodies by their velocity, pushes them out of solid colliders and sends OnTriggerEnter/Stay/Exit
// and OnCollisionEnter/Exit by overlap; Raycast and OverlapSphere test against those bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component, IEngineComponent
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => transform.GetComponentInParent<Rigidbody>();
        /// <summary>The collider's shape in its own space, before the transform.</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.one);
        public virtual Bounds bounds
        {
            get
            {
                var lb = LocalBounds;
                var b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
        /// <summary>
        /// This uses the axis-aligned bounds, so for a sphere, capsule or rotated box the point
        /// lies on the box around the shape. Unity's ClosestPoint answers for the collider's true
        /// shape.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal bool Live => !destroyed && enabledFlag && gameObject != null && gameObject.activeInHierarchy && !gameObject.IsAsset;
        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (Collider)source;
            enabledFlag = s.enabledFlag; isTrigger = s.isTrigger;
            CopyShape(s);
        }
        internal virtual void CopyShape(Collider s) { }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
        internal override void CopyShape(Collider s) { var b = (BoxCollider)s; center = b.center; size = b.size; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>A sphere's bounds are its centre ± radius × its largest absolute scale, whatever its rotation.</summary>
        public override Bounds bounds
        {
            get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }
        internal override void CopyShape(Collider s) { var b = (SphereCollider)s; center = b.center; radius = b.radius; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>
        /// The capsule always lies along its local Y axis here, while Unity's CapsuleCollider also
        /// has a direction that can lay it along X or Z.
        /// </summary>
        internal override Bounds LocalBounds => new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));
        internal override void CopyShape(Collider s) { var b = (CapsuleCollider)s; center = b.center; radius = b.radius; height = b.height; }
    }

    /// <summary>Without mesh data, a mesh collider is the unit box of its transform.</summary>
    public class MeshCollider : Collider { }

    public class Rigidbody : Component, IEngineComponent
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public bool IsSleeping() => !isKinematic && velocity.sqrMagnitude < 1E-6f && angularVelocity.sqrMagnitude < 1E-6f;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            // The velocity changes at once here. Unity collects the force and applies it in the
            // next physics step, so velocity read right after AddForce still shows the old value
            // there.
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque / mass * Time.fixedDeltaTime; }
        void IEngineComponent.OnActivated() { }
        void IEngineComponent.OnDestroyed() { }
        void IEngineComponent.CopiedFrom(Component source)
        {
            var s = (Rigidbody)source;
            velocity = s.velocity; angularVelocity = s.angularVelocity;
            isKinematic = s.isKinematic; useGravity = s.useGravity; mass = s.mass;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Collision
    {
        internal Collision(Collider collider, Vector3 relativeVelocity) { this.collider = collider; this.relativeVelocity = relativeVelocity; }
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>Layers are named on first use, after the engine's built-in ones.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = names.IndexOf(layerName);
            // An unknown name is added here as a new layer, and the list can grow past 31, while
            // Unity returns -1 for a layer name not defined in the project.
            if (i < 0) { names.Add(layerName); i = names.Count - 1; }
            return i;
        }
    }

    public static class Physics
    {
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool autoSyncTransforms { get; set; }
        /// <summary>Colliders and bodies read their transforms live here, so there is nothing to sync.</summary>
        public static void SyncTransforms() { }
        public static bool queriesHitTriggers { get; set; } = true;
        static readonly HashSet<(Collider, Collider)> triggerPairs = new HashSet<(Collider, Collider)>();
        static readonly HashSet<(Collider, Collider)> contactPairs = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            triggerPairs.Clear(); contactPairs.Clear();
            gravity = new Vector3(0, -9.81f, 0);
        }

        internal static List<Collider> LiveColliders() => EngineHost.FindObjects<Collider>(false).Where(c => c.Live).ToList();

        static bool Hits(Collider c, int layerMask, QueryTriggerInteraction q)
            => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
               && (!c.isTrigger || q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var ray = new Ray(origin, direction);
            float best = maxDistance;
            bool found = false;
            foreach (var c in LiveColliders())
            {
                if (!Hits(c, layerMask, q)) continue;
                var b = c.bounds;
                if (b.Contains(origin)) continue; // a ray that starts inside a collider does not hit it
                // Rays here are tested against axis-aligned bounds, and the normal is taken from
                // the box face, so spheres, capsules and rotated boxes are hit on their enclosing
                // box. Unity tests the actual shape; OverlapSphere differs from Unity in the same
                // way.
                if (b.IntersectRay(ray, out float d) && d <= best)
                {
                    best = d;
                    found = true;
                    var p = ray.GetPoint(d);
                    hitInfo = new RaycastHit { point = p, distance = d, collider = c, normal = FaceNormal(b, p) };
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => LiveColliders().Where(c => Hits(c, layerMask, q) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();

        internal static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            var d = p - b.center;
            float nx = Mathf.Abs(d.x) / Mathf.Max(b.extents.x, 1E-6f), ny = Mathf.Abs(d.y) / Mathf.Max(b.extents.y, 1E-6f), nz = Mathf.Abs(d.z) / Mathf.Max(b.extents.z, 1E-6f);
            if (nx >= ny && nx >= nz) return new Vector3(Mathf.Sign(d.x), 0, 0);
            if (ny >= nz) return new Vector3(0, Mathf.Sign(d.y), 0);
            return new Vector3(0, 0, Mathf.Sign(d.z));
        }

        /// <summary>One physics step: bodies move, are pushed out of solid colliders, then contacts are reported.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var colliders = LiveColliders();
            foreach (var rb in EngineHost.FindObjects<Rigidbody>(false).ToList())
            {
                if (rb.destroyed || rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
                if (rb.angularVelocity.sqrMagnitude > 0)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity) * rb.transform.rotation;
                foreach (var own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
                    foreach (var other in colliders)
                        if (!other.isTrigger && other.attachedRigidbody != rb && own.bounds.Intersects(other.bounds)) PushOut(rb, own, other);
            }
            Report(colliders);
        }

        static void PushOut(Rigidbody rb, Collider own, Collider other)
        {
            Bounds a = own.bounds, b = other.bounds;
            float best = float.PositiveInfinity; Vector3 push = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float up = b.max[i] - a.min[i], down = a.max[i] - b.min[i];
                var axis = Vector3.zero;
                if (up < best) { best = up; axis[i] = 1; push = axis * up; }
                axis = Vector3.zero;
                if (down < best) { best = down; axis[i] = -1; push = axis * down; }
            }
            rb.transform.position += push;
            var n = push.normalized;
            float into = Vector3.Dot(rb.velocity, n);
            if (into < 0) rb.velocity -= n * into;
        }

        static void Report(List<Collider> colliders)
        {
            var nowTrig = new HashSet<(Collider, Collider)>();
            var nowContact = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rbB = b.attachedRigidbody;
                    if (ra == null && rbB == null) continue;
                    if (ra != null && ra == rbB) continue;
                    if (!Touch(a.bounds, b.bounds)) continue;
                    if (a.isTrigger || b.isTrigger) nowTrig.Add((a, b));
                    else if ((ra != null && !ra.isKinematic) || (rbB != null && !rbB.isKinematic)) nowContact.Add((a, b));
                }
            foreach (var p in nowTrig)
                if (triggerPairs.Contains(p)) SendPair(p, "OnTriggerStay");
                else SendPair(p, "OnTriggerEnter");
            foreach (var p in triggerPairs.Where(p => !nowTrig.Contains(p)).ToList())
                if (p.Item1.Live && p.Item2.Live) SendPair(p, "OnTriggerExit");
            triggerPairs.Clear(); triggerPairs.UnionWith(nowTrig);
            // Only Enter and Exit are sent for solid contacts, while Unity also sends
            // OnCollisionStay on every step a contact lasts.
            foreach (var p in nowContact.Where(p => !contactPairs.Contains(p))) SendCollision(p, "OnCollisionEnter");
            foreach (var p in contactPairs.Where(p => !nowContact.Contains(p)).ToList())
                if (p.Item1.Live && p.Item2.Live) SendCollision(p, "OnCollisionExit");
            contactPairs.Clear(); contactPairs.UnionWith(nowContact);
        }

        // touching counts as overlap, so a body resting on the ground keeps its contact
        static bool Touch(Bounds a, Bounds b)
        {
            const float skin = 0.01f;
            return a.min.x <= b.max.x + skin && a.max.x >= b.min.x - skin && a.min.y <= b.max.y + skin && a.max.y >= b.min.y - skin && a.min.z <= b.max.z + skin && a.max.z >= b.min.z - skin;
        }

        static void SendPair((Collider a, Collider b) p, string message)
        {
            Send(p.a, message, p.b);
            Send(p.b, message, p.a);
        }

        static void Send(Collider self, string message, object arg)
        {
            EngineHost.Message(self.gameObject, message, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) EngineHost.Message(rb.gameObject, message, arg);
        }

        static void SendCollision((Collider a, Collider b) p, string message)
        {
            Vector3 va = p.a.attachedRigidbody?.velocity ?? Vector3.zero, vb = p.b.attachedRigidbody?.velocity ?? Vector3.zero;
            Send(p.a, message, new Collision(p.b, va - vb));
            Send(p.b, message, new Collision(p.a, vb - va));
        }
    }
}

// Stand-in for the Unity engine: plain rigidbody motion, sphere and box colliders, contact messages, queries and the nav mesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>Radians per second; only y turns the body.</summary>
        public Vector3 angularVelocity;
        public float drag, angularDrag = 0.05f, mass = 1;
        public bool useGravity = true, isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>A force over one fixed step (ForceMode.Force).</summary>
        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * (Time.fixedDeltaTime / mass); }
        /// <summary>A torque over one fixed step, with unit inertia.</summary>
        public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime; }
    }

    public class HingeJoint : Component { }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        /// <summary>The nearest Rigidbody on this object or an ancestor.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t is not null; t = t.parentT)
                    if (t.go.GetComponent<Rigidbody>() is Rigidbody r && r) return r;
                return null;
            }
        }
        internal bool Usable => enabled && !destroyed && go.live;
    }

    /// <summary>A ball around its transform; the radius grows with the largest axis of lossyScale.</summary>
    public class SphereCollider : Collider { public float radius = 0.5f; }
    /// <summary>A box centred on its transform, kept upright along the world axes, scaled by lossyScale.</summary>
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        /// <summary>The other side's collider, object and transform.</summary>
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.attachedRigidbody?.transform ?? collider?.transform;
    }

    public static class Physics
    {
        internal static readonly HashSet<(int, int)> contacts = new HashSet<(int, int)>();

        /// <summary>A usable collider with its body and world shape: a ball (radius >= 0) or an upright box (half size).</summary>
        struct Shape
        {
            public Collider c;
            public Rigidbody body;
            public Vector3 center, half;
            public float radius;
            public Shape(Collider c)
            {
                this.c = c;
                body = c.attachedRigidbody;
                center = c.transform.position;
                Vector3 s = c.transform.lossyScale;
                s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                radius = c is SphereCollider sc ? Math.Abs(sc.radius) * Math.Max(s.x, Math.Max(s.y, s.z)) : -1;
                half = c is BoxCollider bc ? Vector3.Scale(bc.size, s) / 2 : Vector3.zero;
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            }
            public bool Dynamic => body && !body.isKinematic;
        }
        static Shape[] Live() => Engine.components.OfType<Collider>().Where(c => c.Usable).Select(c => new Shape(c)).ToArray();
        static bool BallMeetsBox(Vector3 c, float r, Vector3 bc, Vector3 h)
        {
            Vector3 p = new Vector3(Mathf.Clamp(c.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(c.y, bc.y - h.y, bc.y + h.y), Mathf.Clamp(c.z, bc.z - h.z, bc.z + h.z));
            return (p - c).sqrMagnitude <= r * r;
        }
        static bool Touching(Shape a, Shape b)
        {
            if (a.radius >= 0 && b.radius >= 0) return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            if (a.radius >= 0) return BallMeetsBox(a.center, a.radius, b.center, b.half);
            if (b.radius >= 0) return BallMeetsBox(b.center, b.radius, a.center, a.half);
            Vector3 d = a.center - b.center, h = a.half + b.half;
            return Math.Abs(d.x) <= h.x && Math.Abs(d.y) <= h.y && Math.Abs(d.z) <= h.z;
        }

        static float Free(RigidbodyConstraints c, int flag, float v) => ((int)c & flag) != 0 ? 0 : v;
        /// <summary>Moves the bodies one fixed step, then sends the Enter messages of new contacts.</summary>
        internal static void Step(float dt)
        {
            foreach (var rb in Engine.components.OfType<Rigidbody>().ToArray())
            {
                if (rb.destroyed || rb.isKinematic || !rb.go.live) continue;
                var c = rb.constraints;
                Vector3 v = rb.velocity, w = rb.angularVelocity * Math.Max(0, 1 - rb.angularDrag * dt);
                // Gravity is fixed at 9.81 downward here, while Unity reads Physics.gravity.
                if (rb.useGravity) v.y -= 9.81f * dt;
                v *= Math.Max(0, 1 - rb.drag * dt);
                v = new Vector3(Free(c, 2, v.x), Free(c, 4, v.y), Free(c, 8, v.z));
                w = new Vector3(Free(c, 16, w.x), Free(c, 32, w.y), Free(c, 64, w.z));
                rb.velocity = v;
                rb.angularVelocity = w;
                rb.transform.position += v * dt;
                if (w.y != 0) rb.transform.rotation = Quaternion.AngleAxis(w.y * dt * Mathf.Rad2Deg, Vector3.up) * rb.transform.rotation;
            }
            // Contacts found below only send messages: bodies are never pushed apart or bounced,
            // unlike in Unity, so they pass through each other.
            var cols = Live();
            var touching = new HashSet<(int, int)>();
            var begun = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Shape a = cols[i], b = cols[j];
                    // A pair needs a non-kinematic body here, while Unity also sends trigger
                    // messages for pairs where one side has a kinematic body and either collider
                    // is a trigger.
                    if (!(a.Dynamic || b.Dynamic) || (a.body && ReferenceEquals(a.body, b.body)) || !Touching(a, b)) continue;
                    var key = (a.c.order, b.c.order);
                    touching.Add(key);
                    if (!contacts.Contains(key)) begun.Add((a.c, b.c));
                }
            contacts.Clear();
            contacts.UnionWith(touching);
            // Only Enter messages are sent here; OnCollisionStay, OnCollisionExit, OnTriggerStay
            // and OnTriggerExit never arrive, unlike in Unity.
            foreach (var (a, b) in begun) { Deliver(a, b); Deliver(b, a); }
        }
        /// <summary>Sends to every script on the collider's object and on its rigidbody's object, disabled ones too.</summary>
        static void Deliver(Collider self, Collider other)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            object arg = trigger ? other : new Collision(other);
            var targets = self.go.comps.ToList();
            var body = self.attachedRigidbody;
            if (body && body.go != self.go) targets.AddRange(body.go.comps);
            foreach (var c in targets)
                if (!c.destroyed) Engine.Send(c, trigger ? "OnTriggerEnter" : "OnCollisionEnter", arg);
        }

        /// <summary>Enabled colliders (triggers too) on live objects in the layer mask that meet the ball.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) =>
            Live().Where(s => (layerMask & (1 << s.c.go.layer)) != 0 && (s.radius >= 0
                ? (s.center - position).sqrMagnitude <= (s.radius + radius) * (s.radius + radius)
                : BallMeetsBox(position, radius, s.center, s.half))).Select(s => s.c).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(origin, direction, out hitInfo, float.PositiveInfinity);
        /// <summary>The nearest enabled non-trigger collider along the ray; ones holding the origin are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            Vector3 d = direction.normalized;
            hitInfo = default;
            float best = maxDistance;
            bool any = false;
            foreach (var s in Live())
            {
                // Triggers are always skipped here, while Unity's Raycast hits triggers by default
                // through Physics.queriesHitTriggers; Unity also skips the Ignore Raycast layer by
                // default, which this stub does not.
                if (s.c.isTrigger || !RayHits(s, origin, d, out float t) || t > best) continue;
                best = t;
                any = true;
                hitInfo = new RaycastHit { point = origin + d * t, distance = t, collider = s.c };
            }
            return any;
        }
        static bool RayHits(Shape s, Vector3 o, Vector3 d, out float t)
        {
            Vector3 c = s.center, h = s.half;
            float r = s.radius;
            t = 0;
            if (r >= 0)
            {
                Vector3 oc = o - c;
                float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r, disc = b * b - cc;
                if (cc <= 0 || b > 0 || disc < 0) return false;
                t = -b - Mathf.Sqrt(disc);
                return true;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, lo = { c.x - h.x, c.y - h.y, c.z - h.z }, hi = { c.x + h.x, c.y + h.y, c.z + h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f) { if (os[i] < lo[i] || os[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            t = near;
            return near >= 0;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    /// <summary>No real mesh: a path is the straight line from start to end.</summary>
    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // The area mask is ignored and a path is always found, while Unity returns false when
            // no path can be built on its navigation mesh.
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }
    }
}

// Stand-in for Unity's plain physics (UnityEngine): colliders are boxes in the world, trigger and
// collision messages are sent on each fixed step as the boxes begin, go on and stop overlapping,
// Raycast and CheckBox test the boxes, and a Rigidbody integrates its forces with no contact response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force }

    [System.Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        /// <summary>As in Unity: the rigidbody's transform when the collider has one, else the collider's.</summary>
        public Transform transform;
    }

    public class Collision
    {
        public GameObject gameObject { get; }
        internal Collision(Collider other) { gameObject = other.gameObject; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { Physics.Hook(); }

        internal Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        internal Physics.Box WorldBox
        {
            get
            {
                Vector3 s = Vector3.Scale(LocalSize, transform.lossyScale);
                return new Physics.Box(transform.TransformPoint(LocalCenter), transform.rotation,
                    new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) * 0.5f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }

    /// <summary>
    /// With no overrides, a MeshCollider here is a unit cube scaled by its transform, not the
    /// mesh's shape as in Unity.
    /// </summary>
    public class MeshCollider : Collider { }

    /// <summary>Keeps the torques set on it; it drives nothing. rpm follows the body's speed along the wheel.</summary>
    public class WheelCollider : Collider
    {
        /// <summary>
        /// The radius is fixed here, while Unity's WheelCollider has a settable radius; with 0.5, a
        /// body moving 5 units per second along the wheel's forward gives 5 / (2π·0.5) · 60 ≈ 95.5
        /// rpm.
        /// </summary>
        const float k_Radius = 0.5f;
        public float motorTorque, brakeTorque;
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                return body == null ? 0 : Vector3.Dot(body.m_Velocity, transform.forward) / (2 * Mathf.PI * k_Radius) * 60;
            }
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public Vector3 centerOfMass, angularVelocity;
        public RigidbodyConstraints constraints;
        internal Vector3 m_Velocity, m_Force, m_Torque;

        public Rigidbody() { Physics.Hook(); }

        public void AddForce(Vector3 force) { m_Force += force; }
        /// <summary>
        /// The mode is ignored; ForceMode.Force, the only one here, is the continuous force that
        /// Integrate applies as m_Force / mass over dt.
        /// </summary>
        public void AddRelativeForce(Vector3 force, ForceMode mode) { m_Force += transform.rotation * force; }
        public void AddTorque(Vector3 torque) { m_Torque += torque; }

        // The inertia is taken as the mass about every axis.
        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                Vector3 acc = m_Force / mass + (useGravity ? Physics.gravity : Vector3.zero);
                m_Velocity = (m_Velocity + acc * dt) * Mathf.Clamp01(1 - drag * dt);
                Vector3 w = (angularVelocity + m_Torque / mass * dt) * Mathf.Clamp01(1 - angularDrag * dt);
                if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
                if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
                if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
                angularVelocity = w;
                transform.position += m_Velocity * dt;
                if (w.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
                }
            }
            m_Force = m_Torque = Vector3.zero;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Fixed and read-only here; Unity's Physics.gravity can be set.
        /// </summary>
        public static Vector3 gravity => new Vector3(0, -9.81f, 0);

        class Contact
        {
            public Collider A, B;
            public bool Trigger;
        }

        static List<Contact> s_Contacts = new List<Contact>();
        static bool s_Hooked;

        internal struct Box
        {
            public Vector3 C, H;
            public Quaternion R;
            public Box(Vector3 c, Quaternion r, Vector3 h) { C = c; R = r; H = h; }
            public Vector3 Axis(int i) => R * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
            public float Radius(Vector3 l) => H.x * Mathf.Abs(Vector3.Dot(Axis(0), l)) + H.y * Mathf.Abs(Vector3.Dot(Axis(1), l)) + H.z * Mathf.Abs(Vector3.Dot(Axis(2), l));
        }

        /// <summary>Joins the fixed steps once the first collider or rigidbody is made.</summary>
        internal static void Hook()
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.FixedStep += Step;
                Engine.Cleared += () => s_Contacts.Clear();
            }
        }

        static IEnumerable<T> Live<T>() => Engine.SceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());
        static IEnumerable<Collider> Colliders() => Live<Collider>().Where(c => c.enabled);

        static void Step(float dt)
        {
            foreach (var body in Live<Rigidbody>().ToArray())
            {
                body.Integrate(dt);
            }
            var cols = Colliders().ToArray();
            var boxes = cols.Select(c => c.WorldBox).ToArray();
            var now = new List<Contact>();
            for (int i = 0; i < cols.Length; i++)
            {
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody ra = cols[i].attachedRigidbody, rb = cols[j].attachedRigidbody;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // As in Unity: a rigidbody on one side (a moving one for a collision), not the same body on both.
                    bool counts = ra != rb && (trigger || ra != null && !ra.isKinematic || rb != null && !rb.isKinematic);
                    if (counts && Overlap(boxes[i], boxes[j]))
                    {
                        now.Add(Find(s_Contacts, cols[i], cols[j]) ?? new Contact { A = cols[i], B = cols[j], Trigger = trigger });
                    }
                }
            }
            var before = s_Contacts;
            s_Contacts = now;
            foreach (var c in now)
            {
                Notify(c, before.Contains(c) ? "Stay" : "Enter");
            }
            foreach (var c in before.Where(c => !now.Contains(c)))
            {
                Notify(c, "Exit");
            }
        }

        static Contact Find(List<Contact> list, Collider a, Collider b) =>
            list.FirstOrDefault(c => ReferenceEquals(c.A, a) && ReferenceEquals(c.B, b) || ReferenceEquals(c.A, b) && ReferenceEquals(c.B, a));

        static void Notify(Contact c, string phase)
        {
            string message = (c.Trigger ? "OnTrigger" : "OnCollision") + phase;
            Deliver(c.A, c.B, message, c.Trigger);
            Deliver(c.B, c.A, message, c.Trigger);
        }

        // To the collider's own object and to its rigidbody's object when that is another.
        static void Deliver(Collider self, Collider other, string message, bool trigger)
        {
            object arg = trigger ? (object)other : new Collision(other);
            GameObject own = self.gameObject, body = self.attachedRigidbody?.gameObject;
            foreach (var g in body != null && body != own ? new[] { own, body } : new[] { own })
            {
                if (g == null || !g.activeInHierarchy)
                {
                    continue;
                }
                foreach (var comp in g.GetComponents<Component>())
                {
                    Engine.Send(comp, message, arg);
                }
            }
        }

        static bool Overlap(Box a, Box b)
        {
            Vector3 d = b.C - a.C;
            var axes = new List<Vector3>();
            for (int i = 0; i < 3; i++)
            {
                axes.Add(a.Axis(i));
                axes.Add(b.Axis(i));
                for (int j = 0; j < 3; j++)
                {
                    axes.Add(Vector3.Cross(a.Axis(i), b.Axis(j)));
                }
            }
            return axes.All(l => l.sqrMagnitude < 1e-8f || Mathf.Abs(Vector3.Dot(d, l)) <= a.Radius(l) + b.Radius(l));
        }

        // Slab test in the box's own frame; a ray starting inside a box does not hit it, as in Unity.
        static bool RayBox(Box b, Vector3 origin, Vector3 direction, out float t)
        {
            Quaternion inv = Quaternion.Inverse(b.R);
            Vector3 o = inv * (origin - b.C), d = inv * direction;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (Mathf.Abs(o[i]) > b.H[i]) { t = 0; return false; }
                    continue;
                }
                float t1 = (-b.H[i] - o[i]) / d[i], t2 = (b.H[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near <= far && near >= 0;
        }

        /// <summary>The nearest hit on a collider of layerMask (triggers too, as Unity's default queriesHitTriggers).</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            float best = maxDistance;
            foreach (var c in Colliders().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                if (RayBox(c.WorldBox, origin, direction, out float t) && t <= best)
                {
                    best = t;
                    Rigidbody body = c.attachedRigidbody;
                    hitInfo = new RaycastHit { point = origin + direction * t, transform = body != null ? body.transform : c.transform };
                }
            }
            return hitInfo.transform != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            var box = new Box(center, orientation, halfExtents);
            return Colliders().Any(c => (layerMask >> c.gameObject.layer & 1) != 0 && Overlap(box, c.WorldBox));
        }
    }
}

// Stand-in for the Unity engine: a plain physics of boxes and capsules (queries, bodies, triggers and
// contacts). It is not Unity's physics engine.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's four force modes exist here; Force and Acceleration are absent.
    /// </summary>
    public enum ForceMode { Impulse = 1, VelocityChange = 2 }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal bool Live { get { return this != null && enabled && gameObject.activeInHierarchy; } }
        internal abstract Physics.Shape World();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override Physics.Shape World()
        {
            return new Physics.Shape { box = true, c = transform.TransformPoint(center), rot = transform.rotation, h = Physics.Abs(Vector3.Scale(size, transform.lossyScale)) / 2 };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;

        internal override Physics.Shape World()
        {
            Vector3 s = Physics.Abs(transform.lossyScale);
            float r = radius * Math.Max(Physics.Get(s, (direction + 1) % 3), Physics.Get(s, (direction + 2) % 3));
            float half = Math.Max(height * Physics.Get(s, direction) / 2 - r, 0);
            Vector3 c = transform.TransformPoint(center), axis = Quaternion.Rotate(transform.rotation, Physics.Axis(direction));
            return new Physics.Shape { c = c, rot = transform.rotation, a = c - axis * half, b = c + axis * half, r = r };
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
                velocity += Change(force, mode);
        }

        public void AddForce(float x, float y, float z, ForceMode mode)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode)
        {
            if (!isKinematic)
                angularVelocity += Change(transform.TransformDirection(new Vector3(x, y, z)), mode);
        }

        /// <summary>
        /// The position is ignored, so only the linear velocity changes; Unity also applies the
        /// torque that the offset from the centre of mass produces.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
        }

        /// <summary>
        /// With a radius of zero nothing is applied here, because no distance is below zero, while
        /// Unity applies the full force at any distance when the radius is zero.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 d = transform.position - explosionPosition;
            float m = d.magnitude;
            if (m < explosionRadius)
                AddForce((d + new Vector3(0, upwardsModifier, 0)).normalized * (explosionForce * (1 - m / explosionRadius)), mode);
        }

        // Torque uses the mass in place of an inertia tensor.
        Vector3 Change(Vector3 f, ForceMode mode)
        {
            return mode == ForceMode.Impulse ? f / mass : f;
        }
    }

    /// <summary>
    /// Has no members here, and the simulation step never reads joints, so two bodies joined by one
    /// still move independently, unlike Unity.
    /// </summary>
    public class FixedJoint : Component
    {
    }

    /// <summary>
    /// Empty like the fixed joint above: no anchor, axis or limits, and no constraint acts on
    /// either body during the step.
    /// </summary>
    public class HingeJoint : Component
    {
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider _collider, Vector3 _point, Vector3 _normal, float _distance)
        {
            collider = _collider;
            point = _point;
            normal = _normal;
            distance = _distance;
            rigidbody = _collider.attachedRigidbody;
        }

        public Collider collider { get; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Rigidbody rigidbody { get; }
        public float distance { get; }
    }

    public class Collision
    {
        internal Collision(Collider _other, Vector3 _relativeVelocity, Vector3 _impulse)
        {
            collider = _other;
            Rigidbody rb = _other.attachedRigidbody;
            transform = rb != null ? rb.transform : _other.transform;
            relativeVelocity = _relativeVelocity;
            impulse = _impulse;
        }

        public Collider collider { get; }
        public Transform transform { get; }
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse { get; }
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is fixed downward here, where Unity reads the settable Physics.gravity vector;
        /// the angular speed cap and friction match Unity's defaults.
        /// </summary>
        const float Gravity = -9.81f, Friction = 0.6f, MaxAngularVelocity = 7, Skin = 0.001f;

        static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>(new PairComparer());
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>(new PairComparer());
        static int[] ignoredLayers = new int[32];

        // World shape of a collider: an oriented box (c, rot, half extents h) or a capsule (segment a-b, radius r).
        internal struct Shape
        {
            public bool box;
            public Vector3 c, h, a, b;
            public Quaternion rot;
            public float r;
        }

        sealed class Contact
        {
            public Collider a, b;
            public Rigidbody ra, rb;
            public Vector3 normal, rel;
            public float impulse;
            public bool trigger, started;
        }

        sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) p, (Collider, Collider) q) { return ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2); }
            public int GetHashCode((Collider, Collider) p) { return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2); }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return First(Sweep(new[] { origin }, direction, maxDistance, layerMask, s => s, false), out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            Vector3 d = end - start;
            return Sweep(new[] { start }, d, d.magnitude, layerMask, s => s, false).Length > 0;
        }

        // The box is swept as a ray against each target grown by the box: a box target by the box's extent
        // along each of its axes, a capsule by the largest half extent.
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 ex = Quaternion.Rotate(orientation, Axis(0)) * halfExtents.x, ey = Quaternion.Rotate(orientation, Axis(1)) * halfExtents.y, ez = Quaternion.Rotate(orientation, Axis(2)) * halfExtents.z;
            float m = Math.Max(Math.Abs(halfExtents.x), Math.Max(Math.Abs(halfExtents.y), Math.Abs(halfExtents.z)));
            Func<Shape, Shape> grow = s =>
            {
                if (s.box)
                    s.h = s.h + Abs(Local(s, ex)) + Abs(Local(s, ey)) + Abs(Local(s, ez));
                else
                    s.r += m;
                return s;
            };
            return First(Sweep(new[] { center }, direction, maxDistance, layerMask, grow, false), out hitInfo);
        }

        // Rays from five points along point1-point2 against targets grown by the radius; colliders the capsule
        // overlaps at the start come first with distance 0, point zero and the normal against the direction.
        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3[] origins = new Vector3[5];
            for (int i = 0; i < 5; i++)
                origins[i] = point1 + (point2 - point1) * (i / 4f);
            // Results come back sorted nearest first from Sweep, whereas Unity leaves the order of
            // CapsuleCastAll results undefined.
            return Sweep(origins, direction, maxDistance, layerMask, s =>
            {
                if (s.box)
                    s.h = s.h + new Vector3(radius, radius, radius);
                else
                    s.r += radius;
                return s;
            }, true);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in All<Collider>(layerMask))
                if ((Closest(c.World(), position) - position).magnitude <= radius)
                    found.Add(c);
            return found.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore)
                ignored.Add((collider1, collider2));
            else
            {
                ignored.Remove((collider1, collider2));
                ignored.Remove((collider2, collider1));
            }
        }

        // The layer collision matrix: colliders on these two layers make no contacts and no trigger messages.
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers[layer1] |= 1 << layer2;
            ignoredLayers[layer2] |= 1 << layer1;
        }

        internal static void ResetState()
        {
            ignored.Clear();
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            contacts.Clear();
        }

        // One fixed step: move the bodies, then find overlapping pairs (world AABBs), push the moving bodies
        // out along the axis of least penetration and send the trigger and collision messages.
        internal static void Simulate(float _dt)
        {
            foreach (Rigidbody rb in All<Rigidbody>(-1))
                if (!rb.isKinematic)
                    Integrate(rb, _dt);

            List<Collider> cols = All<Collider>(-1);
            int n = cols.Count;
            Vector3[] min = new Vector3[n], max = new Vector3[n];
            Rigidbody[] body = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                Bounds(cols[i].World(), out min[i], out max[i]);
                body[i] = cols[i].attachedRigidbody;
            }

            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>(new PairComparer());
            List<Contact> found = new List<Contact>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = body[i], rb = body[j];
                    if (ra == rb || !a.Live || !b.Live || Has(ignored, a, b) || (ignoredLayers[a.gameObject.layer] & 1 << b.gameObject.layer) != 0)
                        continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    float wa = Weight(ra), wb = Weight(rb), w = wa + wb;
                    if (!trigger && w == 0)
                        continue;

                    // The contact axis is the one of least penetration once this step's approach along it is taken
                    // off, so that a small fast body is pushed back the way it came in.
                    int axis = 0;
                    float depth = 0, best = float.MaxValue, gap = float.MaxValue;
                    Vector3 rel = Velocity(ra) - Velocity(rb);
                    for (int k = 0; k < 3; k++)
                    {
                        float o = Math.Min(Get(max[i], k) - Get(min[j], k), Get(max[j], k) - Get(min[i], k));
                        gap = Math.Min(gap, o);
                        if (o - Math.Abs(Get(rel, k)) * _dt < best)
                        {
                            best = o - Math.Abs(Get(rel, k)) * _dt;
                            depth = o;
                            axis = k;
                        }
                    }
                    if (gap <= -Skin)
                        continue;

                    now.Add((a, b));
                    Contact c = new Contact { a = a, b = b, ra = ra, rb = rb, trigger = trigger, started = !Has(contacts, a, b) };
                    c.normal = Axis(axis) * (Get(min[i] + max[i], axis) < Get(min[j] + max[j], axis) ? -1 : 1);
                    c.rel = rel;
                    found.Add(c);
                    if (!trigger && depth > 0)
                    {
                        Push(ra, c.normal * (depth * wa / w), body, min, max);
                        Push(rb, c.normal * (-depth * wb / w), body, min, max);
                    }
                }

            // Inelastic contacts with friction, solved a few times over so that stacks come to rest.
            for (int it = 0; it < 10; it++)
                foreach (Contact c in found)
                {
                    float wa = Weight(c.ra), wb = Weight(c.rb), w = wa + wb;
                    Vector3 rel = Velocity(c.ra) - Velocity(c.rb);
                    float vn = Vector3.Dot(rel, c.normal);
                    if (c.trigger || w == 0 || vn >= 0)
                        continue;
                    float impulse = -vn / w;
                    Vector3 tangent = rel - c.normal * vn, dv = c.normal * impulse;
                    float speed = tangent.magnitude;
                    if (speed > 0)
                        dv += tangent * (-Math.Min(speed / w, Friction * impulse) / speed);
                    if (wa > 0)
                        c.ra.velocity += dv * wa;
                    if (wb > 0)
                        c.rb.velocity -= dv * wb;
                    c.impulse += impulse;
                }

            // Trigger pairs only get OnTriggerEnter here and colliding pairs never get
            // OnCollisionExit, while Unity also sends OnTriggerStay on every step a trigger
            // overlap lasts and OnCollisionExit once a contact ends.
            foreach (Contact c in found)
                if (c.trigger)
                {
                    if (c.started)
                    {
                        Send(c.a, "OnTriggerEnter", c.b);
                        Send(c.b, "OnTriggerEnter", c.a);
                    }
                }
                else
                {
                    string message = c.started ? "OnCollisionEnter" : "OnCollisionStay";
                    Send(c.a, message, new Collision(c.b, c.rel, c.normal * c.impulse));
                    Send(c.b, message, new Collision(c.a, -c.rel, c.normal * -c.impulse));
                }

            foreach ((Collider, Collider) p in contacts)
                if (!Has(now, p.Item1, p.Item2) && (p.Item1.isTrigger || p.Item2.isTrigger) && p.Item1.Live && p.Item2.Live)
                {
                    Send(p.Item1, "OnTriggerExit", p.Item2);
                    Send(p.Item2, "OnTriggerExit", p.Item1);
                }
            contacts = now;
        }

        static void Integrate(Rigidbody rb, float dt)
        {
            Vector3 v = rb.velocity;
            if (rb.useGravity)
                v += new Vector3(0, Gravity * dt, 0);
            rb.velocity = v * Math.Max(0, 1 - rb.drag * dt);
            Vector3 w = rb.angularVelocity * Math.Max(0, 1 - rb.angularDrag * dt);
            if (w.magnitude > MaxAngularVelocity)
                w = w.normalized * MaxAngularVelocity;
            rb.angularVelocity = w;
            rb.transform.position += rb.velocity * dt;
            if (w.magnitude > 0)
                rb.transform.rotation = Quaternion.Multiply(Quaternion.AngleAxis(w.magnitude * dt * 57.29578f, w.normalized), rb.transform.rotation);
        }

        static Vector3 Velocity(Rigidbody rb)
        {
            return rb != null ? rb.velocity : Vector3.zero;
        }

        static float Weight(Rigidbody rb)
        {
            return rb != null && !rb.isKinematic ? 1 / rb.mass : 0;
        }

        static void Push(Rigidbody rb, Vector3 delta, Rigidbody[] body, Vector3[] min, Vector3[] max)
        {
            if (Weight(rb) == 0)
                return;
            rb.transform.position += delta;
            for (int k = 0; k < body.Length; k++)
                if (ReferenceEquals(body[k], rb))
                {
                    min[k] += delta;
                    max[k] += delta;
                }
        }

        static void Send(Collider c, string message, object arg)
        {
            c.gameObject.SendScriptMessage(message, arg);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
                rb.gameObject.SendScriptMessage(message, arg);
        }

        static bool Has(HashSet<(Collider, Collider)> set, Collider a, Collider b)
        {
            return set.Contains((a, b)) || set.Contains((b, a));
        }

        // Components of type T on active scene objects whose layer is in the mask (enabled colliders only).
        static List<T> All<T>(int mask) where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Engine.SceneObjects)
                if (go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
                    foreach (Component c in go.components)
                        if (c is T t && !(c is Collider col && !col.enabled))
                            list.Add(t);
            return list;
        }

        // Rays from each origin against every collider's grown shape; per collider the nearest hit, the point
        // taken on its real surface. Sorted nearest first.
        static RaycastHit[] Sweep(Vector3[] origins, Vector3 direction, float maxDistance, int layerMask, Func<Shape, Shape> grow, bool startHits)
        {
            Vector3 d = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in All<Collider>(layerMask))
            {
                Shape s = c.World(), g = grow(s);
                RaycastHit best = default(RaycastHit);
                foreach (Vector3 o in origins)
                {
                    if (startHits && Inside(g, o))
                    {
                        best = new RaycastHit(c, Vector3.zero, -d, 0);
                        break;
                    }
                    Vector3 normal;
                    float t = Ray(g, o, d, out normal);
                    if (t >= 0 && t <= maxDistance && ((object)best.collider == null || t < best.distance))
                        best = new RaycastHit(c, Closest(s, o + d * t), normal, t);
                }
                if ((object)best.collider != null)
                    hits.Add(best);
            }
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits.ToArray();
        }

        static bool First(RaycastHit[] hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        // Distance along the unit direction d to where the ray enters the shape; -1 on a miss or when the
        // origin is inside.
        static float Ray(Shape s, Vector3 o, Vector3 d, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (s.box)
            {
                Vector3 lo = Local(s, o - s.c), ld = Local(s, d);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                for (int i = 0; i < 3; i++)
                {
                    float oi = Get(lo, i), di = Get(ld, i), hi = Get(s.h, i);
                    if (Math.Abs(di) < 1e-9f)
                    {
                        if (Math.Abs(oi) > hi)
                            return -1;
                        continue;
                    }
                    float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                    if (Math.Min(t1, t2) > enter)
                    {
                        enter = Math.Min(t1, t2);
                        axis = i;
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter < 0 || enter > exit)
                    return -1;
                normal = Quaternion.Rotate(s.rot, Axis(axis) * -Math.Sign(Get(ld, axis)));
                return enter;
            }
            if (Inside(s, o))
                return -1;
            float best = Math.Min(RaySphere(o, d, s.a, s.r), RaySphere(o, d, s.b, s.r));
            Vector3 ba = s.b - s.a, oa = o - s.a;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float k2 = baba - bard * bard, k1 = baba * Vector3.Dot(d, oa) - baoa * bard, k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - s.r * s.r * baba;
            float h = k1 * k1 - k2 * k0;
            if (k2 > 1e-9f * baba && h >= 0)
            {
                float t = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + t * bard;
                if (t >= 0 && y >= 0 && y <= baba)
                    best = Math.Min(best, t);
            }
            if (float.IsPositiveInfinity(best))
                return -1;
            Vector3 p = o + d * best;
            normal = (p - Segment(s.a, s.b, p)).normalized;
            return best;
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), h = b * b - (Vector3.Dot(oc, oc) - r * r);
            if (h < 0)
                return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(h);
            return t >= 0 ? t : float.PositiveInfinity;
        }

        static bool Inside(Shape s, Vector3 p)
        {
            if (!s.box)
                return (p - Segment(s.a, s.b, p)).magnitude <= s.r;
            Vector3 l = Local(s, p - s.c);
            return Math.Abs(l.x) <= s.h.x && Math.Abs(l.y) <= s.h.y && Math.Abs(l.z) <= s.h.z;
        }

        static Vector3 Closest(Shape s, Vector3 p)
        {
            if (Inside(s, p))
                return p;
            if (s.box)
            {
                Vector3 l = Local(s, p - s.c);
                l = new Vector3(Math.Max(-s.h.x, Math.Min(s.h.x, l.x)), Math.Max(-s.h.y, Math.Min(s.h.y, l.y)), Math.Max(-s.h.z, Math.Min(s.h.z, l.z)));
                return s.c + Quaternion.Rotate(s.rot, l);
            }
            Vector3 q = Segment(s.a, s.b, p), d = p - q;
            return q + d * (s.r / d.magnitude);
        }

        static void Bounds(Shape s, out Vector3 min, out Vector3 max)
        {
            if (s.box)
            {
                Vector3 e = Abs(Quaternion.Rotate(s.rot, Axis(0))) * s.h.x + Abs(Quaternion.Rotate(s.rot, Axis(1))) * s.h.y + Abs(Quaternion.Rotate(s.rot, Axis(2))) * s.h.z;
                min = s.c - e;
                max = s.c + e;
                return;
            }
            Vector3 r = new Vector3(s.r, s.r, s.r);
            min = new Vector3(Math.Min(s.a.x, s.b.x), Math.Min(s.a.y, s.b.y), Math.Min(s.a.z, s.b.z)) - r;
            max = new Vector3(Math.Max(s.a.x, s.b.x), Math.Max(s.a.y, s.b.y), Math.Max(s.a.z, s.b.z)) + r;
        }

        static Vector3 Segment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l = Vector3.Dot(ab, ab);
            return l > 0 ? a + ab * Math.Max(0, Math.Min(1, Vector3.Dot(p - a, ab) / l)) : a;
        }

        static Vector3 Local(Shape s, Vector3 v)
        {
            return Quaternion.Rotate(Quaternion.Inverse(s.rot), v);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        internal static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        internal static Vector3 Axis(int i)
        {
            return new Vector3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0);
        }
    }
}

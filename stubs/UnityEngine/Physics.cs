// Stand-in for Unity's physics (UnityEngine: Rigidbody, ConstantForce, Collider, SphereCollider, BoxCollider,
// PhysicMaterial, Collision, Physics). Plain: point bodies with a scalar inertia, spheres and axis-aligned boxes,
// push-out of static colliders, impulses between bodies, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public float mass = 1, drag, angularDrag = 0.05f, maxAngularVelocity = 7;
        public bool useGravity = true, isKinematic;
        Vector3 _velocity, _angularVelocity, dv;
        internal bool sleeping;
        public Vector3 velocity { get => _velocity; set { _velocity = value; sleeping = false; } }
        public Vector3 angularVelocity { get => _angularVelocity; set => _angularVelocity = value; }
        public void Sleep() { sleeping = true; _velocity = _angularVelocity = Vector3.zero; }
        internal bool Moves => !isKinematic && !sleeping && gameObject.activeInHierarchy;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            dv += mode == ForceMode.Force ? force / mass * Time.fixedDeltaTime : mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime
                : mode == ForceMode.Impulse ? force / mass : force;
            sleeping = false;
        }

        public void AddExplosionForce(float force, Vector3 position, float radius)
        {
            Vector3 d = transform.position - position;
            // A radius of 0 gives no force at all in this stub, whereas Unity applies the full
            // force at radius 0, however far the body is from the explosion.
            if (d.magnitude < radius) AddForce(d.normalized * force * (1 - d.magnitude / radius));
        }

        internal void Integrate(float dt)
        {
            if (useGravity) _velocity += Physics.gravity * dt;
            foreach (var cf in GetComponents<ConstantForce>().Where(c => c.enabled))
            {
                _velocity += (cf.force + transform.rotation * cf.relativeForce) / mass * dt;
                _angularVelocity += (cf.torque + transform.rotation * cf.relativeTorque) / mass * dt;
            }
            _velocity = (_velocity + dv) * Math.Max(0, 1 - drag * dt);
            dv = Vector3.zero;
            _angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
            if (_angularVelocity.magnitude > maxAngularVelocity) _angularVelocity = _angularVelocity.normalized * maxAngularVelocity;
            transform.position += _velocity * dt;
            if (_angularVelocity.magnitude > 1e-4f)
                transform.rotation = Quaternion.AngleAxis(_angularVelocity.magnitude * dt * Mathf.Rad2Deg, _angularVelocity) * transform.rotation;
        }

        internal void Push(Vector3 shift, Vector3 newVelocity, bool grounded)
        {
            transform.position += shift;
            _velocity = newVelocity;
            if (grounded) _angularVelocity = Vector3.zero;
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, torque, relativeTorque;
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
    }

    public abstract class Collider : Behaviour
    {
        public bool isTrigger;
        public PhysicMaterial material;
        public Vector3 center;
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody rb && rb) return rb;
                return null;
            }
        }
        internal Vector3 Center => transform.TransformPoint(center);
        internal abstract Vector3 Closest(Vector3 p);
        internal abstract bool Ray(Vector3 origin, Vector3 dir, out float distance);
        internal bool Contains(Vector3 p) => (Closest(p) - p).magnitude < 1e-5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Max(Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z)));
        internal override Vector3 Closest(Vector3 p) { Vector3 c = Center; float r = Radius; return (p - c).magnitude <= r ? p : c + (p - c).normalized * r; }
        internal override bool Ray(Vector3 o, Vector3 d, out float distance)
        {
            Vector3 m = o - Center;
            float r = Radius, b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - r * r, disc = b * b - c;
            distance = disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
            return distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal Vector3 Half => Vector3.Scale(size, new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z))) / 2;
        internal override Vector3 Closest(Vector3 p) { Vector3 c = Center, h = Half; return Vector3.Max(c - h, Vector3.Min(c + h, p)); }
        internal override bool Ray(Vector3 o, Vector3 d, out float distance)
        {
            float near = 0, far = float.MaxValue;
            Vector3 c = Center, h = Half;
            for (int i = 0; i < 3; i++)
            {
                float lo = c[i] - h[i], hi = c[i] + h[i];
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < lo || o[i] > hi) { distance = -1; return false; } continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public struct ContactPoint { public Vector3 point, normal; }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Object, Object)> touching = new HashSet<(Object, Object)>();
        static readonly Dictionary<(Object, Object), GameObject[]> contactObjects = new Dictionary<(Object, Object), GameObject[]>();

        static Collider[] all = new Collider[0];
        static int listed = -1;

        // The collider list is gathered once a frame; what is switched off meanwhile drops out at once.
        static Collider[] Colliders()
        {
            if (listed != Engine.frame)
                all = Engine.objects.Where(g => g.activeInHierarchy && !g.destroyed).SelectMany(g => g.GetComponents<Collider>()).ToArray();
            listed = Engine.frame;
            return all.Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            Colliders().Where(c => (c.Closest(position) - position).magnitude <= radius).ToArray();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            // Trigger colliders are skipped here, while Unity's RaycastAll hits triggers by
            // default, because Physics.queriesHitTriggers starts out true.
            foreach (var c in Colliders().Where(c => !c.isTrigger && !c.Contains(origin)))
                if (c.Ray(origin, direction, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { distance = d, point = origin + direction * d, collider = c });
            // Sorted nearest first in this stub; Unity's RaycastAll returns hits in no guaranteed
            // order, so code that takes the first element as the closest works here but not surely
            // in Unity.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>Penetration of b into a: depth, and the normal from a toward b.</summary>
        static float Overlap(Collider a, Collider b, out Vector3 n)
        {
            if (a is BoxCollider && b is SphereCollider) { float d = Overlap(b, a, out n); n = -n; return d; }
            if (a is BoxCollider ba && b is BoxCollider bb)
            {
                float best = float.MaxValue; n = Vector3.up;
                Vector3 ca = ba.Center, cb = bb.Center, ha = ba.Half, hb = bb.Half;
                for (int i = 0; i < 3; i++)
                {
                    float gap = cb[i] - ca[i], o = ha[i] + hb[i] - Math.Abs(gap);
                    if (o < best) { best = o; n = Vector3.zero; n[i] = gap < 0 ? -1 : 1; }
                }
                return best;
            }
            var s = (SphereCollider)a;
            Vector3 c = s.Center, q = b.Closest(c);
            if ((q - c).magnitude > 1e-6f) { n = (q - c).normalized; return s.Radius - (q - c).magnitude; }
            if (b is SphereCollider sb) { n = Vector3.up; return s.Radius + sb.Radius; }
            Vector3 bc = b.Center, bh = ((BoxCollider)b).Half;
            float pen = float.MaxValue; n = Vector3.up;
            for (int i = 0; i < 3; i++)
            {
                float gap = c[i] - bc[i], p = bh[i] - Math.Abs(gap);
                if (p < pen) { pen = p; n = Vector3.zero; n[i] = gap < 0 ? 1 : -1; }
            }
            return s.Radius + pen;
        }

        internal static void Simulate(float dt)
        {
            foreach (var rb in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).Where(r => r.Moves).ToArray())
                rb.Integrate(dt);
            var now = new HashSet<(Object, Object)>();
            var cols = Colliders();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ReferenceEquals(ra, rb)) continue;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (!a.isTrigger && !b.isTrigger && !dynA && !dynB) continue;
                    float depth = Overlap(a, b, out Vector3 n);
                    if (depth <= -0.01f) continue;
                    // Only OnTriggerEnter is ever sent for a trigger pair in this stub, whereas
                    // Unity also sends OnTriggerStay while the pair keeps overlapping and
                    // OnTriggerExit when they part.
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (depth <= 0) continue;
                        now.Add((a, b));
                        if (!touching.Contains((a, b))) { a.gameObject.SendMessage("OnTriggerEnter", b); b.gameObject.SendMessage("OnTriggerEnter", a); }
                        continue;
                    }
                    GameObject ga = ra ? ra.gameObject : a.gameObject, gb = rb ? rb.gameObject : b.gameObject;
                    if (dynA && dynB) ra.sleeping = rb.sleeping = false;
                    Resolve(dynA && ra.Moves ? ra : null, dynB && rb.Moves ? rb : null, n, depth, a, b);
                    var key = ga.GetHashCode() < gb.GetHashCode() ? ((Object)ga, (Object)gb) : (gb, ga);
                    if (!now.Add(key)) continue;
                    contactObjects[key] = new[] { ga, gb };
                    string message = touching.Contains(key) ? "OnCollisionStay" : "OnCollisionEnter";
                    ga.SendMessage(message, new Collision { gameObject = gb, contacts = new[] { new ContactPoint { normal = -n, point = a.Closest(b.Center) } } });
                    gb.SendMessage(message, new Collision { gameObject = ga, contacts = new[] { new ContactPoint { normal = n, point = a.Closest(b.Center) } } });
                }
            foreach (var key in touching.Where(k => !now.Contains(k) && contactObjects.ContainsKey(k)))
            {
                var g = contactObjects[key];
                contactObjects.Remove(key);
                if (g[0] && g[1])
                {
                    g[0].SendMessage("OnCollisionExit", new Collision { gameObject = g[1], contacts = new ContactPoint[0] });
                    g[1].SendMessage("OnCollisionExit", new Collision { gameObject = g[0], contacts = new ContactPoint[0] });
                }
            }
            touching = now;
        }

        static void Resolve(Rigidbody ra, Rigidbody rb, Vector3 n, float depth, Collider a, Collider b)
        {
            float ia = ra ? 1 / ra.mass : 0, ib = rb ? 1 / rb.mass : 0;
            if (ia + ib == 0 || depth <= 0) return;
            Vector3 va = ra ? ra.velocity : Vector3.zero, vb = rb ? rb.velocity : Vector3.zero;
            float vn = Vector3.Dot(vb - va, n), j = 0;
            if (vn < 0)
            {
                float e = ((a.material?.bounciness ?? 0) + (b.material?.bounciness ?? 0)) / 2;
                j = -(1 + (vn < -2 ? e : 0)) * vn / (ia + ib);
            }
            ra?.Push(-n * depth * ia / (ia + ib), va - n * j * ia, rb == null);
            rb?.Push(n * depth * ib / (ia + ib), vb + n * j * ib, ra == null);
        }
    }
}

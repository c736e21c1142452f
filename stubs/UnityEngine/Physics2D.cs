// Stand-in for the engine: plain 2D box physics (bodies, colliders, contacts, casts).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Axis-aligned box: centre and full size; extents, min and max follow from them.</summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents => new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
        public Vector3 min => new Vector3(center.x - size.x * 0.5f, center.y - size.y * 0.5f, center.z - size.z * 0.5f);
        public Vector3 max => new Vector3(center.x + size.x * 0.5f, center.y + size.y * 0.5f, center.z + size.z * 0.5f);
    }

    public enum ForceMode2D { Force, Impulse }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    /// <summary>Placeholder: friction and bounce are not simulated; the reference is only kept.</summary>
    public class PhysicsMaterial2D : Object { }

    /// <summary>A dynamic body: gravity and velocity move its own GameObject each physics step.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public PhysicsMaterial2D sharedMaterial;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // Force acts over one frame time; Impulse changes the velocity at once.
            float k = mode == ForceMode2D.Impulse ? 1f / mass : Time.deltaTime / mass;
            velocity = new Vector2(velocity.x + force.x * k, velocity.y + force.y * k);
        }
    }

    /// <summary>Every collider is an axis-aligned box (rotation ignored).</summary>
    public class Collider2D : Behaviour
    {
        static int s_nextId;
        internal int physicsId = ++s_nextId;

        /// <summary>A copy made by Instantiate is a collider of its own, not the original's twin.</summary>
        internal void NewPhysicsId() => physicsId = ++s_nextId;

        public bool isTrigger;
        public Vector2 offset;

        /// <summary>Box size before the transform's scale.</summary>
        internal virtual Vector2 Size => Vector2.zero;

        /// <summary>World box centred on the transformed offset, sized by Size × |lossyScale| (z size 0).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
                Vector3 s = transform.lossyScale;
                Vector2 z = Size;
                return new Bounds(c, new Vector3(z.x * Mathf.Abs(s.x), z.y * Mathf.Abs(s.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    /// <summary>Treated as its bounding box; direction is kept only.</summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public CapsuleDirection2D direction;
        internal override Vector2 Size => size;
    }

    /// <summary>Describes the other side of a solid contact.</summary>
    public class Collision2D
    {
        public GameObject gameObject;
        public Transform transform;
        public Collider2D collider;

        internal Collision2D(Collider2D other, GameObject otherObject)
        {
            collider = other;
            gameObject = otherObject;
            transform = otherObject != null ? otherObject.transform : null;
        }
    }

    /// <summary>Result of a cast; collider is null when nothing was hit.</summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Vector2 normal;
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Tolerance = 0.001f;

        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, distance, 0f, 0f, layerMask);

        /// <summary>Sweeps a box of the given size; the angle is ignored.</summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction,
            float distance = float.PositiveInfinity)
            => Cast(origin, direction, distance, Mathf.Abs(size.x) * 0.5f, Mathf.Abs(size.y) * 0.5f, DefaultRaycastLayers);

        // ---------------------------------------------------------------- helpers

        static bool Counts(Collider2D c) => c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;

        static bool HasBody(Collider2D c) => c.gameObject.GetComponent<Rigidbody2D>() != null;

        /// <summary>Every counting collider in the scene (not destroyed, enabled, object active).</summary>
        static List<Collider2D> Colliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.Live())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (var c in go.GetComponents<Collider2D>())
                    if (Counts(c)) list.Add(c);
            }
            return list;
        }

        /// <summary>Ray (from origin) against every solid box grown by (hx, hy); nearest hit wins.</summary>
        static RaycastHit2D Cast(Vector2 origin, Vector2 direction, float distance, float hx, float hy, int layerMask)
        {
            var best = new RaycastHit2D();
            float mag = System.MathF.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (mag <= 0f) return best;
            float dx = direction.x / mag, dy = direction.y / mag;
            float bestT = distance + Tolerance;
            bool found = false;

            foreach (var c in Colliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float minX = b.center.x - b.size.x * 0.5f - hx, maxX = b.center.x + b.size.x * 0.5f + hx;
                float minY = b.center.y - b.size.y * 0.5f - hy, maxY = b.center.y + b.size.y * 0.5f + hy;
                // A cast that starts strictly inside a collider ignores it.
                if (origin.x > minX && origin.x < maxX && origin.y > minY && origin.y < maxY) continue;

                float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
                int axis = -1;
                if (!Slab(origin.x, dx, minX, maxX, 0, ref tIn, ref tOut, ref axis)) continue;
                if (!Slab(origin.y, dy, minY, maxY, 1, ref tIn, ref tOut, ref axis)) continue;
                if (axis < 0 || tIn < 0f || tIn > tOut || tIn > bestT) continue;
                if (found && tIn == bestT) continue; // ties keep the first found

                bestT = tIn;
                found = true;
                var p = new Vector2(origin.x + dx * tIn, origin.y + dy * tIn);
                Vector2 n;
                if (axis == 0) { n = new Vector2(dx > 0 ? -1f : 1f, 0f); p.x += dx > 0 ? hx : -hx; }
                else { n = new Vector2(0f, dy > 0 ? -1f : 1f); p.y += dy > 0 ? hy : -hy; }
                best = new RaycastHit2D { collider = c, point = p, distance = tIn, normal = n };
            }
            return best;
        }

        /// <summary>One slab of the ray/box test; false when the ray misses this slab entirely.</summary>
        static bool Slab(float o, float d, float lo, float hi, int axis, ref float tIn, ref float tOut, ref int inAxis)
        {
            // A ray running along a face, as beside a wall that a body was pushed flush against, only grazes it.
            if (Mathf.Abs(d) < 1e-9f) return o > lo + Tolerance && o < hi - Tolerance;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
            if (t1 > tIn) { tIn = t1; inAxis = axis; }
            if (t2 < tOut) tOut = t2;
            return true;
        }

        static float Overlap(float aMin, float aMax, float bMin, float bMax) => Mathf.Min(aMax, bMax) - Mathf.Max(aMin, bMin);

        // ---------------------------------------------------------------- step

        /// <summary>Called by the core once per frame after FixedUpdate.</summary>
        internal static void Step(float dt)
        {
            var statics = new List<Collider2D>();
            foreach (var c in Colliders())
                if (!c.isTrigger && !HasBody(c)) statics.Add(c);

            foreach (var go in Engine.Live())
            {
                if (go == null || !go.activeInHierarchy) continue;
                var rb = go.GetComponent<Rigidbody2D>();
                if (rb == null) continue;

                float s = rb.gravityScale * dt;
                rb.velocity = new Vector2(rb.velocity.x + gravity.x * s, rb.velocity.y + gravity.y * s);
                Transform t = go.transform;
                Vector3 p = t.position;
                t.position = new Vector3(p.x + rb.velocity.x * dt, p.y + rb.velocity.y * dt, p.z);

                foreach (var c in go.GetComponents<Collider2D>())
                {
                    if (!Counts(c) || c.isTrigger) continue;
                    // Deepest overlaps first, so a floor seam does not catch the body sideways.
                    var hits = new List<(float area, Collider2D other)>();
                    Bounds a = c.bounds;
                    foreach (var o in statics)
                    {
                        Bounds b = o.bounds;
                        float px = Overlap(a.min.x, a.max.x, b.min.x, b.max.x), py = Overlap(a.min.y, a.max.y, b.min.y, b.max.y);
                        if (px > 0f && py > 0f) hits.Add((px * py, o));
                    }
                    hits.Sort((u, v) => v.area.CompareTo(u.area));
                    foreach (var h in hits) PushOut(rb, t, c, h.other);
                }
            }

            Contacts(Colliders());
        }

        /// <summary>Moves the body out of a solid box along the axis of smaller penetration.</summary>
        static void PushOut(Rigidbody2D rb, Transform t, Collider2D mine, Collider2D other)
        {
            Bounds a = mine.bounds, b = other.bounds;
            float px = Overlap(a.min.x, a.max.x, b.min.x, b.max.x), py = Overlap(a.min.y, a.max.y, b.min.y, b.max.y);
            if (px <= 0f || py <= 0f) return;
            Vector3 p = t.position;
            Vector2 v = rb.velocity;
            if (px < py)
            {
                float sx = a.center.x >= b.center.x ? 1f : -1f;
                p.x += sx * px;
                if (v.x * sx < 0f) v.x = 0f;
            }
            else
            {
                float sy = a.center.y >= b.center.y ? 1f : -1f;
                p.y += sy * py;
                if (v.y * sy < 0f) v.y = 0f;
            }
            t.position = p;
            rb.velocity = v;
        }

        sealed class Contact
        {
            public Collider2D a, b;
            public GameObject ga, gb;
            public bool trigger;
        }

        static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

        /// <summary>Finds touching pairs, diffs them against the last step and sends the messages.</summary>
        static void Contacts(List<Collider2D> all)
        {
            int n = all.Count;
            var box = new Bounds[n];
            var body = new bool[n];
            for (int i = 0; i < n; i++) { box[i] = all[i].bounds; body[i] = HasBody(all[i]); }

            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < n; i++)
            for (int j = i + 1; j < n; j++)
            {
                if (!body[i] && !body[j]) continue;
                if (ReferenceEquals(all[i].gameObject, all[j].gameObject)) continue;
                Bounds p = box[i], q = box[j];
                if (Overlap(p.min.x, p.max.x, q.min.x, q.max.x) < -Tolerance) continue;
                if (Overlap(p.min.y, p.max.y, q.min.y, q.max.y) < -Tolerance) continue;
                Collider2D a = all[i], b = all[j];
                if (a.physicsId > b.physicsId) { var s = a; a = b; b = s; }
                long key = ((long)a.physicsId << 32) | (uint)b.physicsId;
                now[key] = new Contact { a = a, b = b, ga = a.gameObject, gb = b.gameObject, trigger = a.isTrigger || b.isTrigger };
            }

            // Collect everything first; handlers may move, disable or destroy things.
            var msgs = new List<(GameObject target, string method, object arg)>();
            foreach (var kv in s_contacts)
            {
                Contact old = kv.Value;
                if (now.TryGetValue(kv.Key, out var cur) && cur.trigger == old.trigger) continue;
                if (old.trigger)
                {
                    msgs.Add((old.ga, "OnTriggerExit2D", old.b));
                    msgs.Add((old.gb, "OnTriggerExit2D", old.a));
                }
                else
                {
                    msgs.Add((old.ga, "OnCollisionExit2D", new Collision2D(old.b, old.gb)));
                    msgs.Add((old.gb, "OnCollisionExit2D", new Collision2D(old.a, old.ga)));
                }
            }
            foreach (var kv in now)
            {
                Contact c = kv.Value;
                bool had = s_contacts.TryGetValue(kv.Key, out var old) && old.trigger == c.trigger;
                if (c.trigger)
                {
                    string m = had ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    msgs.Add((c.ga, m, c.b));
                    msgs.Add((c.gb, m, c.a));
                }
                else if (!had)
                {
                    msgs.Add((c.ga, "OnCollisionEnter2D", new Collision2D(c.b, c.gb)));
                    msgs.Add((c.gb, "OnCollisionEnter2D", new Collision2D(c.a, c.ga)));
                }
            }
            s_contacts = now;

            foreach (var (target, method, arg) in msgs)
                if (target != null) target.Message(method, arg);
        }
    }
}

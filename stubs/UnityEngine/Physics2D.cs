// Stand-in for UnityEngine (2D physics, plain): not the package itself; only the members this project calls.
// Bodies move by their velocity each physics step. A simulated body's solid circle that meets a solid
// box is pushed out of it and loses the speed into it (no bounce), so it slides along; both sides get
// OnCollisionEnter2D/OnCollisionExit2D. Overlapping enabled colliders, at least one a trigger and at
// least one with a simulated Rigidbody2D, send OnTriggerEnter2D/OnTriggerExit2D to both sides. Shapes
// ignore rotation (circles and upright boxes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each step moves simulated bodies by gravity, queued force and velocity, pushes solid circles
    /// out of solid boxes, then compares this step's pairs with the last step's to send enter and
    /// exit messages; no OnTriggerStay2D or OnCollisionStay2D is ever sent, unlike Unity, which
    /// sends them on every step a pair stays in contact.
    /// </summary>
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public sealed class Rigidbody2D : Component
    {
        private Vector2 pendingForce;

        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;

        // Impulse changes the velocity at once by force / mass; Force acts over the next physics step.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!simulated || isKinematic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                pendingForce += force;
            }
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += (Physics2D.gravity * gravityScale + pendingForce / mass) * dt;
            }
            pendingForce = Vector2.zero;
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
        }
    }

    public class Collider2D : Behaviour
    {
        private static int nextId;
        internal readonly int id = ++nextId;

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 WorldCenter()
        {
            Vector3 s = transform.LossyScale();
            Vector3 p = transform.position;
            return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
        }

        internal Rigidbody2D AttachedBody()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius()
        {
            Vector3 s = transform.LossyScale();
            return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal Vector2 WorldHalfSize()
        {
            Vector3 s = transform.LossyScale();
            return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        // Points away from the other side.
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        private readonly ContactPoint2D contact;

        internal Collision2D(Collider2D other, Vector2 point, Vector2 normal)
        {
            gameObject = other.gameObject;
            contact = new ContactPoint2D { point = point, normal = normal };
        }

        // The other side's object.
        public GameObject gameObject { get; }

        // A circle meets a box at one point.
        public ContactPoint2D GetContact(int index)
        {
            // The index is ignored, so every index gives this one contact, whereas Unity reads the
            // index from the collision's list of contactCount points.
            return contact;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }

        // True when something was hit.
        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        // Circle and box in contact, with the point and the normal towards the circle.
        private static Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)> touching = new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();
        // A contact holds while the circle is this close to the box, so a slide keeps it.
        private const float ContactSkin = 0.01f;

        // The nearest enabled collider on the mask along the ray (triggers too; a collider that
        // holds the origin is hit at distance 0).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float t = RayDistance(c, origin, d);
                if (t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = c, point = origin + d * t, distance = t };
                }
            }
            return best;
        }

        private static float RayDistance(Collider2D c, Vector2 o, Vector2 d)
        {
            Vector2 center = c.WorldCenter();
            if (c is CircleCollider2D circle)
            {
                float r = circle.WorldRadius();
                Vector2 m = o - center;
                float cc = m.sqrMagnitude - r * r;
                if (cc <= 0f)
                {
                    return 0f;
                }
                float b = Vector2.Dot(m, d);
                float disc = b * b - cc;
                return b > 0f || disc < 0f ? float.PositiveInfinity : -b - (float)Math.Sqrt(disc);
            }
            if (c is BoxCollider2D box)
            {
                Vector2 h = box.WorldHalfSize();
                float tMin = 0f;
                float tMax = float.PositiveInfinity;
                float[] os = { o.x, o.y }, ds = { d.x, d.y }, lo = { center.x - h.x, center.y - h.y }, hi = { center.x + h.x, center.y + h.y };
                for (int i = 0; i < 2; i++)
                {
                    if (Math.Abs(ds[i]) < 1e-9f)
                    {
                        if (os[i] < lo[i] || os[i] > hi[i])
                        {
                            return float.PositiveInfinity;
                        }
                        continue;
                    }
                    float t1 = (lo[i] - os[i]) / ds[i];
                    float t2 = (hi[i] - os[i]) / ds[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                return tMin <= tMax ? tMin : float.PositiveInfinity;
            }
            return float.PositiveInfinity;
        }

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                return Overlap(b, a);
            }
            Vector2 ca = a.WorldCenter();
            Vector2 cb = b.WorldCenter();
            if (a is CircleCollider2D circle)
            {
                float r = circle.WorldRadius();
                if (b is CircleCollider2D other)
                {
                    float sum = r + other.WorldRadius();
                    return (ca - cb).sqrMagnitude < sum * sum;
                }
                if (b is BoxCollider2D box)
                {
                    Vector2 h = box.WorldHalfSize();
                    Vector2 nearest = new Vector2(Math.Clamp(ca.x, cb.x - h.x, cb.x + h.x), Math.Clamp(ca.y, cb.y - h.y, cb.y + h.y));
                    return (ca - nearest).sqrMagnitude < r * r;
                }
            }
            if (a is BoxCollider2D boxA && b is BoxCollider2D boxB)
            {
                Vector2 ha = boxA.WorldHalfSize();
                Vector2 hb = boxB.WorldHalfSize();
                return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
            }
            return false;
        }

        private static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in Engine.objects)
            {
                if (go.liveActive && !go.destroyed)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is Collider2D col && col.enabled && !col.destroyed)
                        {
                            list.Add(col);
                        }
                    }
                }
            }
            return list;
        }

        // One physics step: move the simulated bodies, then send trigger enter/exit messages.
        internal static void Step(float dt)
        {
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.liveActive && !go.destroyed)
                {
                    Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                    if (body != null && body.simulated)
                    {
                        body.Step(dt);
                    }
                }
            }

            List<Collider2D> colliders = LiveColliders();
            Collide(colliders);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger)
                    {
                        continue;
                    }
                    Rigidbody2D ra = a.AttachedBody(), rb = b.AttachedBody();
                    bool moving = (ra != null && ra.simulated) || (rb != null && rb.simulated);
                    if (!moving || (ra != null && ra == rb) || !Overlap(a, b))
                    {
                        continue;
                    }
                    now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }

            HashSet<(Collider2D, Collider2D)> before = contacts;
            contacts = now;
            foreach ((Collider2D a, Collider2D b) in now)
            {
                if (!before.Contains((a, b)))
                {
                    Notify(a, b, "OnTriggerEnter2D");
                }
            }
            foreach ((Collider2D a, Collider2D b) in before)
            {
                if (!now.Contains((a, b)))
                {
                    Notify(a, b, "OnTriggerExit2D");
                }
            }
        }

        // Solid circles of simulated bodies against solid boxes of other bodies (or none).
        private static void Collide(List<Collider2D> colliders)
        {
            Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)> now = new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();
            foreach (Collider2D a in colliders)
            {
                Rigidbody2D body = a.AttachedBody();
                // A kinematic body passes this test, so its circle is still pushed out of boxes
                // and loses its speed into them, whereas in Unity contacts do not move a kinematic
                // body; circle against circle and box against box get no solid response here at
                // all, unlike Unity, which collides every pair of solid shapes.
                if (!(a is CircleCollider2D circle) || a.isTrigger || body == null || !body.simulated)
                {
                    continue;
                }
                foreach (Collider2D b in colliders)
                {
                    if (!(b is BoxCollider2D box) || b.isTrigger || b.AttachedBody() == body)
                    {
                        continue;
                    }
                    Vector2 c = circle.WorldCenter(), bc = box.WorldCenter(), h = box.WorldHalfSize();
                    Vector2 d = c - new Vector2(Math.Clamp(c.x, bc.x - h.x, bc.x + h.x), Math.Clamp(c.y, bc.y - h.y, bc.y + h.y));
                    float r = circle.WorldRadius(), dist = d.magnitude;
                    if (dist > r + ContactSkin)
                    {
                        continue;
                    }
                    Vector2 n;
                    if (dist > 1e-6f)
                    {
                        n = d / dist;
                    }
                    else
                    {
                        // The centre is inside the box: out through the nearest side.
                        float dx = h.x - Math.Abs(c.x - bc.x), dy = h.y - Math.Abs(c.y - bc.y);
                        n = dx < dy ? new Vector2(c.x < bc.x ? -1 : 1, 0) : new Vector2(0, c.y < bc.y ? -1 : 1);
                        dist = -Math.Min(dx, dy);
                    }
                    if (dist < r)
                    {
                        body.transform.position += (Vector3)(n * (r - dist));
                    }
                    float into = Vector2.Dot(body.velocity, n);
                    if (into < 0f)
                    {
                        body.velocity -= n * into;
                    }
                    now[(a, b)] = (circle.WorldCenter() - n * r, n);
                }
            }
            Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)> before = touching;
            touching = now;
            foreach (var pair in now)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    SendContact(pair.Key, pair.Value, "OnCollisionEnter2D");
                }
            }
            foreach (var pair in before)
            {
                if (!now.ContainsKey(pair.Key))
                {
                    SendContact(pair.Key, pair.Value, "OnCollisionExit2D");
                }
            }
        }

        private static void SendContact((Collider2D circle, Collider2D box) pair, (Vector2 point, Vector2 normal) contact, string message)
        {
            Send(pair.circle, new Collision2D(pair.box, contact.point, contact.normal), message);
            Send(pair.box, new Collision2D(pair.circle, contact.point, -contact.normal), message);
        }

        private static void Notify(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        // Trigger and collision messages reach every MonoBehaviour of the collider's object, disabled ones too.
        private static void Send(Collider2D self, object other, string message)
        {
            GameObject go = self.gameObject;
            if (self.destroyed || go.destroyed || !go.liveActive)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Engine.SendMessage(mb, message, other);
                }
            }
        }

        internal static void ClearContacts()
        {
            contacts.Clear();
            touching.Clear();
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}

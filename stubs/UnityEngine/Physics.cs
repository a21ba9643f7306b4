// Stand-in for the Unity engine, not the engine itself: plain 2D physics (boxes, rays, gravity,
// ground contact, triggers), written for this project from the calls that src/ and host/ make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.localScale;
                return new Bounds(transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y),
                    new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y)));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float mass = 1;

        /// <summary>A force for one physics step.</summary>
        public void AddForce(Vector2 force) => velocity += force * (Engine.frame / mass);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        internal float distance;
    }

    public static class Physics2D
    {
        const float gravity = 9.81f, friction = 20;
        internal static HashSet<(Collider2D, Collider2D)> contacts = new();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        /// <summary>Every enabled collider on the layers that the ray meets, nearest first; one it starts in at once.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Engine.InScene<Collider2D>())
            {
                float near = 0, far = distance;
                Bounds b = c.bounds;
                if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0
                    && Slab(origin.x, d.x, b.min.x, b.max.x, ref near, ref far) && Slab(origin.y, d.y, b.min.y, b.max.y, ref near, ref far))
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * near, distance = near });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Slab(float origin, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-6f) return origin >= min && origin <= max;
            float a = (min - origin) / d, b = (max - origin) / d;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

        /// <summary>
        /// After each FixedUpdate round: bodies move, fall and land on colliders without a body, where
        /// friction slows them; triggers that start to touch a collider tell the scripts of both.
        /// </summary>
        internal static void Step()
        {
            var colliders = Engine.InScene<Collider2D>().Where(c => c.enabled).ToList();
            var ground = colliders.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null).ToList();
            foreach (var body in Engine.InScene<Rigidbody2D>().Where(r => !r.isKinematic))
            {
                var box = body.GetComponent<Collider2D>();
                float bottom = box ? box.bounds.min.y : 0;
                body.velocity.y -= gravity * Engine.frame;
                body.transform.position += (Vector3)(body.velocity * Engine.frame);
                // Only a vertical landing on colliders without a body is resolved, so bodies pass
                // through one another and sideways through walls, which Unity's solver would stop.
                if (!box || !box.enabled) continue;
                foreach (var g in ground)
                {
                    Bounds a = box.bounds, top = g.bounds;
                    if (!Overlap(a, top) || bottom < top.max.y - 0.01f) continue;
                    body.transform.position += new Vector3(0, top.max.y - a.min.y);
                    body.velocity.y = 0;
                    body.velocity.x = Mathf.Sign(body.velocity.x) * Math.Max(0, Math.Abs(body.velocity.x) - friction * Engine.frame);
                }
            }
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // A trigger overlap sends the message even when neither side has a
                    // Rigidbody2D, which Unity requires; no OnTriggerStay2D or OnTriggerExit2D is
                    // ever sent.
                    if (!(a.isTrigger || b.isTrigger) || !a.enabled || !b.enabled || a.go == b.go || !Overlap(a.bounds, b.bounds)) continue;
                    touching.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    Engine.SendTo(a.go, "OnTriggerEnter2D", b);
                    Engine.SendTo(b.go, "OnTriggerEnter2D", a);
                }
            contacts = touching;
        }
    }
}

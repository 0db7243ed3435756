// Plain stand-in of the Unity engine, written for the CosmicIntern scripts: 2D physics on axis-aligned
// boxes and circles (queries, casts, and dynamic bodies stopped by solid colliders).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only the collider is filled in here, whereas Unity's RaycastHit2D also carries point,
    /// normal, distance and fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public ContactFilter2D NoFilter() { useTriggers = true; return this; }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        /// <summary>
        /// Unlike Unity, colliders in this stub have no offset and no rotation: the center is
        /// always the transform position, and a box always stays axis-aligned.
        /// </summary>
        internal Vector2 Center => transform.position;
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>(true);
        internal bool Live => this && enabled && gameObject.activeInHierarchy;
        internal abstract Vector2 Extents { get; }
        internal abstract bool Overlaps(Collider2D other, Vector2 shift);

        /// <summary>Whether the two bounding boxes come within <paramref name="reach"/> of each other.</summary>
        internal bool Near(Collider2D other, float reach)
        {
            Vector2 d = other.Center - Center, e = Extents + other.Extents + Vector2.one * reach;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y;
        }

        /// <summary>The fraction along a to b where the segment first meets the collider (0 if a is inside), or -1 if it misses.</summary>
        internal abstract float EntryFraction(Vector2 a, Vector2 b);

        public Bounds bounds => new Bounds(Center, Extents * 2);
        public abstract Vector2 ClosestPoint(Vector2 position);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 Extents
        {
            get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2; }
        }

        public override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = Center, e = Extents;
            return new Vector2(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y));
        }

        internal override bool Overlaps(Collider2D other, Vector2 shift)
        {
            if (other is CircleCollider2D) return other.Overlaps(this, -shift);
            Vector2 d = other.Center - (Center + shift), e = Extents + other.Extents;
            return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y;
        }

        internal override float EntryFraction(Vector2 a, Vector2 b)
        {
            Vector2 min = Center - Extents, max = Center + Extents, d = b - a;
            float t0 = 0, t1 = 1;
            for (var axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? a.x : a.y, v = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(v) < 1e-7f) { if (o < lo || o > hi) return -1; continue; }
                float ta = (lo - o) / v, tb = (hi - o) / v;
                t0 = Math.Max(t0, Math.Min(ta, tb));
                t1 = Math.Min(t1, Math.Max(ta, tb));
            }
            return t0 <= t1 ? t0 : -1;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 Extents => new Vector2(Radius, Radius);

        public override Vector2 ClosestPoint(Vector2 p)
        {
            var d = p - Center;
            return d.magnitude <= Radius ? p : Center + d.normalized * Radius;
        }

        internal override bool Overlaps(Collider2D other, Vector2 shift)
        {
            var c = Center + shift;
            var nearest = other.ClosestPoint(c);
            return (nearest - c).magnitude < Radius || other is CircleCollider2D o && (o.Center - c).magnitude < Radius + o.Radius;
        }

        internal override float EntryFraction(Vector2 a, Vector2 b)
        {
            Vector2 d = b - a, f = a - Center;
            float A = Vector2.Dot(d, d), B = 2 * Vector2.Dot(f, d), C = Vector2.Dot(f, f) - Radius * Radius;
            if (C <= 0) return 0;
            var disc = B * B - 4 * A * C;
            if (A < 1e-9f || disc < 0) return -1;
            var t = (-B - Mathf.Sqrt(disc)) / (2 * A);
            return t >= 0 && t <= 1 ? t : -1;
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public bool simulated { get; set; } = true;
        public float gravityScale { get; set; } = 1;
        public Vector2 linearVelocity { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        Collider2D[] Own => GetComponentsInChildren<Collider2D>().Where(c => c.Live && c.Body == this).ToArray();

        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            var hits = new Dictionary<Collider2D, float>();
            var dir = direction.normalized;
            // The cast samples the path at steps of about 0.05 units instead of sweeping it
            // exactly as Unity does. A distance of 1, for example, gives 20 steps checked at 0,
            // 0.05, … 1, so a collider that fits between two samples can be missed.
            var steps = Math.Max(1, (int)Math.Ceiling(distance / 0.05f));
            foreach (var mine in Own)
                foreach (var other in Physics2D.Solid(mine, contactFilter.useTriggers).Where(o => mine.Near(o, distance)))
                    for (var i = 0; i <= steps; i++)
                    {
                        var at = distance * i / steps;
                        if (!mine.Overlaps(other, dir * at)) continue;
                        if (!hits.TryGetValue(other, out var first) || at < first) hits[other] = at;
                        break;
                    }
            return Physics2D.Fill(hits, results);
        }

        internal void Step(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static || !gameObject.activeInHierarchy) return;
            if (bodyType == RigidbodyType2D.Kinematic) { position += linearVelocity * dt; return; }
            // Gravity here is a fixed 9.81 downward times gravityScale, whereas Unity reads the
            // configurable Physics2D.gravity. Dynamic bodies also get no mass, bounce or friction:
            // a blocked axis just has its motion and velocity set to zero.
            linearVelocity += Vector2.down * (9.81f * gravityScale * dt);
            var move = linearVelocity * dt;
            var near = Own.Select(mine => (mine, others: Physics2D.Solid(mine, false).Where(o => mine.Near(o, move.magnitude)).ToArray())).ToArray();
            bool Blocked(Vector2 shift) => near.Any(n => n.others
                .Any(other => n.mine.Overlaps(other, shift) && !n.mine.Overlaps(other, Vector2.zero)));
            var v = linearVelocity;
            if (Blocked(new Vector2(move.x, 0))) { move.x = 0; v.x = 0; }
            if (Blocked(move)) { move.y = 0; v.y = 0; }
            linearVelocity = v;
            position += move;
        }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            ignored.Add((collider1, collider2));
            ignored.Add((collider2, collider1));
        }

        static IEnumerable<Collider2D> All => Object.FindObjectsByType<Collider2D>().Where(c => c.Live);

        internal static IEnumerable<Collider2D> Solid(Collider2D mine, bool useTriggers)
        {
            var body = mine.Body;
            return All.Where(c => (useTriggers || !c.isTrigger) && c.Body != body && !ignored.Contains((mine, c)));
        }

        internal static int Fill(Dictionary<Collider2D, float> hits, RaycastHit2D[] results)
        {
            var n = 0;
            foreach (var hit in hits.OrderBy(h => h.Value))
            {
                if (n == results.Length) break;
                results[n++] = new RaycastHit2D { collider = hit.Key };
            }
            return n;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            All.Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && (c.ClosestPoint(point) - point).magnitude <= radius).ToArray();

        public static int Linecast(Vector2 start, Vector2 end, ContactFilter2D contactFilter, RaycastHit2D[] results)
        {
            var hits = new Dictionary<Collider2D, float>();
            foreach (var c in All.Where(c => contactFilter.useTriggers || !c.isTrigger))
            {
                var t = c.EntryFraction(start, end);
                if (t >= 0) hits[c] = t * (end - start).magnitude;
            }
            return Fill(hits, results);
        }

        internal static void Step(float dt)
        {
            foreach (var body in Object.FindObjectsByType<Rigidbody2D>()) body.Step(dt);
        }

        internal static void Reset() => ignored.Clear();
    }
}

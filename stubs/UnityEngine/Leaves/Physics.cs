// Stand-in for the Unity engine: colliders with axis-aligned bounds, overlap queries and 2D trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, new Vector3(0f, 0f, 0f));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Rotation is ignored, so the box stays axis-aligned with scaled size; Unity's bounds
        /// enclose the rotated box.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(center),
                    new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), size.z * Math.Abs(s.z)));
            }
        }
    }

    public struct ContactFilter2D
    {
    }

    public class Collider2D : Behaviour
    {
        internal HashSet<object> _touching = new HashSet<object>(ReferenceEqualityComparer.Instance);
        internal HashSet<object> _next = new HashSet<object>(ReferenceEqualityComparer.Instance);

        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        // The shape's corners in local space, before offset.
        internal virtual void LocalBox(out Vector2 min, out Vector2 max) => min = max = new Vector2(0f, 0f);

        // Axis-aligned box around the shape moved by offset and then by the transform (position, rotation, scale).
        public Bounds bounds
        {
            get
            {
                LocalBox(out var min, out var max);
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (var c in new[] { min, max, new Vector2(min.x, max.y), new Vector2(max.x, min.y) })
                {
                    var w = transform.TransformPoint(new Vector3(c.x + offset.x, c.y + offset.y, 0f));
                    x0 = Math.Min(x0, w.x);
                    y0 = Math.Min(y0, w.y);
                    x1 = Math.Max(x1, w.x);
                    y1 = Math.Max(y1, w.y);
                }
                return new Bounds(new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, transform.position.z), new Vector3(x1 - x0, y1 - y0, 0f));
            }
        }

        internal bool Overlaps(Collider2D other)
        {
            Bounds a = bounds, b = other.bounds;
            // Only the axis-aligned bounds are compared; Unity tests the exact circle, box or
            // polygon shape.
            return Math.Abs(a.center.x - b.center.x) * 2f < a.size.x + b.size.x
                && Math.Abs(a.center.y - b.center.y) * 2f < a.size.y + b.size.y;
        }

        /// <summary>
        /// The filter is ignored here; Unity applies its layer, depth and trigger settings.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            var count = 0;
            foreach (var other in Physics2D.Live())
                if (count < results.Length && other != this && Overlaps(other))
                    results[count++] = other;
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(-size.x / 2f, -size.y / 2f);
            max = new Vector2(size.x / 2f, size.y / 2f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = new Vector2(-radius, -radius);
            max = new Vector2(radius, radius);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] _points = new Vector2[0];

        public Vector2[] points { get => (Vector2[])_points.Clone(); set => _points = (Vector2[])(value ?? new Vector2[0]).Clone(); }

        internal override void LocalBox(out Vector2 min, out Vector2 max)
        {
            min = max = _points.Length > 0 ? _points[0] : new Vector2(0f, 0f);
            foreach (var p in _points)
            {
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }
    }

    public static class Physics2D
    {
        private static List<Collider2D> _last = new List<Collider2D>();

        // Enabled colliders on active scene objects.
        internal static List<Collider2D> Live() => new List<Collider2D>(Object.FindObjectsOfType<Collider2D>()).FindAll(c => c.enabled);

        // Called by the frame loop after LateUpdate: OnTriggerEnter2D for each pair, one a trigger, that began to overlap.
        internal static void Step()
        {
            // Unity also sends OnTriggerStay2D, OnTriggerExit2D and collision messages, and needs
            // a Rigidbody2D on one collider of a pair; this stub does none of these.
            var live = Live();
            var entered = new List<(Collider2D, Collider2D)>();
            foreach (var c in live)
                c._next.Clear();
            for (var i = 0; i < live.Count; i++)
                for (var j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || !a.Overlaps(b))
                        continue;
                    a._next.Add(b);
                    b._next.Add(a);
                    if (!a._touching.Contains(b))
                        entered.Add((a, b));
                }
            foreach (var c in _last)
                c._touching.Clear();
            foreach (var c in live)
                (c._touching, c._next) = (c._next, c._touching);
            _last = live;
            foreach (var (a, b) in entered)
            {
                if (a && b)
                    a.gameObject.SendMessage("OnTriggerEnter2D", b);
                if (a && b)
                    b.gameObject.SendMessage("OnTriggerEnter2D", a);
            }
        }
    }
}

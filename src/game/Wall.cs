/*
 * On Start, reshapes the wall's sprite to the polygon of its collider. The collider path is put in
 * one winding order and mapped into a 1920 by 1080 pixel space centred on the world origin, with
 * points clamped to its edges. The path is then triangulated by ear clipping and set as the
 * geometry of a new sprite over the same texture. Afterwards the transform sits at the origin, its
 * scale is set to the inverse of its world scale, and the collider offset takes the old position.
 */
using UnityEngine;
using System.Collections.Generic;

namespace game
{
    public class Wall : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public PolygonCollider2D polygonCollider;

        void Start()
        {
            spriteRenderer.enabled = true;
            Vector2[] colliderPath = polygonCollider.points;


            // Sums, at each corner, the cross product of the edge back to the previous vertex with
            // the edge on to the next; j and k start at the last two indices, so the first term
            // belongs to the last vertex.
            float area = 0;
            int j = colliderPath.Length - 2;
            int k = colliderPath.Length - 1;
            for (int i = 0; i < colliderPath.Length; i++)
            {
                Vector2 v1 = colliderPath[j] - colliderPath[k];
                Vector2 v2 = colliderPath[i] - colliderPath[k];
                area += v1.x * v2.y - v1.y * v2.x;
                j = k;
                k = i;
            }
            area *= transform.lossyScale.x * transform.lossyScale.y;

            // A positive sum reverses the path, so the corners then turn the way IsConvex accepts;
            // the scale factor flips the sign when exactly one axis is mirrored.
            if (area > 0)
            {
                for (int i = 0; i < colliderPath.Length / 2; i++)
                {
                    Vector2 t = colliderPath[i];
                    colliderPath[i] = colliderPath[colliderPath.Length - 1 - i];
                    colliderPath[colliderPath.Length - 1 - i] = t;
                }
            }

            float pixelPerUnit = spriteRenderer.sprite.pixelsPerUnit;

            Vector2 screenSizePx = new Vector2(1920, 1080);
            for (int i = 0; i < colliderPath.Length; i++)
            {
                colliderPath[i] += polygonCollider.offset;
                // At 100 pixels per unit, the world point (1, -2) maps to (1060, 340).
                colliderPath[i] = (Vector2)transform.TransformPoint(colliderPath[i]) * pixelPerUnit + screenSizePx / 2;
                if (colliderPath[i].x < 0) colliderPath[i].x = 0;
                if (colliderPath[i].y < 0) colliderPath[i].y = 0;
                if (colliderPath[i].x > screenSizePx.x) colliderPath[i].x = screenSizePx.x;
                if (colliderPath[i].y > screenSizePx.y) colliderPath[i].y = screenSizePx.y;
            }

            polygonCollider.offset += (Vector2)transform.position;

            transform.position = new Vector3(0, 0, transform.position.z);
            transform.localScale = new Vector3(1 / transform.lossyScale.x, 1 / transform.lossyScale.y, 1 / transform.lossyScale.z);

            // n points give n - 2 triangles of three ushort indices each.
            ushort[] triangles = new ushort[(polygonCollider.points.Length - 2) * 3];
            int triangleIndex = 0;

            LinkedList<Vector3> vertices = new LinkedList<Vector3>();
            for (int i = 0; i < colliderPath.Length; i++)
            {
                // z holds each vertex's original index, so triangles still point into colliderPath
                // after vertices are removed.
                vertices.AddLast(new Vector3(colliderPath[i].x, colliderPath[i].y, i));
            }

            var current = vertices.First;
            // At each convex corner whose triangle holds no other remaining point, emits that
            // triangle and removes the corner. A removed node has no Next, so the walk restarts
            // from First. It stops when three points remain.
            for (; vertices.Count > 3; current = CycleNext(vertices, current))
            {
                if (!IsConvex(vertices, current)) continue;

                bool noPointsInside = true;

                for (var pointNode = vertices.First; pointNode != null; pointNode = pointNode.Next)
                {
                    var prevNode = CyclePrevious(vertices, current);
                    var nextNode = CycleNext(vertices, current);
                    if (pointNode == prevNode || pointNode == current || pointNode == nextNode) continue;

                    // A point on an edge also counts as inside, so that corner is skipped.
                    if (IsPointInTriangle(pointNode.Value, prevNode.Value, current.Value, nextNode.Value))
                    {
                        noPointsInside = false;
                    }
                }
                if (!noPointsInside) continue;

                triangles[triangleIndex] = (ushort)CyclePrevious(vertices, current).Value.z;
                triangleIndex++;
                triangles[triangleIndex] = (ushort)current.Value.z;
                triangleIndex++;
                triangles[triangleIndex] = (ushort)CycleNext(vertices, current).Value.z;
                triangleIndex++;

                vertices.Remove(current);
            }

            foreach (var item in vertices)
            {
                // The three remaining vertices form the last triangle.
                triangles[triangleIndex] = (ushort)item.z;
                triangleIndex++;
            }

            Sprite _sp = Sprite.Create(spriteRenderer.sprite.texture, spriteRenderer.sprite.rect, new Vector2(0.5f, 0.5f));
            _sp.OverrideGeometry(colliderPath, triangles);

            spriteRenderer.sprite = _sp;
        }

        /// <summary>
        /// Treats the list as a ring: past the end wraps to the start.
        /// </summary>
        LinkedListNode<Vector3> CycleNext(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            return p.Next == null ? l.First : p.Next;
        }
        LinkedListNode<Vector3> CyclePrevious(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            return p.Previous == null ? l.Last : p.Previous;
        }
        bool IsConvex(LinkedList<Vector3> l, LinkedListNode<Vector3> p)
        {
            // Only x and y matter here, since z holds the index.
            Vector2 p1 = (Vector2)(p.Value - CyclePrevious(l, p).Value);
            Vector2 p2 = (Vector2)(CycleNext(l, p).Value - p.Value);

            float zCross = p1.x * p2.y - p1.y * p2.x;
            return zCross > 0;
        }

        bool IsPointInTriangle(Vector3 p, Vector3 t1, Vector3 t2, Vector3 t3)
        {
            Vector3 v1 = t2 - t1;  
            Vector3 v2 = t3 - t1;  
            Vector3 v3 = p - t1;  
            // Writes p - t1 as alpha·(t3 - t1) + beta·(t2 - t1); the point is inside or on the
            // triangle when both are at least 0 and they sum to at most 1. For a flat triangle the
            // denominator is 0, so alpha is infinite or NaN and fails the first check.
            float alpha =  (v3.x * v1.y - v1.x * v3.y) / (v2.x * v1.y - v1.x * v2.y);  
            if (!(alpha >= 0 && alpha <= 1))  
                return false;
            float beta =  (v2.x * v3.y - v3.x * v2.y) / (v2.x * v1.y - v1.x * v2.y);  
            if (!(beta >= 0 && alpha + beta <= 1))  
                return false;
            return true;
        }
    }
}

// Stand-in for the Unity engine's Physics2D (plain: only the box overlap query, in world units; rotation ignored).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>Enabled Collider2D components on active objects whose world shape overlaps the box.</summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            float hx = Math.Abs(size.x) / 2f, hy = Math.Abs(size.y) / 2f;
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                Vector2 ctr = c.WorldCenter();
                float dx = Math.Abs(ctr.x - point.x), dy = Math.Abs(ctr.y - point.y);
                if (c is BoxCollider2D box)
                {
                    Vector2 ws = box.WorldSize();
                    if (dx <= hx + ws.x / 2f && dy <= hy + ws.y / 2f) hits.Add(c);
                }
                else if (c is CircleCollider2D circle)
                {
                    float r = circle.WorldRadius(), ox = Math.Max(dx - hx, 0f), oy = Math.Max(dy - hy, 0f);
                    if (ox * ox + oy * oy <= r * r) hits.Add(c);
                }
            }
            return hits.ToArray();
        }
    }
}

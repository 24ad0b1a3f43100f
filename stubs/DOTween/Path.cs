// Working replacement for the DOTween tween library (own code, only the members the game calls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A path through waypoints, sampled into a polyline so it is travelled at constant speed.</summary>
    public class Path
    {
        private readonly List<Vector3> _pts = new List<Vector3>();
        private readonly List<float> _dist = new List<float>();   // cumulative length at each point

        internal Path(PathType type, Vector3[] wps, int resolution)
        {
            int res = type == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
            _pts.Add(wps[0]);
            for (int i = 0; i + 1 < wps.Length; i++)
            {
                Vector3 a = wps[Math.Max(i - 1, 0)], b = wps[i], c = wps[i + 1], d = wps[Math.Min(i + 2, wps.Length - 1)];
                for (int k = 1; k < res; k++) _pts.Add(CatmullRom(a, b, c, d, (float)k / res));
                _pts.Add(c);
            }
            _dist.Add(0f);
            for (int i = 1; i < _pts.Count; i++)
            {
                Vector3 p = _pts[i - 1], q = _pts[i];
                float dx = q.x - p.x, dy = q.y - p.y, dz = q.z - p.z;
                _dist.Add(_dist[i - 1] + (float)Math.Sqrt(dx * dx + dy * dy + dz * dz));
            }
        }

        /// <summary>The end waypoint.</summary>
        internal Vector3 End => _pts[_pts.Count - 1];

        /// <summary>The point at a fraction 0..1 of the path's length.</summary>
        internal Vector3 GetPoint(float perc)
        {
            float total = _dist[_dist.Count - 1];
            if (total <= 0f) return End;
            float d = perc * total;
            int i = 1;
            while (i < _dist.Count - 1 && _dist[i] < d) i++;
            float seg = _dist[i] - _dist[i - 1];
            return Vector3.LerpUnclamped(_pts[i - 1], _pts[i], seg > 0f ? (d - _dist[i - 1]) / seg : 1f);
        }

        private static Vector3 CatmullRom(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            float Cr(float p0, float p1, float p2, float p3) => 0.5f * (2f * p1 + (p2 - p0) * t
                + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
            return new Vector3(Cr(a.x, b.x, c.x, d.x), Cr(a.y, b.y, c.y, d.y), Cr(a.z, b.z, c.z, d.z));
        }
    }
}

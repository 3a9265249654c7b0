/*
 * Generates random points in a fixed 20 by 20 square so that no two points are closer than radius.
 * A grid with cells of side radius/√2 holds at most one point index per cell, so Fits only needs
 * to check the 5 by 5 cells around a candidate. Starting from one random point, the loop picks an
 * active point, tries up to k candidates in the ring between radius and 2×radius, and retires the
 * point when none fit. It stops when no active points remain. It uses UnityEngine.Random, so the
 * output follows Unity's global random state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Bridson's Poisson-disk sampling: points at least radius apart over a size x size square from (0,0).
    /// </summary>
    public static class PoissonDiskSampleUtils
    {
        public static List<Vector2> Generate(float radius, int k)
        {
            const float size = 20f;
            var points = new List<Vector2>();
            // For example, radius 2 gives cell ≈ 1.414 and n = ceil(20 / 1.414) = 15.
            float cell = radius / Mathf.Sqrt(2);
            int n = Mathf.CeilToInt(size / cell);
            var grid = new int[n, n];
            for (int x = 0; x < n; x++)
            {
                for (int y = 0; y < n; y++)
                {
                    grid[x, y] = -1;
                }
            }
            var active = new List<Vector2>();

            void Add(Vector2 p)
            {
                points.Add(p);
                active.Add(p);
                // Clamped to n - 1 so points near the far edge stay inside the grid.
                grid[Mathf.Min(n - 1, (int)(p.x / cell)), Mathf.Min(n - 1, (int)(p.y / cell))] = points.Count - 1;
            }

            bool Fits(Vector2 p)
            {
                if (p.x < 0 || p.y < 0 || p.x >= size || p.y >= size) return false;
                int cx = (int)(p.x / cell), cy = (int)(p.y / cell);
                // Looks two cells each way, since a point within radius can be at most two cells
                // of side radius/√2 away.
                for (int x = Mathf.Max(0, cx - 2); x <= Mathf.Min(n - 1, cx + 2); x++)
                {
                    for (int y = Mathf.Max(0, cy - 2); y <= Mathf.Min(n - 1, cy + 2); y++)
                    {
                        int i = grid[x, y];
                        if (i >= 0 && (points[i] - p).sqrMagnitude < radius * radius) return false;
                    }
                }
                return true;
            }

            Add(new Vector2(Random.Range(0f, size), Random.Range(0f, size)));
            while (active.Count > 0)
            {
                int index = Random.Range(0, active.Count);
                var center = active[index];
                bool found = false;
                for (int t = 0; t < k; t++)
                {
                    float angle = Random.Range(0f, Mathf.PI * 2);
                    float dist = Random.Range(radius, radius * 2);
                    var p = center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * dist;
                    if (Fits(p))
                    {
                        Add(p);
                        found = true;
                        break;
                    }
                }
                if (!found) active.RemoveAt(index);
            }
            return points;
        }
    }
}

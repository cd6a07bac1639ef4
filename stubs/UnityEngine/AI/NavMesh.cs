// Stand-in for Unity's AI module (NavMesh, NavMeshHit, NavMeshObstacle, NavMeshTriangulation): the walkable surface is a
// triangle mesh given by the scene (NavMesh.Bake, a stand-in-only call playing the baked data); enabled carving
// obstacles cut out the area within their radius. SamplePosition finds the nearest walkable point; no agents here.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshObstacleShape { Capsule = 0, Box = 1 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
        public int[] areas;
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Capsule;

        /// <summary>True when the point (on the ground plane) lies inside the carved area.</summary>
        internal bool Covers(Vector3 _point)
        {
            Vector3 s = this.transform.lossyScale;
            Vector3 local = this.transform.InverseTransformPoint(_point) - this.center;
            if (this.shape == NavMeshObstacleShape.Capsule)
            {
                float r = this.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                Vector3 c = this.transform.TransformPoint(this.center);
                float dx = _point.x - c.x, dz = _point.z - c.z;
                return dx * dx + dz * dz < r * r;
            }
            return Mathf.Abs(local.x) < this.size.x * 0.5f && Mathf.Abs(local.z) < this.size.z * 0.5f;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        private static Vector3[] vertices = new Vector3[0];
        private static int[] indices = new int[0];

        /// <summary>Stand-in only: sets the baked walkable surface of the loaded scene (triangles by vertex index).</summary>
        public static void Bake(Vector3[] _vertices, int[] _indices)
        {
            vertices = (Vector3[])(_vertices ?? new Vector3[0]).Clone();
            indices = (int[])(_indices ?? new int[0]).Clone();
        }

        public static void RemoveAllNavMeshData() { Bake(null, null); }

        private static List<NavMeshObstacle> Carvers()
        {
            return new List<NavMeshObstacle>(Array.FindAll(Object.FindObjectsOfType<NavMeshObstacle>(), o => o.carving && o.isActiveAndEnabled));
        }

        /// <summary>The surface as it stands: triangles whose centre lies in a carved area are left out.</summary>
        public static NavMeshTriangulation CalculateTriangulation()
        {
            List<NavMeshObstacle> carvers = Carvers();
            List<int> kept = new List<int>();
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                Vector3 centre = (vertices[indices[i]] + vertices[indices[i + 1]] + vertices[indices[i + 2]]) / 3f;
                // Triangles are dropped whole when their centre is covered, rather than being cut
                // along the obstacle's outline as Unity's carving does; every area comes back as
                // 0.
                if (!carvers.Exists(o => o.Covers(centre))) kept.AddRange(new[] { indices[i], indices[i + 1], indices[i + 2] });
            }
            return new NavMeshTriangulation { vertices = (Vector3[])vertices.Clone(), indices = kept.ToArray(), areas = new int[kept.Count / 3] };
        }

        /// <summary>The nearest point of the surface within maxDistance that is not carved out.</summary>
        public static bool SamplePosition(Vector3 _sourcePosition, out NavMeshHit _hit, float _maxDistance, int _areaMask)
        {
            List<NavMeshObstacle> carvers = Carvers();
            _hit = new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            bool found = false;
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                Vector3 a = vertices[indices[i]], b = vertices[indices[i + 1]], c = vertices[indices[i + 2]];
                Vector3 p = ClosestPointOnTriangle(_sourcePosition, a, b, c);
                float d = Vector3.Distance(p, _sourcePosition);
                // The area mask argument is ignored. A closest point that lies in a carved area is
                // simply rejected. No other point of that triangle is tried, so a sample over a
                // carved spot can fail, or land on a farther triangle, where Unity would return
                // the nearest uncarved edge.
                if (d <= _maxDistance && d < _hit.distance && !carvers.Exists(o => o.Covers(p)))
                {
                    _hit = new NavMeshHit { position = p, normal = Vector3.Cross(b - a, c - a).normalized, distance = d, mask = 1, hit = true };
                    found = true;
                }
            }
            return found;
        }

        private static Vector3 ClosestPointOnTriangle(Vector3 _p, Vector3 _a, Vector3 _b, Vector3 _c)
        {
            Vector3 ab = _b - _a, ac = _c - _a, ap = _p - _a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f) return _a;
            Vector3 bp = _p - _b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3) return _b;
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f) return _a + ab * (d1 / (d1 - d3));
            Vector3 cp = _p - _c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6) return _c;
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f) return _a + ac * (d2 / (d2 - d6));
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f) return _b + (_c - _b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            float denom = 1f / (va + vb + vc);
            return _a + ab * (vb * denom) + ac * (vc * denom);
        }
    }
}

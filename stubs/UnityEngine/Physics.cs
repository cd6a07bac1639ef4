// Stand-in for Unity's physics queries and colliders: Physics.Raycast/RaycastAll/SphereCast/OverlapSphere test the
// world-space bounds (axis-aligned box) of the enabled colliders on active objects, honouring the layer mask; colliders
// and Rigidbody hold their values (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return this.GetComponentInParent<Rigidbody>(); } }
        /// <summary>The collider's box in its own space (center, size).</summary>
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
        public Bounds bounds
        {
            get
            {
                Bounds lb = this.LocalBounds;
                Transform t = this.transform;
                Bounds b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                Vector3 e = lb.extents;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = lb.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(t.TransformPoint(corner));
                }
                return b;
            }
        }
        public Vector3 ClosestPoint(Vector3 _position) { return this.bounds.ClosestPoint(_position); }
        public bool Raycast(Ray _ray, out RaycastHit _hit, float _maxDistance)
        {
            float d;
            _hit = new RaycastHit();
            if (!this.bounds.IntersectRay(_ray, out d) || d > _maxDistance) { return false; }
            // The normal is the reversed ray direction, not the surface normal that Unity reports
            // for the hit.
            _hit = new RaycastHit { point = _ray.GetPoint(d), distance = d, collider = this, normal = -_ray.direction };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(this.center, this.size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        internal override Bounds LocalBounds { get { return new Bounds(this.center, Vector3.one * (this.radius * 2f)); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBounds
        {
            get
            {
                Vector3 s = Vector3.one * (this.radius * 2f);
                s[this.direction] = Mathf.Max(this.height, this.radius * 2f);
                return new Bounds(this.center, s);
            }
        }
    }

    /// <summary>
    /// No mesh is read here: a MeshCollider is hit as a unit box around its object's origin, unlike
    /// Unity, which tests against its mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public void AddForce(Vector3 _force) { this.AddForce(_force, ForceMode.Force); }
        /// <summary>
        /// Force and Acceleration change nothing in this stub, whereas Unity applies them over the
        /// next physics step.
        /// </summary>
        public void AddForce(Vector3 _force, ForceMode _mode) { if (_mode == ForceMode.Impulse || _mode == ForceMode.VelocityChange) { this.velocity += _mode == ForceMode.Impulse ? _force / this.mass : _force; } }
        public void MovePosition(Vector3 _position) { this.transform.position = _position; }
        public void MoveRotation(Quaternion _rotation) { this.transform.rotation = _rotation; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        private static IEnumerable<Collider> Colliders(int _layerMask)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy || (_layerMask & (1 << go.layer)) == 0) { continue; }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled && (queriesHitTriggers || !c.isTrigger)) { yield return c; }
                }
            }
        }

        public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(_layerMask))
            {
                RaycastHit h;
                if (c.Raycast(_ray, out h, _maxDistance)) { hits.Add(h); }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 _origin, Vector3 _direction, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(_origin, _direction), _maxDistance, _layerMask);
        }

        /// <summary>
        /// _q is ignored here and only queriesHitTriggers decides whether triggers are hit, unlike
        /// Unity, which honours the argument.
        /// </summary>
        public static bool Raycast(Ray _ray, out RaycastHit _hitInfo, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers, QueryTriggerInteraction _q = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(_ray, _maxDistance, _layerMask);
            _hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray _ray, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            RaycastHit h;
            return Raycast(_ray, out h, _maxDistance, _layerMask);
        }
        public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hitInfo, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(_origin, _direction), out _hitInfo, _maxDistance, _layerMask);
        }
        public static bool Raycast(Vector3 _origin, Vector3 _direction, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            RaycastHit h;
            return Raycast(new Ray(_origin, _direction), out h, _maxDistance, _layerMask);
        }

        /// <summary>A sphere swept along the ray: the colliders' boxes grown by the radius.</summary>
        public static bool SphereCast(Ray _ray, float _radius, out RaycastHit _hitInfo, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            _hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Collider c in Colliders(_layerMask))
            {
                Bounds b = c.bounds;
                b.extents += Vector3.one * _radius;
                float d;
                if (b.IntersectRay(_ray, out d) && d <= _maxDistance && d < best)
                {
                    best = d;
                    _hitInfo = new RaycastHit { point = c.bounds.ClosestPoint(_ray.GetPoint(d)), distance = d, collider = c, normal = -_ray.direction };
                }
            }
            return best < float.PositiveInfinity;
        }
        public static bool SphereCast(Vector3 _origin, float _radius, Vector3 _direction, out RaycastHit _hitInfo, float _maxDistance = float.PositiveInfinity, int _layerMask = DefaultRaycastLayers)
        {
            return SphereCast(new Ray(_origin, _direction), _radius, out _hitInfo, _maxDistance, _layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 _position, float _radius, int _layerMask = AllLayers)
        {
            return Colliders(_layerMask).Where(c => c.bounds.SqrDistance(_position) <= _radius * _radius).ToArray();
        }
        public static bool CheckSphere(Vector3 _position, float _radius, int _layerMask = DefaultRaycastLayers) { return OverlapSphere(_position, _radius, _layerMask).Length > 0; }
    }
}

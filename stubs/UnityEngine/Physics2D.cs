// Stand-in for the game engine's 2D physics (UnityEngine). Nothing is simulated: bodies keep
// velocity and gravity scale but do not move by themselves and no collision is detected (the
// host moves objects and reports contacts). Raycast does real work over the colliders'
// axis-aligned bounds; IgnoreCollision records the pair.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        [SerializeField] internal float _gravityScale = 1;
        internal Vector2 _velocity;

        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }
        public float gravityScale { get { return _gravityScale; } set { _gravityScale = value; } }

        /// <summary>
        /// A force acts over one physics step of 0.02 s on a body of mass 1.
        /// </summary>
        public void AddForce(Vector2 force) { _velocity += force * 0.02f; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] internal bool _isTrigger;
        [SerializeField] internal Vector2 _offset;

        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
        public Vector2 offset { get { return _offset; } set { _offset = value; } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal virtual Vector2 Extent { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                // The bounds are built from the world position alone, so the object's scale and
                // rotation leave them unchanged, while Unity's bounds grow with scale and enclose
                // the rotated shape.
                Vector3 center = transform.position + (Vector3)_offset;
                center.z = 0;
                Vector2 e = Extent;
                return new Bounds(center, new Vector3(e.x, e.y, 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] internal Vector2 _size = new Vector2(1, 1);

        public Vector2 size { get { return _size; } set { _size = value; } }

        internal override Vector2 Extent { get { return _size; } }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] internal float _radius = 0.5f;

        internal override Vector2 Extent { get { return new Vector2(_radius * 2, _radius * 2); } }
    }

    /// <summary>
    /// An edge lying along the local x axis, Width long and centred on the offset.
    /// </summary>
    public class EdgeCollider2D : Collider2D
    {
        [SerializeField] internal float _width = 1;

        internal override Vector2 Extent { get { return new Vector2(_width, 0); } }
    }

    public struct ContactPoint2D
    {
        internal Collider2D _otherCollider;
        internal Vector2 _normal;

        /// <summary>
        /// The receiver's own collider.
        /// </summary>
        public Collider2D otherCollider { get { return _otherCollider; } }
        public Vector2 normal { get { return _normal; } }
    }

    public class Collision2D
    {
        readonly Collider2D _collider;
        readonly ContactPoint2D[] _contacts;

        internal Collision2D(Collider2D other, Collider2D own, Vector2 normal)
        {
            _collider = other;
            ContactPoint2D p = new ContactPoint2D();
            p._otherCollider = own;
            p._normal = normal;
            _contacts = new[] { p };
        }

        public Collider2D collider { get { return _collider; } }

        /// <summary>
        /// The other body's object, or its collider's object when it has no body.
        /// </summary>
        public GameObject gameObject
        {
            get
            {
                Rigidbody2D body = _collider.attachedRigidbody;
                return body != null ? body.gameObject : _collider.gameObject;
            }
        }

        public ContactPoint2D[] contacts { get { return _contacts; } }
    }

    public struct RaycastHit2D
    {
        internal Collider2D _collider;
        internal float _distance;

        public Collider2D collider { get { return _collider; } }
        public float distance { get { return _distance; } }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            _ignored.Add((collider1, collider2));
            _ignored.Add((collider2, collider1));
        }

        internal static bool IsIgnored(Collider2D a, Collider2D b) { return _ignored.Contains((a, b)); }

        internal static void ResetIgnored() { _ignored.Clear(); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, Mathf.Infinity, ~(1 << 2));
        }

        /// <summary>
        /// The nearest enabled collider on an active object, in the layer mask, whose
        /// axis-aligned bounds the ray crosses within the distance.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            Vector2 dir = direction;
            dir.Normalize();
            float bestT = float.PositiveInfinity;
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (!c.enabled) continue;
                    float t;
                    // A circle is hit at its bounding square, so a ray can report a hit or a
                    // shorter distance where Unity, testing the circle itself, reports a miss or a
                    // longer distance.
                    if (Crosses(origin, dir, c.bounds, out t) && t <= distance && t < bestT)
                    {
                        bestT = t;
                        best._collider = c;
                        best._distance = t;
                    }
                }
            }
            return best;
        }

        static bool Crosses(Vector2 o, Vector2 d, Bounds b, out float t)
        {
            float tMin = 0, tMax = float.PositiveInfinity;
            t = 0;
            float[] origin = { o.x, o.y }, dir = { d.x, d.y }, min = { b.min.x, b.min.y }, max = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i];
                float t2 = (max[i] - origin[i]) / dir[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            t = tMin;
            return true;
        }
    }
}

// Stand-in for Unity's physics, written from its callers: colliders are world-aligned boxes, the ground is
// the plane y = 0, rigidbodies move by their velocity without gravity, and each step sends OnTriggerEnter
// to both sides of a newly overlapping pair where one is a trigger and one moves.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal bool Live => enabled && gameObject.activeInHierarchy;

        internal bool Moves => GetComponentInParent<Rigidbody>(true) || GetComponentInParent<CharacterController>(true);

        internal abstract (Vector3 min, Vector3 max) Bounds();

        /// <summary>
        /// A rotated collider grows to the world-aligned box around its eight corners, so it
        /// reaches further than the same collider does in Unity.
        /// </summary>
        protected (Vector3 min, Vector3 max) Box(Vector3 center, Vector3 size)
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (var i = 0; i < 8; i++)
            {
                var corner = center + new Vector3(size.x * ((i & 1) - 0.5f), size.y * ((i >> 1 & 1) - 0.5f), size.z * ((i >> 2 & 1) - 0.5f));
                var p = transform.TransformPoint(corner);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override (Vector3 min, Vector3 max) Bounds() => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// A sphere counts as the box that encloses it, so rays and overlaps can hit its corners,
        /// while Unity tests the round shape itself.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Bounds() => Box(center, Vector3.one * (radius * 2));
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public bool isGrounded { get; private set; }

        internal override (Vector3 min, Vector3 max) Bounds() => Box(center, new Vector3(radius * 2, height, radius * 2));

        /// <summary>
        /// Moves by the full motion without sweeping against any collider, then lifts the bottom
        /// back up to y = 0; Unity's Move stops at the colliders it runs into.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            var bottom = Bounds().min.y;
            isGrounded = bottom <= 0f;
            if (isGrounded) transform.position -= new Vector3(0f, bottom, 0f);
        }
    }

    /// <summary>
    /// Has no gravity, mass or collision response: Simulate only adds linearVelocity times the step
    /// to the position, while Unity applies gravity by default.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static HashSet<(Collider, Collider)> _touching = new();

        private static IEnumerable<Collider> Colliders(int layerMask) =>
            EngineLoop.objects.ToArray().Where(go => go && (layerMask & 1 << go.layer) != 0)
                .SelectMany(go => go.GetComponents<Collider>()).Where(c => c.Live);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            var nearest = maxDistance;
            foreach (var collider in Colliders(layerMask))
            {
                var (min, max) = collider.Bounds();
                if (!Enter(ray, min, max, out var distance) || distance > nearest) continue;
                nearest = distance;
                hitInfo = new RaycastHit { collider = collider, distance = distance, point = ray.GetPoint(distance) };
            }
            return hitInfo.collider != null;
        }

        // Slab test; a ray that starts inside the box misses it.
        private static bool Enter(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float near = 0f, far = float.PositiveInfinity;
            var inside = true;
            for (var axis = 0; axis < 3; axis++)
            {
                var o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                var d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                var lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z;
                var hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                inside &= o > lo && o < hi;
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) near = float.PositiveInfinity;
                    continue;
                }
                var t1 = (lo - o) / d;
                var t2 = (hi - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return !inside && near <= far;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            Colliders(layerMask).Where(c =>
            {
                var (min, max) = c.Bounds();
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();

        public static void Simulate(float step)
        {
            foreach (var go in EngineLoop.objects.ToArray())
            {
                var body = go ? go.GetComponent<Rigidbody>() : null;
                if (body && go.activeInHierarchy) go.transform.position += body.linearVelocity * step;
            }

            var colliders = Colliders(~0).Select(c => (collider: c, bounds: c.Bounds(), moves: c.Moves)).ToArray();
            var touching = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var (a, ab, am) = colliders[i];
                    var (b, bb, bm) = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || !(am || bm) || a.gameObject == b.gameObject) continue;
                    if (ab.min.x > bb.max.x || bb.min.x > ab.max.x || ab.min.y > bb.max.y || bb.min.y > ab.max.y
                        || ab.min.z > bb.max.z || bb.min.z > ab.max.z) continue;
                    touching.Add((a, b));
                    if (_touching.Contains((a, b))) continue;
                    // Only OnTriggerEnter is sent; Unity also sends OnTriggerStay and
                    // OnTriggerExit, and pairs with no trigger get no OnCollisionEnter and are not
                    // pushed apart here.
                    EngineLoop.Send("OnTriggerEnter", a, b);
                    EngineLoop.Send("OnTriggerEnter", b, a);
                }
            }
            _touching = touching;
        }
    }
}

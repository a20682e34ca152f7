// Stand-in for Unity's engine (UnityEngine): physics without simulation; bodies and colliders keep their values, casts hit what the host's raycast says.
using System;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>Host API (stand-in only): the collider a ray (origin, direction, max distance) hits, as physics would find it; unset, casts miss.</summary>
        public static Func<Vector3, Vector3, float, Collider> HostRaycast;

        // No collision world exists, so every cast misses unless the host says what it hits.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Collider c = HostRaycast?.Invoke(origin, direction, maxDistance);
            hitInfo = c == null ? default : new RaycastHit { collider = c, point = c.transform.position, distance = Vector3.Distance(origin, c.transform.position) };
            return c != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        // The sphere is taken along its centre line: the host's raycast says what it meets.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;

        // A continuous force over one physics step (Unity's default ForceMode.Force).
        public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider { }

    public class SphereCollider : Collider { }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        // Nothing to collide with but the ground the host's raycast finds straight below: a move down stops on it.
        public CollisionFlags Move(Vector3 motion)
        {
            Vector3 to = transform.position + motion;
            RaycastHit hit = default;
            bool landed = motion.y < 0f && Physics.Raycast(transform.position, Vector3.down, out hit, -motion.y) && hit.point.y > to.y;
            if (landed) to.y = hit.point.y;
            transform.position = to;
            return landed ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    // Made by the host when it sends OnCollisionEnter and the like.
    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;
        public Transform transform => gameObject != null ? gameObject.transform : null;
    }
}

// Stand-in for the Unity engine: colliders, rigidbodies and collisions as data. There is no physics
// engine: nothing moves by itself, raycasts find nothing, and Host delivers the collision messages.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        /// <summary>World box: a unit box scaled by the transform.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    /// <summary>Keeps velocity and settings; AddForce changes velocity at once by its mode.</summary>
    public class Rigidbody : Component
    {
        [NonSerialized] public Vector3 velocity;
        public float mass = 1f;
        public float drag;
        public RigidbodyConstraints constraints;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force * (1f / mass); break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionZ = 8,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>A contact with another object, as OnCollisionEnter receives it.</summary>
    public class Collision
    {
        internal Collision(GameObject other, Vector3 point, Vector3 relativeVelocity)
        {
            gameObject = other;
            collider = other.GetComponent<Collider>();
            rigidbody = collider != null ? collider.attachedRigidbody : other.GetComponentInParent<Rigidbody>();
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint { point = point } };
        }

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    /// <summary>No physics world: every raycast misses.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }
}

// Stand-in for UnityEngine's 2D physics: bodies keep velocity and move by it each fixed step; colliders answer point and overlap queries from their shapes; no contacts are simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
    }

    public sealed class Rigidbody2D : Component
    {
        static Rigidbody2D() => Engine.PhysicsStep += Simulate;

        private Vector2 currentVelocity;
        private bool sleeping;

        public Vector2 velocity
        {
            get => currentVelocity;
            set
            {
                currentVelocity = value;
                sleeping = false;
            }
        }

        public float angularVelocity { get; set; }
        public RigidbodyType2D bodyType { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool simulated { get; set; } = true;

        public bool isKinematic
        {
            get => bodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        // A sleeping body rests where it is, as on the ground, until a force or a velocity wakes it.
        public void Sleep()
        {
            velocity = Vector2.zero;
            angularVelocity = 0f;
            sleeping = true;
        }

        public bool IsSleeping() => sleeping;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
            => velocity += (mode == ForceMode2D.Force ? force * Time.fixedDeltaTime : force) / mass;

        /// <summary>
        /// Contacts here come from overlapping bounding boxes of every enabled, non-trigger
        /// collider, and each point is the other collider's bounds center. Unity reports the
        /// contacts its solver found, with the actual touching points.
        /// </summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            int count = 0;
            var own = Collider2D.Live().Where(c => c.attachedRigidbody == this && !c.isTrigger).ToList();
            foreach (var other in Collider2D.Live())
                foreach (var mine in own)
                    if (count < contacts.Length && other.attachedRigidbody != this && !other.isTrigger && mine.IsTouching(other))
                        contacts[count++] = new ContactPoint2D { collider = other, otherCollider = mine, point = other.bounds.center };
            return count;
        }

        private static void Simulate(float dt)
        {
            foreach (var body in FindObjectsOfType<Rigidbody2D>())
            {
                // Only dynamic bodies move here, and no collisions are resolved, so bodies pass
                // through colliders. In Unity a kinematic body also moves by its velocity.
                if (!body.simulated || body.sleeping || body.bodyType != RigidbodyType2D.Dynamic)
                    continue;
                body.velocity += Physics2D.gravity * body.gravityScale * dt;
                foreach (var constant in body.GetComponents<ConstantForce2D>())
                    if (constant.enabled)
                        body.velocity += constant.force / body.mass * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                body.transform.Rotate(new Vector3(0f, 0f, body.angularVelocity * dt));
            }
        }
    }

    public sealed class ConstantForce2D : Behaviour
    {
        public Vector2 force { get; set; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        internal static IEnumerable<Collider2D> Live() => FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        public bool OverlapPoint(Vector2 point) => isActiveAndEnabled && Contains(point);

        protected virtual bool Contains(Vector2 point) => false;

        /// <summary>
        /// This tests overlap of axis-aligned bounding boxes, so rotated boxes and circles touch by
        /// their boxes. Unity tests the true shapes.
        /// </summary>
        public bool IsTouching(Collider2D collider)
        {
            if (!isActiveAndEnabled || collider == null || !collider.isActiveAndEnabled)
                return false;
            Bounds a = bounds, b = collider.bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        protected static Bounds Enclose(IEnumerable<Vector3> points)
        {
            var list = points.ToList();
            var min = new Vector3(list.Min(p => p.x), list.Min(p => p.y), list.Min(p => p.z));
            var max = new Vector3(list.Max(p => p.x), list.Max(p => p.y), list.Max(p => p.z));
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds => Enclose(new[] { new Vector2(-1f, -1f), new Vector2(1f, -1f), new Vector2(-1f, 1f), new Vector2(1f, 1f) }
            .Select(c => transform.TransformPoint(offset + new Vector2(c.x * size.x, c.y * size.y) * 0.5f)));

        protected override bool Contains(Vector2 point)
        {
            var local = (Vector2)transform.InverseTransformPoint(point) - offset;
            return Mathf.Abs(local.x) <= size.x * 0.5f && Mathf.Abs(local.y) <= size.y * 0.5f;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        private float worldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));

        public override Bounds bounds => new Bounds(transform.TransformPoint(offset), new Vector3(2f * worldRadius, 2f * worldRadius, 0f));

        protected override bool Contains(Vector2 point) => Vector2.Distance(point, transform.TransformPoint(offset)) <= worldRadius;
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public override Bounds bounds => Enclose(points.Select(p => transform.TransformPoint(offset + p)));
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider, Collider2D otherCollider = null)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }
}

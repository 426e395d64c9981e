// Stand-in for the Unity engine's 2D physics: colliders that only report overlaps (circle with
// circle, edge with circle) and a body that moves where it is told. No forces, no collisions.
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Bounds(Vector3 center) { this.center = center; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal static bool Overlap(Collider2D a, Collider2D b) => (a, b) switch
        {
            (CircleCollider2D circle, CircleCollider2D other) => circle.Touches(other),
            (EdgeCollider2D edge, CircleCollider2D circle) => edge.Touches(circle),
            (CircleCollider2D circle, EdgeCollider2D edge) => edge.Touches(circle),
            _ => false,
        };
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 offset;
        public Bounds bounds => new Bounds((Vector2)transform.position + offset);

        internal bool Touches(CircleCollider2D other) =>
            Vector2.Distance(bounds.center, other.bounds.center) <= radius + other.radius;
    }

    public class EdgeCollider2D : Collider2D
    {
        /// <summary>Local to the object; fewer than two points touch nothing.</summary>
        public Vector2[] points = new Vector2[0];

        internal bool Touches(CircleCollider2D circle)
        {
            Vector2 c = circle.bounds.center, origin = transform.position;
            for (int i = 0; i + 1 < points.Length; i++)
            {
                Vector2 a = origin + points[i], d = points[i + 1] - points[i];
                float along = Vector2.Dot(d, d) == 0 ? 0 : Mathf.Clamp(Vector2.Dot(c - a, d) / Vector2.Dot(d, d), 0, 1);
                if (Vector2.Distance(a + d * along, c) <= circle.radius) return true;
            }
            return false;
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public bool freezeRotation;
        public Vector2 position => transform.position;
        public void MovePosition(Vector2 position) => transform.position = position;
    }
}

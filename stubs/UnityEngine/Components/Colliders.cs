// Part of this project's stand-in for Unity, written from the scripts' calls: Collider, BoxCollider, Collider2D,
// BoxCollider2D. No physics runs: a collider holds its box, and bounds gives it in world space (rotation ignored).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldBox(transform, center, size); } }

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            return new Bounds(t.TransformPoint(center), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
    }

    // Its bounds have no depth, at the depth of its transform.
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public override Bounds bounds { get { return BoxCollider.WorldBox(transform, offset, new Vector3(size.x, size.y, 0f)); } }
    }
}

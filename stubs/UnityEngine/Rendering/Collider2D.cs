// Stand-in for the Unity engine's Collider2D (plain: no physics; shapes are read by Physics2D.OverlapBoxAll and bounds).
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [field: SerializeField] public bool isTrigger { get; set; }
        [field: SerializeField] public Vector2 offset { get; set; }

        /// <summary>The world box around the shape (rotation ignored).</summary>
        public Bounds bounds => new Bounds(WorldCenter(), WorldSize());

        // World centre: the position moved by offset scaled by lossyScale (rotation ignored).
        internal Vector2 WorldCenter()
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
        }

        // World width and height of the shape.
        internal abstract Vector2 WorldSize();
    }
}

// Stand-in for the Unity engine's CircleCollider2D (plain: no physics; radius is scaled by |lossyScale.x|).
namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        [field: SerializeField] public float radius { get; set; } = 0.5f;

        internal float WorldRadius() { return radius * System.Math.Abs(transform.lossyScale.x); }

        internal override Vector2 WorldSize() { return new Vector2(2 * WorldRadius(), 2 * WorldRadius()); }
    }
}

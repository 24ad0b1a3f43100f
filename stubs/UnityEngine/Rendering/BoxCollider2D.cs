// Stand-in for the Unity engine's BoxCollider2D (plain: no physics; size zero means the RectTransform's rect size).
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; }

        internal override Vector2 WorldSize()
        {
            Vector2 sz = size;
            if (sz.x == 0f && sz.y == 0f && transform is RectTransform rt) sz = new Vector2(rt.rect.width, rt.rect.height);
            Vector3 s = transform.lossyScale;
            return new Vector2(sz.x * System.Math.Abs(s.x), sz.y * System.Math.Abs(s.y));
        }
    }
}

// Stand-in for the Unity engine's Canvas (plain: renders nothing; null worldCamera = screen-space overlay).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public bool overrideSorting { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }

        // A Canvas lives on a RectTransform, as in Unity.
        internal override void Attached() { gameObject.AddComponent<RectTransform>(); }
    }
}

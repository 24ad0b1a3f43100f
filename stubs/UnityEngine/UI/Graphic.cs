// Stand-in for the Unity engine's UI Graphic (plain: renders nothing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private bool _raycastTarget = true;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Material _material;
        private Material _defaultMaterial;

        public virtual bool raycastTarget { get { return _raycastTarget; } set { _raycastTarget = value; } }

        public virtual Color color { get { return _color; } set { _color = value; } }

        // Like Unity, reads back a default material when none was set.
        public virtual Material material
        {
            get { return _material != null ? _material : (_defaultMaterial ?? (_defaultMaterial = new Material())); }
            set { _material = value; }
        }

        public virtual void SetNativeSize() { }

        // A Graphic lives on a RectTransform, as in Unity.
        internal override void Attached() { gameObject.AddComponent<RectTransform>(); }
    }
}

// Stand-in for the Unity engine's UI Button (plain: renders nothing).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } }

        // Clicks only while the Button is enabled and its object active in the hierarchy.
        internal bool Press()
        {
            if (!this || !enabled || !gameObject.activeInHierarchy) return false;
            _onClick.Invoke();
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    }
}

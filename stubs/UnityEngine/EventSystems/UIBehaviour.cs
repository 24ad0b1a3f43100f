// Stand-in for the Unity engine's UIBehaviour (plain: renders nothing).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }
}

// Stand-in for the Unity engine's UnityAction delegate (plain: renders nothing).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

// Stand-in for the Unity engine's AndroidJavaClass, the Android bridge (plain: no device; calls are logged).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

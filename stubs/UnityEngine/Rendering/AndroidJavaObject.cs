// Stand-in for the Unity engine's AndroidJavaObject, the Android bridge (plain: no device; calls are logged).
namespace UnityEngine
{
    public class AndroidJavaObject : System.IDisposable
    {
        private readonly string _name;

        public AndroidJavaObject(string className, params object[] args) { _name = className; }

        /// <summary>An AndroidJavaObject field gives a bridge object; value fields give default(T) (0 for int).</summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_name + "." + fieldName);
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + _name + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }

        public void Dispose() { }
    }
}

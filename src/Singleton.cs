/// <summary>
/// One shared instance per type, created on first use and kept for the whole process.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T _instance;

    /// <summary>
    /// The shared instance, created with new T() on first access.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}

// Stand-in for the platform's module tracker, which reports the screen ("module") being entered (plain: records and logs).
using UnityEngine;

/// <summary>Records each module the game enters.</summary>
public class ModuleManager
{
    private static ModuleManager _instance;

    static ModuleManager()
    {
        Player.OnReset += () => _instance = null;
    }

    /// <summary>The one tracker (a fresh one after Player.Reset).</summary>
    public static ModuleManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ModuleManager();
            return _instance;
        }
    }

    /// <summary>Key of the module entered last, or null.</summary>
    public string Current { get; private set; }

    /// <summary>Enters a module; sceneChange is true when it is entered during a scene change.</summary>
    public void EnterModule(string moduleKey, bool sceneChange)
    {
        Current = moduleKey;
        Debug.Log("ModuleManager: enter " + moduleKey + " (" + sceneChange + ")");
    }
}

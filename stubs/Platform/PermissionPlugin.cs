// Stand-in for the platform's runtime permission requests (plain: every permission is granted).
using UnityEngine;

/// <summary>Android runtime permissions.</summary>
public class PermissionPlugin
{
    /// <summary>
    /// Requests permissions (a bit mask); the answer comes through PluginManager.Instance.OnPermissionAction as
    /// (true, requestCode as text): granted.
    /// </summary>
    public void requestRuntimePermissions(int requestCode, long permissions)
    {
        Debug.Log("Permission request " + requestCode + " (" + permissions + "): granted");
        var answer = PluginManager.Instance.OnPermissionAction;
        if (answer != null)
            answer(true, requestCode.ToString());
    }
}

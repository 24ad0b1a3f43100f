// Stand-in for the platform SDK's native dialogs (plain: an alert is logged, nothing is shown).
using UnityEngine;

/// <summary>Native dialogs of the device.</summary>
public class InternalSDK
{
    /// <summary>Shows a native alert; here it is logged.</summary>
    public void popAlertDialog(string message)
    {
        Debug.Log("Alert: " + message);
    }
}

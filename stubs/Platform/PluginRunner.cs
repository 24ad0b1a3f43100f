// Part of the platform services stand-in: a hidden object that runs their deferred answers on the player loop.
using System;
using System.Collections;
using UnityEngine;

/// <summary>Runs callbacks one frame later from a hidden DontDestroyOnLoad object, re-created when destroyed.</summary>
internal class PluginRunner : MonoBehaviour
{
    private static PluginRunner _instance;

    /// <summary>Calls action at the next frame.</summary>
    public static void NextFrame(Action action)
    {
        if (_instance == null)
        {
            var go = new GameObject("[PluginManager]");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<PluginRunner>();
        }
        _instance.StartCoroutine(Defer(action));
    }

    private static IEnumerator Defer(Action action)
    {
        yield return null;
        action();
    }
}

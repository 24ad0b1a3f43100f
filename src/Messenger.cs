using System;
using System.Collections.Generic;

/// <summary>
/// Events by name with zero, one or two typed arguments. Dispatching an event nobody listens to
/// does nothing.
/// </summary>
public static class Messenger
{
    private static readonly Dictionary<string, List<Delegate>> _listeners = new Dictionary<string, List<Delegate>>();

    /// <summary>
    /// Listens to an event without arguments.
    /// </summary>
    public static void AddListener(string eventType, CallBack handler)
    {
        add(eventType, handler);
    }

    /// <summary>
    /// Listens to an event with one argument.
    /// </summary>
    public static void AddListener<T>(string eventType, CallBack<T> handler)
    {
        add(eventType, handler);
    }

    /// <summary>
    /// Listens to an event with two arguments.
    /// </summary>
    public static void AddListener<T, U>(string eventType, Action<T, U> handler)
    {
        add(eventType, handler);
    }

    /// <summary>
    /// Stops listening; an unknown event or handler is ignored.
    /// </summary>
    public static void RemoveListener(string eventType, CallBack handler)
    {
        remove(eventType, handler);
    }

    /// <summary>
    /// Stops listening; an unknown event or handler is ignored.
    /// </summary>
    public static void RemoveListener<T>(string eventType, CallBack<T> handler)
    {
        remove(eventType, handler);
    }

    /// <summary>
    /// Stops listening; an unknown event or handler is ignored.
    /// </summary>
    public static void RemoveListener<T, U>(string eventType, Action<T, U> handler)
    {
        remove(eventType, handler);
    }

    /// <summary>
    /// Calls the listeners of an event without arguments.
    /// </summary>
    public static void DispatchEvent(string eventType)
    {
        foreach (Delegate d in snapshot(eventType))
        {
            if (isListening(eventType, d) && d is CallBack)
            {
                ((CallBack)d)();
            }
        }
    }

    /// <summary>
    /// Calls the listeners of an event with one argument.
    /// </summary>
    public static void DispatchEvent<T>(string eventType, T arg)
    {
        foreach (Delegate d in snapshot(eventType))
        {
            if (isListening(eventType, d) && d is CallBack<T>)
            {
                ((CallBack<T>)d)(arg);
            }
        }
    }

    /// <summary>
    /// Calls the listeners of an event with two arguments.
    /// </summary>
    public static void DispatchEvent<T, U>(string eventType, T arg1, U arg2)
    {
        foreach (Delegate d in snapshot(eventType))
        {
            if (isListening(eventType, d) && d is Action<T, U>)
            {
                ((Action<T, U>)d)(arg1, arg2);
            }
        }
    }

    /// <summary>
    /// Removes every listener of every event.
    /// </summary>
    public static void Cleanup()
    {
        _listeners.Clear();
    }

    private static void add(string eventType, Delegate handler)
    {
        if (handler == null)
        {
            return;
        }
        List<Delegate> list;
        if (!_listeners.TryGetValue(eventType, out list))
        {
            list = new List<Delegate>();
            _listeners[eventType] = list;
        }
        list.Add(handler);
    }

    private static void remove(string eventType, Delegate handler)
    {
        List<Delegate> list;
        if (handler == null || !_listeners.TryGetValue(eventType, out list))
        {
            return;
        }
        int index = list.LastIndexOf(handler);
        if (index >= 0)
        {
            list.RemoveAt(index);
        }
    }

    // Listeners are called from a copy, so they may add or remove listeners (themselves too)
    // during a dispatch; one removed meanwhile is not called.
    private static Delegate[] snapshot(string eventType)
    {
        List<Delegate> list;
        if (!_listeners.TryGetValue(eventType, out list))
        {
            return new Delegate[0];
        }
        return list.ToArray();
    }

    private static bool isListening(string eventType, Delegate handler)
    {
        List<Delegate> list;
        return _listeners.TryGetValue(eventType, out list) && list.Contains(handler);
    }
}

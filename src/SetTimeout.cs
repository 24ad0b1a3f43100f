using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global timers on the player loop. A timer runs its callback after the given seconds, once or
/// repeatedly; timers outlive the objects that set them and survive scene loads until removed.
/// </summary>
public static class SetTimeout
{
    private class Timer
    {
        public CallBack fn;
        public float interval;
        public float remain;
        public bool once;
        public int addedFrame;
        public bool removed;
    }

    /// <summary>
    /// Advances the timers once a frame from a hidden object that survives scene loads.
    /// </summary>
    private class Runner : MonoBehaviour
    {
        void Update()
        {
            Tick(Time.deltaTime);
        }
    }

    private static readonly List<Timer> _timers = new List<Timer>();
    private static Runner _runner;

    /// <summary>
    /// Runs fn after seconds; with once false it runs every seconds until remove(fn). The count
    /// starts with the next frame, so even 0 seconds waits for the next frame.
    /// </summary>
    public static void add(float seconds, CallBack fn, bool once = true)
    {
        if (fn == null)
        {
            return;
        }
        ensureRunner();
        Timer timer = new Timer();
        timer.fn = fn;
        timer.interval = seconds;
        timer.remain = seconds;
        timer.once = once;
        timer.addedFrame = Time.frameCount;
        _timers.Add(timer);
    }

    /// <summary>
    /// Whether a timer for fn (same method and target) is pending.
    /// </summary>
    public static bool contains(CallBack fn)
    {
        for (int i = 0; i < _timers.Count; i++)
        {
            if (_timers[i].fn.Equals(fn))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Cancels every pending timer for fn. Removing a callback that has no timer does nothing.
    /// </summary>
    public static void remove(CallBack fn)
    {
        for (int i = _timers.Count - 1; i >= 0; i--)
        {
            if (_timers[i].fn.Equals(fn))
            {
                _timers[i].removed = true;
                _timers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Cancels every pending timer, including those still due in the current frame.
    /// </summary>
    public static void RemoveAll()
    {
        for (int i = 0; i < _timers.Count; i++)
        {
            _timers[i].removed = true;
        }
        _timers.Clear();
    }

    private static void ensureRunner()
    {
        if (_runner == null)
        {
            GameObject go = new GameObject("SetTimeout");
            Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<Runner>();
        }
    }

    private static void Tick(float deltaTime)
    {
        // A snapshot, so callbacks may add or remove timers (themselves included) while it runs;
        // timers removed meanwhile are skipped, and timers added in this frame wait for the next.
        Timer[] snapshot = _timers.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            Timer timer = snapshot[i];
            if (timer.removed)
            {
                continue;
            }
            if (timer.addedFrame == Time.frameCount)
            {
                continue;
            }
            timer.remain -= deltaTime;
            if (timer.remain > 0.0001f)
            {
                continue;
            }
            if (timer.once)
            {
                timer.removed = true;
                _timers.Remove(timer);
            }
            else
            {
                timer.remain = timer.interval;
            }
            timer.fn();
        }
    }
}

// Working replacement for the DOTween tween library (own code, only the members the game calls).
using System;

namespace DG.Tweening
{
    /// <summary>A callback without arguments (OnComplete).</summary>
    public delegate void TweenCallback();

    /// <summary>One running animation of a target, advanced each frame by the DOTween runner.</summary>
    public abstract class Tween
    {
        internal object Target;
        internal float Duration, Elapsed;
        internal bool Started, Killed;
        internal Action Startup;        // reads the start value (at the first update)
        internal Action<float> Apply;   // applies the eased progress 0..1
        internal TweenCallback Complete;

        internal Tween() { }

        // Unity null: the target was destroyed.
        internal bool TargetGone => Target is UnityEngine.Object o && o == null;

        // Advances by dt with the default ease (OutQuad); completes at the end.
        internal void Step(float dt)
        {
            if (!Started) { Started = true; Startup(); }
            Elapsed += dt;
            if (Duration > 0f && Elapsed < Duration)
            {
                float t = Elapsed / Duration;
                Apply(t * (2f - t));
            }
            else End();
        }

        // Applies the end value, then fires OnComplete once.
        internal void End()
        {
            if (!Started) { Started = true; Startup(); }
            Killed = true;
            Apply(1f);
            Complete?.Invoke();
        }
    }

    /// <summary>A tween that animates a value from its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }
}

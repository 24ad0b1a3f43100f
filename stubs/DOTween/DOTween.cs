// Working replacement for the DOTween tween library (own code, only the members the game calls).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>The tween manager: holds the running tweens, ticked each frame by a hidden runner object.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenRunner _runner;

        /// <summary>Kills every tween (complete: apply end values and fire OnComplete first). Returns how many.</summary>
        public static int KillAll(bool complete = false) => Kill(null, true, complete);

        internal static int Kill(object target, bool all, bool complete)
        {
            int n = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t.Killed || (!all && !ReferenceEquals(t.Target, target))) continue;
                n++;
                if (complete && !t.TargetGone) t.End();
                else t.Killed = true;
            }
            _tweens.RemoveAll(t => t.Killed);
            return n;
        }

        internal static void Add(Tween t)
        {
            if (_runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenRunner>();
            }
            _tweens.Add(t);
        }

        // One frame: advance a snapshot in creation order; tweens added meanwhile start next frame.
        internal static void Tick(float dt)
        {
            foreach (var t in _tweens.ToArray())
            {
                if (t.Killed) continue;
                if (t.TargetGone) { t.Killed = true; continue; }
                try { t.Step(dt); }
                catch (Exception e) { t.Killed = true; Debug.LogException(e); }   // a failing OnComplete does not stop the others
            }
            _tweens.RemoveAll(t => t.Killed);
        }

        // The runner was destroyed: pending tweens are dropped.
        internal static void Drop(DOTweenRunner runner)
        {
            if (!ReferenceEquals(runner, _runner)) return;
            foreach (var t in _tweens) t.Killed = true;
            _tweens.Clear();
            _runner = null;
        }
    }

    /// <summary>Hidden DontDestroyOnLoad component whose Update advances all tweens by Time.deltaTime.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update() { DOTween.Tick(Time.deltaTime); }
        private void OnDestroy() { DOTween.Drop(this); }
    }
}

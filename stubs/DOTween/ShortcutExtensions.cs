// Working replacement for the DOTween tween library (own code, only the members the game calls).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Tween shortcuts on transforms (absolute end values, default ease OutQuad).</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves localPosition to endValue (snapping: whole numbers).</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Move(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping);

        /// <summary>Moves the world position to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.position, v => target.position = v, endValue, false);

        /// <summary>Moves localPosition.y to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0f;
            return Make<Vector3, Vector3, VectorOptions>(target, duration, () => from = target.localPosition.y, e =>
            {
                var p = target.localPosition;
                p.y = e >= 1f ? endValue : from + (endValue - from) * e;
                target.localPosition = p;
            });
        }

        /// <summary>Scales uniformly to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Scales localScale to endValue.</summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.localScale, v => target.localScale = v, endValue, false);

        /// <summary>Rotates localRotation to Quaternion.Euler(endValue), the shortest way per axis.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default, delta = default;
            return Make<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                from = target.localEulerAngles;
                delta = new Vector3(Delta(from.x, endValue.x), Delta(from.y, endValue.y), Delta(from.z, endValue.z));
            }, e =>
            {
                if (e >= 1f) target.localRotation = Quaternion.Euler(endValue.x, endValue.y, endValue.z);
                else target.localEulerAngles = new Vector3(from.x + delta.x * e, from.y + delta.y * e, from.z + delta.z * e);
            });
        }

        /// <summary>Moves localPosition along the path (current position first) at constant speed.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            FollowPath(target, path, duration, pathType, resolution, () => target.localPosition, v => target.localPosition = v);

        /// <summary>Moves the world position along the path (current position first) at constant speed.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null) =>
            FollowPath(target, path, duration, pathType, resolution, () => target.position, v => target.position = v);

        /// <summary>Kills the tweens whose target is this object (complete: apply end values, fire OnComplete). Returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) =>
            target is null ? 0 : DOTween.Kill(target, false, complete);

        private static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(object target, float duration, Action startup, Action<float> apply)
        {
            var t = new TweenerCore<T1, T2, TO> { Target = target, Duration = duration, Startup = startup, Apply = apply };
            DOTween.Add(t);
            return t;
        }

        private static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snap)
        {
            Vector3 from = default;
            return Make<Vector3, Vector3, VectorOptions>(target, duration, () => from = get(), e =>
            {
                var v = e >= 1f ? end : Vector3.LerpUnclamped(from, end, e);
                if (snap) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
                set(v);
            });
        }

        /// <summary>
        /// DOLocalPath and DOPath drop pathMode and gizmoColor before this call, so neither has any
        /// effect in this stub. In DOTween, pathMode only sets how a look-at orientation is worked
        /// out and gizmoColor only colours the path drawn as an editor gizmo, so neither changes
        /// the position along the path there either.
        /// </summary>
        private static TweenerCore<Vector3, Path, PathOptions> FollowPath(Transform target, Vector3[] path, float duration, PathType type, int resolution,
            Func<Vector3> get, Action<Vector3> set)
        {
            var wps = new Vector3[path.Length + 1];
            Array.Copy(path, 0, wps, 1, path.Length);
            Path p = null;
            return Make<Vector3, Path, PathOptions>(target, duration, () => { wps[0] = get(); p = new Path(type, wps, resolution); },
                e => set(e >= 1f ? p.End : p.GetPoint(e)));
        }

        // Signed shortest angle from a to b, in -180..180.
        private static float Delta(float a, float b)
        {
            float d = (b - a) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }
    }
}

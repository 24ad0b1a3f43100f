// Working replacement for the DOTween tween library (own code, only the members the game calls).
namespace DG.Tweening
{
    /// <summary>Settings chained on a tween.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>Sets the callback fired once when the tween completes (after the end value is applied).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.Complete = action;
            return t;
        }
    }
}

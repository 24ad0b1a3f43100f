// Working replacement for the DOTween tween library (own code, only the members the game calls).
namespace DG.Tweening.Core
{
    /// <summary>The typed tweener the shortcuts return (T1: animated value, T2: end value, TPlugOptions: options).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        internal TweenerCore() { }
    }
}

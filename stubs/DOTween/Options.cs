// Working replacement for the DOTween tween library (own code, only the members the game calls).
namespace DG.Tweening.Plugins.Options
{
    /// <summary>Options of a Vector3 tween (none are used).</summary>
    public struct VectorOptions { }

    /// <summary>Options of a rotation tween (none are used).</summary>
    public struct QuaternionOptions { }

    /// <summary>Options of a path tween (none are used).</summary>
    public struct PathOptions { }
}

// Working replacement for the DOTween tween library (own code, only the members the game calls).
namespace DG.Tweening
{
    /// <summary>How a path joins its waypoints.</summary>
    public enum PathType { Linear, CatmullRom }

    /// <summary>Look-at orientation mode of a path (position is not affected).</summary>
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>How a rotation tween reaches its end angles (Fast: the shortest way per axis).</summary>
    public enum RotateMode { Fast }
}

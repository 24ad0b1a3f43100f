// Stand-in for the platform ad service's ad kinds (plain: no ad is ever shown).

/// <summary>Kinds of ad the device's ad service shows.</summary>
public enum AdType
{
    /// <summary>A rewarded video.</summary>
    VideoAds = 1
}

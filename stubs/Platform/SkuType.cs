// Stand-in for the platform billing service's product kinds (plain: billing answers unpaid).

/// <summary>Kinds of store product.</summary>
public enum SkuType
{
    /// <summary>A one-time in-app purchase.</summary>
    INAPP
}

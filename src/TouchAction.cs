/// <summary>
/// The gesture GlobalTouch is currently tracking.
/// </summary>
public enum TouchAction
{
    None,
    SingleMove,
    SingleRotateAndZoom,
    DoubleRotateAndZoom
}

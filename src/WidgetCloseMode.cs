/// <summary>
/// What a widget does with its GameObject when it closes.
/// </summary>
public enum WidgetCloseMode
{
    /// <summary>
    /// Deactivates the widget so it can be shown again.
    /// </summary>
    HideGameObject,

    /// <summary>
    /// Destroys the widget's GameObject.
    /// </summary>
    DestroyGameObject
}

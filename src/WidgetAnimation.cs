/// <summary>
/// How a widget animates when it opens and closes.
/// </summary>
public enum WidgetAnimation
{
    None = 0,
    Scale,
    Position
}

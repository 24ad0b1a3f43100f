/// <summary>
/// The cookie cutter shapes, 1-based after None. The lower-case names are used in asset paths.
/// </summary>
public enum CookieChooseForm
{
    None,
    body,
    heart,
    hat,
    round,
    skull
}

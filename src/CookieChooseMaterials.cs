/// <summary>
/// The cookie flavours. None is 0 and the flavours are 1 to 6: menu item names are parsed into it
/// and (int) values go into file names.
/// </summary>
public enum CookieChooseMaterials
{
    None = 0,
    Candy = 1,
    Chocolate = 2,
    Greentea = 3,
    Strawberry = 4,
    Vanilla = 5,
    Lemon = 6
}

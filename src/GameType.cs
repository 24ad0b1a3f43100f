/// <summary>
/// The dishes. The names must match the dish objects' names (FoodChooseView parses them) and the
/// EatWidget buttons.
/// </summary>
public enum GameType
{
    None,
    Corn,
    Taco,
    Rice,
    Cookie,
    Cake
}

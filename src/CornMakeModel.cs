/// <summary>
/// Shared corn state: the chosen maize number, asset path prefixes and a message name.
/// </summary>
public class CornMakeModel : Singleton<CornMakeModel>
{
    public int MaizeChoose = 1;
    public const string ChooseMaizeUrl = "CCATS1073/UI/corn/1/";
    public const string MaizeUrl = "CCATS1073/UI/corn/2-3/";

    public const string MOVE_GRIDIRON = "CornMakeMoveGridiron";
}

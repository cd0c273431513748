/// <summary>
/// Texts shown by the windows; {0} is the program's version.
/// </summary>
public static class ConstantData
{
    public static string FormText = " - version {0}";
    public static string LoadingScreenText = "LorneNix {0}";
    public static string LoadingScreenFont = "Segoe UI";
}

/// <summary>
/// Stand-in for the program's hidden-string loader. It decodes nothing and holds no strings:
/// every id comes back as its own digits.
/// </summary>
internal static class ResourceLoader
{
    internal static string GetString(int id)
    {
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

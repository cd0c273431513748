/// <summary>
/// Paths and messages of the settings file. The paths start with ROOHT_JSON_SEARCH_PATH, which
/// SettingsStore replaces by the ApplicationData folder.
/// </summary>
public static class Constant
{
    public const string ROOHT_JSON_SEARCH_PATH = "%ApplicationData%";
    public const string PATH = ROOHT_JSON_SEARCH_PATH + "/LorneNix";
    public const string SETTINGS_PATH = PATH + "/settings.json";
    public const string FILE_NOT_FOUND = "Settings file could not be read: ";
    public const string FILE_NOT_SAVED = "Settings file could not be saved: ";
    public const string SELECT_RESIDENT_DATA_SOURCE_PATH = "Select the folder where scanned files are saved";
}

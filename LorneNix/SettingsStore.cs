/*
 * Keeps one process-wide AppSettings instance in a static field and moves it to and from a JSON
 * file. LoadSettings installs defaults, then replaces them with the file's contents when the file
 * exists and parses. SaveSettings creates the folder if needed and writes the current object. Both
 * put the user's application-data folder in place of Constant.ROOHT_JSON_SEARCH_PATH, and both log
 * errors instead of throwing them.
 */
using System;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// This class helps load and save setting.json 
/// </summary>
public static class SettingsStore
{
    /// <summary>
    /// Null until LoadSettings or SetSettings runs, and every GetSettings caller shares and mutates
    /// this one object.
    /// </summary>
    private static AppSettings settings;
    private static string filePath = Constant.SETTINGS_PATH;
    public static AppSettings GetSettings()
    {
        return settings;
    }
    public static void SetSettings(AppSettings settings)
    {
        SettingsStore.settings = settings;
    }
    public static void LoadSettings()
    {
        // Defaults go in first, so a missing, unreadable or malformed file still leaves a usable
        // object.
        SetSettings(new AppSettings());
        // This local hides the static field of the same name, so the field keeps its unresolved
        // form for later calls.
        string filePath = SettingsStore.filePath.Replace(Constant.ROOHT_JSON_SEARCH_PATH, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        if (File.Exists(filePath))
        {
            try
            {
                // A file holding the JSON literal null makes the deserializer return null; the
                // defaults then stay.
                SetSettings(JsonConvert.DeserializeObject<AppSettings>(File.ReadAllText(filePath)) ?? GetSettings());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Logger.GetInstance().WriteEntry(Constant.FILE_NOT_FOUND + e.Message, LogLevel.Error);
                Logger.GetInstance().Write(Constant.FILE_NOT_FOUND + e.Message, LogLevel.Error, true);
            }
        }
    }

    public static void SaveSettings()
    {
        try
        {
            // Constant.PATH is resolved the same way as the file path and has to name the file's
            // folder for the directory check to help WriteAllText.
            string strFolderPath = Constant.PATH.Replace(Constant.ROOHT_JSON_SEARCH_PATH, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            if (!Directory.Exists(strFolderPath))
            {
                Directory.CreateDirectory(strFolderPath);
            }
            string strFileJson = JsonConvert.SerializeObject(GetSettings());
            File.WriteAllText(SettingsStore.filePath.Replace(Constant.ROOHT_JSON_SEARCH_PATH, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)), strFileJson);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            Logger.GetInstance().WriteEntry(Constant.FILE_NOT_SAVED + e.Message, LogLevel.Error);
            Logger.GetInstance().Write(Constant.FILE_NOT_SAVED + e.Message, LogLevel.Error, true);
        }
    }
}

/// <summary>
/// The settings saved as JSON by SettingsStore and edited in SettingsForm.
/// </summary>
public sealed class AppSettings
{
    /// <summary>
    /// Folder of the files saved for direct send; empty means the system temp folder.
    /// </summary>
    public string SaveLocallyFolder { get; set; } = string.Empty;
    public int FromPort { get; set; } = 8181;
    public int ToPort { get; set; } = 8190;
    public int MaxBMPResolution { get; set; } = 600;
}

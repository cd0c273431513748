using System;
using System.Windows.Forms;

/// <summary>
/// Loads the saved settings, then shows the splash screen, which starts the web-socket server;
/// with the argument "settings" it opens the settings dialog instead.
/// </summary>
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        SettingsStore.LoadSettings();
        if (args.Length > 0 && args[0] == "settings")
        {
            Application.Run(new SettingsForm());
        }
        else
        {
            Application.Run(new SplashForm());
        }
    }
}

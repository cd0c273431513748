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
        // A window's failed event (a port that is not a number) is reported and the window stays
        // open, as WinForms keeps it on Windows; Mono would otherwise end the program.
        Application.ThreadException += (sender, e) => Console.WriteLine(e.Exception.Message);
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

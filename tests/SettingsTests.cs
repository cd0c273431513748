/*
 * Tests SettingsStore's JSON round trip and the SettingsForm dialog against the settings file
 * under the per-run ConfigFolder. Field reads private controls by name through reflection, so
 * renaming a control in the form shows up here as a NullReferenceException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public sealed class SettingsTests : AgentTest
{
    private static Control Field(SettingsForm form, string name)
    {
        // GetField returns null for an unknown name, so the cast and GetValue then fail.
        return (Control)typeof(SettingsForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    [Fact]
    public void SavedSettingsLoadBackAndMissingOrBrokenFilesGiveDefaults()
    {
        File.Delete(SettingsFile);
        SettingsStore.LoadSettings();
        Assert.Equal(8181, SettingsStore.GetSettings().FromPort);

        SaveSettings(settings => { settings.FromPort = 9001; settings.ToPort = 9009; settings.MaxBMPResolution = 300; settings.SaveLocallyFolder = "/tmp/scans"; });
        // Clearing the in-memory settings means the values checked next can only come from the
        // file.
        SettingsStore.SetSettings(null);
        SettingsStore.LoadSettings();
        var loaded = SettingsStore.GetSettings();
        Assert.Equal(new object[] { 9001, 9009, 300, "/tmp/scans" }, new object[] { loaded.FromPort, loaded.ToPort, loaded.MaxBMPResolution, loaded.SaveLocallyFolder });

        // Malformed JSON gives the same defaults as a missing file: ports 8181 to 8190, resolution
        // 600 and an empty folder.
        File.WriteAllText(SettingsFile, "{ broken");
        SettingsStore.LoadSettings();
        Assert.Equal(new object[] { 8181, 8190, 600, "" }, new object[] { SettingsStore.GetSettings().FromPort, SettingsStore.GetSettings().ToPort, SettingsStore.GetSettings().MaxBMPResolution, SettingsStore.GetSettings().SaveLocallyFolder });
    }

    [Fact]
    public void DialogShowsTheSavedValuesAndSaveWritesThemAndCloses()
    {
        SaveSettings(settings => { settings.FromPort = 9100; settings.ToPort = 9110; settings.MaxBMPResolution = 200; settings.SaveLocallyFolder = "/tmp/scans"; });
        var form = new SettingsForm();
        form.Show();
        Assert.StartsWith("Configuration setting", form.Text);
        Assert.Equal(new[] { "/tmp/scans", "9100", "9110", "200" }, new[] { Field(form, "textBoxPath").Text, Field(form, "textBoxFromPortNum").Text, Field(form, "textBoxToPortNum").Text, Field(form, "textBoxMaxBMPResolution").Text });

        Field(form, "textBoxToPortNum").Text = "9120";
        ((Button)Field(form, "buttonSettingsSave")).PerformClick();
        Assert.True(form.IsDisposed);
        SettingsStore.LoadSettings();
        Assert.Equal(9120, SettingsStore.GetSettings().ToPort);
    }

    [Fact]
    public void PortThatIsNotANumberLeavesTheDialogOpenAndTheSettingsUnchanged()
    {
        SaveSettings(settings => { settings.FromPort = 9200; settings.SaveLocallyFolder = "/tmp/scans"; });
        var saved = File.ReadAllText(SettingsFile);
        // Save fails here and never closes the form, so the using block disposes it.
        using (var form = new SettingsForm())
        {
            form.Show();
            Field(form, "textBoxPath").Text = "/tmp/elsewhere";
            Field(form, "textBoxFromPortNum").Text = "9300";
            Field(form, "textBoxToPortNum").Text = "port";
            // The FormatException escapes the click, and neither the new path nor the From port
            // typed earlier is saved, in memory or in the file.
            Assert.Throws<FormatException>(() => ((Button)Field(form, "buttonSettingsSave")).PerformClick());
            Assert.True(form.Visible);
        }
        Assert.Equal(saved, File.ReadAllText(SettingsFile));
        Assert.Equal(new object[] { 9200, "/tmp/scans" }, new object[] { SettingsStore.GetSettings().FromPort, SettingsStore.GetSettings().SaveLocallyFolder });
    }
}

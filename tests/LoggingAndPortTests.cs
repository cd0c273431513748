/*
 * Tests the logger, which is configured through an INI file and writes per-user log files, and the
 * helpers that probe TCP ports. xUnit builds a new instance for each test, so the constructor
 * gives every test an empty LogFolder. Each logging test calls Configure, which rewrites the INI
 * and reloads the Logger singleton, and then reads the file that PlainLog names. Dispose switches
 * logging off and reloads the singleton before deleting the INI, so that no later test class
 * inherits an active logger. The port test uses a real loopback listener and client, so the TCP
 * table holds an actual connection owned by this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Principal;
using Xunit;

/// <summary>
/// The logger's INI file, read through the kernel32 stand-in, and the port checks, through the
/// iphlpapi and shlwapi stand-ins. Ids are the hidden strings' ids, which the ResourceLoader
/// stand-in returns as they are.
/// </summary>
public sealed class LoggingAndPortTests : AgentTest, IDisposable
{
    private const string Section = "415315089";
    private static readonly string ConfigPath = AppDomain.CurrentDomain.BaseDirectory + "415315165";
    /// <summary>
    /// The trailing "/" matters because PlainLog appends the file name straight onto this path, and
    /// Configure writes this same string as the log folder setting.
    /// </summary>
    private static readonly string LogFolder = Path.Combine(ConfigFolder, "logs") + "/";

    public LoggingAndPortTests()
    {
        // Leftover logs would break the DoesNotContain checks and would already hold the 1 MB file
        // that the rollover test builds itself.
        if (Directory.Exists(LogFolder))
            Directory.Delete(LogFolder, true);
        Directory.CreateDirectory(LogFolder);
    }

    public void Dispose()
    {
        // Logging is switched off in the INI and reloaded before the file is deleted, so the live
        // singleton no longer points at LogFolder.
        new IniFile(ConfigPath).WriteValue(Section, "415314903", "False");
        Logger.GetInstance().LoadConfigurationSafely();
        File.Delete(ConfigPath);
    }

    private static string PlainLog(int index)
    {
        return LogFolder + "415317800" + WindowsIdentity.GetCurrent().Name.Replace('\\', '.') + "415317770" + index + "415317819";
    }

    private static string ReadLog(int index)
    {
        // A missing file reads as empty, so DoesNotContain still passes when nothing was logged,
        // while Contains fails.
        return File.Exists(PlainLog(index)) ? File.ReadAllText(PlainLog(index)) : string.Empty;
    }

    /// <summary>
    /// Logging on, at the level named, to LogFolder, sources "" and app only, blocked refused,
    /// rolling over two files of one MB.
    /// </summary>
    private static void Configure(string level)
    {
        var ini = new IniFile(ConfigPath);
        ini.WriteValue(Section, "415314903", "True");
        ini.WriteValue(Section, "415314930", level);
        ini.WriteValue(Section, "415315030", LogFolder);
        // The leading comma gives an empty entry for entries written without a source. "blocked"
        // is on this list and also on the black list, so the test at 92 shows that the black list
        // wins.
        ini.WriteValue(Section, "415315099", ",app,blocked");
        ini.WriteValue(Section, "415315057", "blocked");
        ini.WriteValue(Section, "415314979", "2");
        ini.WriteValue(Section, "415314999", "1");
        // Writing the INI alone does not change the running logger; it only takes the new values
        // after this reload.
        Logger.GetInstance().LoadConfigurationSafely();
    }

    [Fact]
    public void IniFileKeepsValuesAndGivesTheDefaultForMissingKeys()
    {
        var ini = new IniFile(Path.Combine(LogFolder, "round.ini"));
        ini.WriteValue("Scanner", "Resolution", "300");
        // The second write replaces the first value rather than adding a duplicate key.
        ini.WriteValue("Scanner", "Resolution", "150");
        Assert.Equal("150", ini.ReadValue("Scanner", "Resolution", "none"));
        Assert.Equal("none", ini.ReadValue("Scanner", "Missing", "none"));
    }

    [Fact]
    public void EntriesBelowTheConfiguredLevelAreNotWritten()
    {
        // The High entry is dropped and the Error entry kept, so this level lies above High and at
        // or below Error; with Info both are written.
        Configure("415314784");
        Logger.GetInstance().Write("LorneNix - Port set from 8181", LogLevel.High, true);
        Logger.GetInstance().Write("failed", LogLevel.Error, true);
        Assert.DoesNotContain("Port set from", ReadLog(0));
        Assert.Contains("failed", ReadLog(0));

        Configure("Info");
        Logger.GetInstance().Write("LorneNix - Port set from 8181", LogLevel.High, true);
        Assert.Contains("Port set from 8181", ReadLog(0));
    }

    [Fact]
    public void SourcesOutsideTheWhiteListOrOnTheBlackListAreNotWritten()
    {
        Configure("Info");
        Logger.GetInstance().WriteEntry("from app", "app", LogLevel.High, true);
        Logger.GetInstance().WriteEntry("from other", "other", LogLevel.High, true);
        Logger.GetInstance().WriteEntry("from blocked", "blocked", LogLevel.High, true);
        Assert.Contains("from app", ReadLog(0));
        Assert.DoesNotContain("from other", ReadLog(0));
        Assert.DoesNotContain("from blocked", ReadLog(0));

        // An empty white list lets every source through.
        Logger.GetInstance().GetConfig().SetWhiteList(string.Empty);
        // "other" is on neither list and passes only because the white list is now empty; the
        // change goes to the live config, not the INI.
        Logger.GetInstance().WriteEntry("with no white list", "other", LogLevel.High, true);
        Assert.Contains("with no white list", ReadLog(0));
    }

    [Fact]
    public void FullLogFileRollsToTheNext()
    {
        Configure("Info");
        // 1048576 bytes is exactly the configured one MB, so the next write must go to index 1,
        // and file 0 must keep exactly that length.
        File.WriteAllText(PlainLog(0), new string('x', 1048576));
        Logger.GetInstance().Write("after the roll", LogLevel.High, true);
        Assert.Equal(1048576, new FileInfo(PlainLog(0)).Length);
        Assert.Contains("after the roll", ReadLog(1));
    }

    [Fact]
    public void EntryThatMustBeEncryptedFailsWithAConsoleLineOnly()
    {
        Configure("Info");
        var console = new StringWriter();
        var output = Console.Out;
        // Console output is captured because this entry never reaches the log file; the finally
        // block restores the console even if the write throws.
        Console.SetOut(console);
        try
        {
            Logger.GetInstance().WriteEntry("secret entry", LogLevel.High);
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.StartsWith("415317885", console.ToString());
        Assert.DoesNotContain("secret entry", ReadLog(0));
    }

    [Fact]
    public void PortChecksSeeTakenPortsAndThisProcessAsOwner()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A range of just the listener's port has no free port, which FindFreePort reports as
            // 0.
            Assert.Equal(0, NetPortTools.FindFreePort(port, port));
            Assert.False(NetPortTools.IsTerminalServer());
            using (var client = new TcpClient())
            {
                // Connecting creates an established pair with both ends in this process, so the
                // owner lookup below must return this process's id.
                client.Connect(IPAddress.Loopback, port);
                var clientPort = ((IPEndPoint)client.Client.LocalEndPoint).Port;
                Assert.NotEmpty(NetPortTools.GetOwnedTcpRows((ushort)port));
                Assert.Equal(Process.GetCurrentProcess().Id, NetPortTools.FindOwnerPid(port.ToString(), clientPort.ToString()));
                Assert.True(NetPortTools.IsPortOwnedByCurrentSession(port, clientPort));
            }
        }
        finally
        {
            listener.Stop();
        }
    }
}

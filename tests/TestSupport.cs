using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

// The program keeps its state in statics (settings, licence, logger, the shared scanners).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Points ApplicationData (Mono reads XDG_CONFIG_HOME) at a folder of the test run, so the
/// settings file of the machine's user is never touched.
/// </summary>
public abstract class AgentTest
{
    protected static readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "lornenix-tests-" + Guid.NewGuid().ToString("N"));

    static AgentTest()
    {
        Directory.CreateDirectory(ConfigFolder);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigFolder);
    }

    protected static string SettingsFile
    {
        get { return Path.Combine(ConfigFolder, "LorneNix", "settings.json"); }
    }

    protected static void SaveSettings(Action<AppSettings> change)
    {
        SettingsStore.LoadSettings();
        change(SettingsStore.GetSettings());
        SettingsStore.SaveSettings();
    }
}

/// <summary>
/// Starts the server as the program does, through the splash screen, with the first port of
/// the range already taken by another listener.
/// </summary>
public sealed class AgentFixture : AgentTest, IDisposable
{
    public readonly int Port;
    private readonly TcpListener blocker;

    public AgentFixture()
    {
        // Two neighbours that the program counts free (it counts closing connections too), below
        // the ephemeral range so that no connection of the test host takes them meanwhile.
        var takenPort = 20000;
        while (NetPortTools.FindFreePort(takenPort, takenPort) == 0 || NetPortTools.FindFreePort(takenPort + 1, takenPort + 1) == 0)
            takenPort += 2;
        blocker = new TcpListener(IPAddress.Loopback, takenPort);
        blocker.Start();
        Port = takenPort + 1;
        SaveSettings(settings => { settings.FromPort = takenPort; settings.ToPort = takenPort + 5; });
        new SplashForm();
    }

    public void Dispose()
    {
        ScanSocketHost.StopServer();
        blocker.Stop();
    }
}

[CollectionDefinition("agent")]
public sealed class AgentCollection : ICollectionFixture<AgentFixture>
{
}

/// <summary>
/// A browser page's side of the socket: sends ScanSettings JSON and reads the replies in order.
/// </summary>
public sealed class PageClient : IDisposable
{
    private readonly WebSocket socket;
    private readonly BlockingCollection<JObject> replies = new BlockingCollection<JObject>();

    public PageClient(int port)
    {
        socket = new WebSocket("ws://127.0.0.1:" + port + "/");
        socket.Log.Output = (data, file) => { };
        socket.OnMessage += (sender, e) => replies.Add(JObject.Parse(e.Data));
        socket.Connect();
        Assert.Equal("IsAlive", (string)Next()["MessageType"]);
    }

    public JObject Next()
    {
        JObject reply;
        Assert.True(replies.TryTake(out reply, TimeSpan.FromSeconds(30)), "no reply from the agent");
        return reply;
    }

    public void Send(object message)
    {
        socket.Send(JsonConvert.SerializeObject(message));
    }

    public JObject Ask(object message)
    {
        Send(message);
        return Next();
    }

    /// <summary>
    /// Sets the given capabilities of the feeder; SetCapabilities has no reply.
    /// </summary>
    public void SetFeeder(object twainProps)
    {
        Send(new { MessageType = "SetCapabilities", DeviceName = DeviceService.GetScanners()[1], TwainProps = twainProps });
    }

    public void Dispose()
    {
        socket.Close();
    }
}

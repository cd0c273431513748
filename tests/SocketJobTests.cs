/*
 * Drives the agent's web-socket protocol end to end through PageClient, on the port that
 * AgentFixture opened beside a blocked one. Every test in the "agent" collection shares one
 * running server and its static scanner state, so each test sets the feeder capabilities it needs
 * with SetFeeder. The constructor resets MaxBMPResolution to 600 because one test lowers it.
 * Replies are read strictly in arrival order, so each test must consume every message a request
 * produces, or the next Ask would read a stale reply. Scanner index 1 is the device the capability
 * and scan tests address.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf.IO;
using Xunit;

/// <summary>
/// The page's jobs, through a real web-socket client on loopback against the server that the
/// splash screen starts.
/// </summary>
[Collection("agent")]
public sealed class SocketJobTests : AgentTest
{
    private readonly AgentFixture agent;

    public SocketJobTests(AgentFixture agent)
    {
        this.agent = agent;
        SaveSettings(settings => settings.MaxBMPResolution = 600);
    }

    private static object ScanMessage(string fileName, bool multiPage, object protection = null)
    {
        // EventId is fixed at "s1" and quality at 80; protection stays null except in the
        // encrypted PDF test.
        return new { MessageType = "Scan", EventId = "s1", ScannedFileSettings = new { FileName = fileName, IsMultiPageFile = multiPage, ImageQuality = 80, PdfProtection = protection } };
    }

    /// <summary>
    /// The count once the closes of earlier clients have reached the server.
    /// </summary>
    private static int SettledConnections(int expected)
    {
        // Polls up to 50 times at 100 ms, about five seconds, and then returns the count anyway so
        // the assertion reports the real value.
        for (int wait = 0; wait < 50 && SessionManager.CountConnections() != expected; wait++)
            Thread.Sleep(100);
        return SessionManager.CountConnections();
    }

    [Fact]
    public void ServerOnFirstFreePortGreetsAndForgetsClosedConnections()
    {
        Assert.Equal(0, SettledConnections(0));
        using (new PageClient(agent.Port))
        {
            // No wait is needed here because the PageClient constructor has already read the
            // server's IsAlive greeting.
            Assert.Equal(1, SessionManager.CountConnections());
        }
        Assert.Equal(0, SettledConnections(0));
    }

    [Fact]
    public void RequestScannersListsBothSources()
    {
        using (var page = new PageClient(agent.Port))
        {
            var reply = page.Ask(new { MessageType = "RequestScanners", EventId = "e1" });
            Assert.Equal("FoundScanners", (string)reply["MessageType"]);
            Assert.Equal(2, reply["Scanners"].Count());
            Assert.False(string.IsNullOrEmpty((string)reply["ConfigVar"]));
            Assert.Equal("e1", (string)reply["EventId"]);
        }
    }

    [Fact]
    public void EnumerateCapabilitiesGivesTheAskedOrAllWithTheirValues()
    {
        using (var page = new PageClient(agent.Port))
        {
            var feeder = DeviceService.GetScanners()[1];
            // Only the two names asked for come back; they are sorted because property order is
            // not checked.
            var asked = (JObject)page.Ask(new { MessageType = "EnumerateCapabilities", DeviceName = feeder, CapNames = new[] { "XResolution", "IPixelType" } })["Capabilities"];
            Assert.Equal(new[] { "IPixelType", "XResolution" }, asked.Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Contains((float)asked["XResolution"]["Current"], asked["XResolution"]["Supported"].Values<float>());
            Assert.NotNull(asked["XResolution"]["Default"]);

            var all = (JObject)page.Ask(new { MessageType = "EnumerateCapabilities", DeviceName = feeder })["Capabilities"];
            // Without CapNames every capability is returned, eight for this device.
            Assert.Equal(8, all.Count);
        }
    }

    [Fact]
    public void SetCapabilitiesShowsInRequestCapabilitiesAndDefaultsStayApart()
    {
        using (var page = new PageClient(agent.Port))
        {
            var feeder = DeviceService.GetScanners()[1];
            // SetCapabilities sends no reply, so the next Ask reads the RequestCapabilities
            // answer.
            page.SetFeeder(new { XResolution = 150, YResolution = 150, DuplexEnabled = true, XferCount = 4 });
            var current = page.Ask(new { MessageType = "RequestCapabilities", DeviceName = feeder, EventId = "c1" });
            Assert.Equal("ReceivedCapabilities", (string)current["MessageType"]);
            Assert.Equal(150f, (float)current["Capabilities"]["XResolution"]);
            Assert.True((bool)current["Capabilities"]["DuplexEnabled"]);
            Assert.Equal(4, (int)current["Capabilities"]["XferCount"]);
            Assert.Null(current["Capabilities"]["Brightness"]);

            // With IgnoreCurrentValues the defaults are returned, duplex off and XferCount -1,
            // despite the values just set.
            var defaults = page.Ask(new { MessageType = "RequestCapabilities", DeviceName = feeder, IgnoreCurrentValues = true });
            Assert.False((bool)defaults["Capabilities"]["DuplexEnabled"]);
            Assert.Equal(-1, (int)defaults["Capabilities"]["XferCount"]);
        }
    }

    [Fact]
    public void ScanToMultiPagePdfSendsOneFileThenScanFinished()
    {
        using (var page = new PageClient(agent.Port))
        {
            // Two transfers without duplex give two pages, which a multi-page PDF sends as one
            // ShowScannedImage followed by ScanFinished.
            page.SetFeeder(new { DuplexEnabled = false, XferCount = 2 });
            var image = page.Ask(ScanMessage("doc.pdf", true));
            Assert.Equal("ShowScannedImage", (string)image["MessageType"]);
            Assert.Equal("doc.pdf", (string)image["FileName"]);
            using (var pdf = PdfReader.Open(new MemoryStream(Convert.FromBase64String((string)image["Data"])), PdfDocumentOpenMode.Import))
            {
                Assert.Equal(2, pdf.PageCount);
            }
            Assert.Equal("ScanFinished", (string)page.Next()["MessageType"]);
        }
    }

    [Fact]
    public void ScanToJpegNumbersThePagesAndFollowsTheResolutionHeldByMaxBMPResolution()
    {
        using (var page = new PageClient(agent.Port))
        {
            page.SetFeeder(new { DuplexEnabled = false, XferCount = 2, XResolution = 150, YResolution = 150 });
            var widths = new int[2];
            for (int index = 0; index < 2; index++)
            {
                var image = page.Ask(ScanMessage("page.jpg", false));
                // Single-page formats get one file per page, numbered with "_1", "_2" before the
                // extension.
                Assert.Equal("page_1.jpg", (string)image["FileName"]);
                Assert.Equal("page_2.jpg", (string)page.Next()["FileName"]);
                Assert.Equal("ScanFinished", (string)page.Next()["MessageType"]);
                using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String((string)image["Data"]))))
                {
                    widths[index] = bitmap.Width;
                }
                // From the second pass on, the cap drops to 75; XResolution is sent again at 150
                // so that the cap is the only difference between passes.
                SaveSettings(settings => settings.MaxBMPResolution = 75);
                page.SetFeeder(new { XResolution = 150 });
            }
            // Halving the dpi halves the width; for example, a second width of 600 requires a
            // first width between 1198 and 1202, which allows for rounding.
            Assert.InRange(widths[0], widths[1] * 2 - 2, widths[1] * 2 + 2);
        }
    }

    [Fact]
    public void UnlicensedScanKeepsThreePagesAndSaysSo()
    {
        using (var page = new PageClient(agent.Port))
        {
            // Send is used instead of Ask because three file replies and a ScanFinished follow,
            // and the ScanFinished carries a non-empty Limit.
            page.SetFeeder(new { DuplexEnabled = true, XferCount = -1, XResolution = 75, YResolution = 75 });
            page.Send(ScanMessage("p.png", false));
            Assert.Equal(new[] { "p_1.png", "p_2.png", "p_3.png" }, new[] { page.Next(), page.Next(), page.Next() }.Select(r => (string)r["FileName"]));
            var finished = page.Next();
            Assert.Equal("ScanFinished", (string)finished["MessageType"]);
            Assert.False(string.IsNullOrEmpty((string)finished["Limit"]));
        }
    }

    [Fact]
    public void PdfWithUserPasswordIsEncrypted()
    {
        using (var page = new PageClient(agent.Port))
        {
            page.SetFeeder(new { XferCount = 1, XResolution = 75, YResolution = 75 });
            var image = page.Ask(ScanMessage("secret.pdf", true, new { UserPassword = "user", OwnerPassword = "owner" }));
            // ISO-8859-1 maps each byte to one character, so the raw PDF bytes can be searched for
            // the /Encrypt key.
            var text = Encoding.GetEncoding("ISO-8859-1").GetString(Convert.FromBase64String((string)image["Data"]));
            Assert.Contains("/Encrypt", text);
            // Consumes the trailing ScanFinished so it cannot be read as a later reply.
            page.Next();
        }
    }

    [Fact]
    public void ScanErrorsReachThePage()
    {
        using (var page = new PageClient(agent.Port))
        {
            var badName = page.Ask(ScanMessage("x.docx", false));
            Assert.Equal("ShowServerError", (string)badName["MessageType"]);
            Assert.Equal("Error during Scan: '.docx'", (string)badName["Message"]);
            // A png asked for as a multi-page file is rejected, with the extension named in the
            // message.
            Assert.Equal("Error during Scan: '.png'", (string)page.Ask(ScanMessage("x.png", true))["Message"]);

            // This message passes the name checks but carries no DeviceName, so it fails in the
            // scan itself and is flagged IsError.
            var noDevice = page.Ask(ScanMessage("x.pdf", true));
            Assert.StartsWith("Scan Error: ", (string)noDevice["Message"]);
            Assert.True((bool)noDevice["IsError"]);

            // Neither the non-JSON text nor the SetCapabilities for an unknown device may produce
            // a reply, or Ask below would read it instead of the RequestCapabilities error.
            page.Send("not a message");
            page.Send(new { MessageType = "SetCapabilities", DeviceName = "No such scanner" });
            Assert.StartsWith("Request Capabilities: ", (string)page.Ask(new { MessageType = "RequestCapabilities", DeviceName = "No such scanner" })["Message"]);
        }
    }

    [Fact]
    public void DownloadModeSingleFileKeepsTheFileOtherModesDeleteTheirs()
    {
        var folder = Path.Combine(ConfigFolder, "saved");
        Directory.CreateDirectory(folder);
        SaveSettings(settings => settings.SaveLocallyFolder = folder);
        using (var page = new PageClient(agent.Port))
        {
            page.SetFeeder(new { XferCount = 2, DuplexEnabled = false, XResolution = 75, YResolution = 75 });
            var file = page.Ask(new { MessageType = "DownloadMode", DownloadMode = "singleFile", EventId = "d1", ScannedFileSettings = new { FileName = "kept.pdf", IsMultiPageFile = true, Pages = "1-2" } });
            Assert.Equal("ShowScannedForAction", (string)file["MessageType"]);
            // In singleFile mode the bytes sent to the page must match the file kept in
            // SaveLocallyFolder.
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "kept.pdf")), Convert.FromBase64String((string)file["Data"]));
            var closing = page.Next();
            Assert.Equal("1-2", (string)closing["Pages"]);
            Assert.True((bool)closing["IsMultiPageFile"]);

            // The temp .bmp count is taken before a print job; two Data messages and one without
            // Data follow, and the count must be unchanged afterwards.
            var tempFiles = Directory.GetFiles(Path.GetTempPath(), "*.bmp").Length;
            page.Send(new { MessageType = "DownloadMode", DownloadMode = "print", ScannedFileSettings = new { FileName = "gone.bmp" } });
            Assert.NotNull(page.Next()["Data"]);
            Assert.NotNull(page.Next()["Data"]);
            Assert.Null(page.Next()["Data"]);
            Assert.Equal(tempFiles, Directory.GetFiles(Path.GetTempPath(), "*.bmp").Length);
        }
    }
}

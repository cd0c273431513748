/*
 * Checks that the licence is refused in three cases: a configuration whose timestamp is old, a
 * fresh configuration whose name block does not parse, and malformed name-block text. It also
 * checks that a name block built by FileNameInfo reads back its fields. ConfigHex builds the
 * Config value these tests send: milliseconds since 1970, then "|customer|", then the name block,
 * with each character XORed with a key taken from the company name and written as two hex digits.
 * The first test goes through the running agent over a page connection and reads its replies and
 * console output. The others call LicenseState and DocumentFactory directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The licence refuses what it cannot check; nothing here ends licensed.
/// </summary>
[Collection("agent")]
public sealed class LicenseTests : AgentTest
{
    /// <summary>
    /// The XOR key in ConfigHex and every name block built here come from this name; the last check
    /// in the name-block test shows that a different company name does not match.
    /// </summary>
    private const string Company = "Acme";
    private const string Marker = "[[FILENAME-MARKER]]";
    private readonly AgentFixture agent;

    public LicenseTests(AgentFixture agent)
    {
        this.agent = agent;
    }

    /// <summary>
    /// The Config hex whose decoded text is "ticks|customer|name block" for this company.
    /// </summary>
    private static string ConfigHex(DateTime issued, string nameBlock)
    {
        // Milliseconds from 1970-01-01 (year 1 plus 1969 years) to the given clock time, with no
        // time-zone conversion; a time three days back comes out about 259,200,000 ms below one
        // taken now.
        var ticks = (long)(issued - new DateTime(1, 1, 1).AddYears(1969)).TotalMilliseconds;
        // XOR of the company's characters: for Acme, 0x41 ^ 0x63 ^ 0x6D ^ 0x65 gives 0x2A, which
        // is 42.
        var key = Company.Aggregate(0, (value, letter) => value ^ letter);
        // Each character is XORed with the key and written as two uppercase hex digits, so '|'
        // (0x7C) becomes "56".
        return string.Concat((ticks + "|customer|" + nameBlock).Select(letter => (letter ^ key).ToString("X2")));
    }

    [Fact]
    public void LoadConfigurationWithStaleTimeIsRefusedAndScansStayTrialLimited()
    {
        var console = new StringWriter();
        var output = Console.Out;
        // Console output is captured so the final assertion can read what the agent printed; the
        // finally block restores it, so a failing assertion does not leave later code writing into
        // this buffer.
        Console.SetOut(console);
        try
        {
            using (var page = new PageClient(agent.Port))
            {
                var reply = page.Ask(new { MessageType = "LoadConfiguration", CompanyName = Company, Config = ConfigHex(DateTime.Now.AddDays(-3), "x") });
                Assert.Equal("RequestLicense", (string)reply["MessageType"]);
                Assert.False((bool)reply["Licensed"]);
                Assert.Equal("415313538", (string)reply["Message"]);

                // A single 75-dpi page keeps the scan small; the first reply after Scan is
                // skipped, and the one after it must carry a non-empty Limit while the licence is
                // refused.
                page.SetFeeder(new { XferCount = 1, XResolution = 75, YResolution = 75 });
                page.Send(new { MessageType = "Scan", ScannedFileSettings = new { FileName = "one.bmp" } });
                page.Next();
                Assert.False(string.IsNullOrEmpty((string)page.Next()["Limit"]));
            }
        }
        finally
        {
            Console.SetOut(output);
        }
        Assert.Contains("TWTWC15 - Template Loaded.: TWTWC15 - Template Loaded.", console.ToString());
    }

    [Fact]
    public void FreshTimeWithNameBlockThatDoesNotParseIsRefusedWithTheError()
    {
        // A current timestamp gets past the time check, so the refusal here comes from the name
        // block, and the status message must carry more text after its leading code.
        LicenseState.ApplyLicense(Company, ConfigHex(DateTime.Now, "not-a-name-block"));
        Assert.False(LicenseState.GetLicensed());
        Assert.StartsWith("415313505", LicenseState.GetStatusMessage());
        Assert.True(LicenseState.GetStatusMessage().Length > "415313505".Length);
    }

    [Fact]
    public void NameBlockReadsBackItsNameModulesDatesAndExpiry()
    {
        var start = new DateTime(2024, 3, 1);
        // The last argument sets the expiry relative to today: 30 gives a date 30 days ahead, and
        // the -2 in the later call gives a date already past, so IsExpired is true there.
        var built = FileNameInfo.BuildName(Company, new List<string> { "scan", "pdf" }, true, start, 1, true, 30);

        var info = DocumentFactory.CreateDocument(Company, built);
        Assert.True(info.Matches());
        Assert.Equal(new[] { "scan", "pdf" }, info.GetValues());
        Assert.Equal(new DateTime(2024, 3, 1, 23, 59, 59), info.GetStartDate());
        Assert.Equal(new DateTime(2025, 3, 1, 23, 59, 59), info.GetEndDate());
        Assert.True(info.HasDate());
        Assert.Equal(DateTime.Now.AddDays(30).Date, info.GetDate().Date);
        Assert.False(info.IsExpired());

        Assert.True(DocumentFactory.CreateDocument(Company, FileNameInfo.BuildName(Company, new List<string>(), false, start, 0, true, -2)).IsExpired());
        Assert.False(DocumentFactory.CreateDocument("Other", built).Matches());
    }

    [Theory]
    [InlineData("Acme<modules-start>a<modules-end>", "Invalid name format")]
    [InlineData(Marker + "Acme" + Marker, "Missing module list")]
    [InlineData(Marker + "EXPR:Acme2024AB01<modules-start>a<modules-end>" + Marker, "Invalid expiration date")]
    [InlineData(Marker + "DATE:AcmeYYYYMMDD20250101<modules-start>a<modules-end>" + Marker, "Invalid start date")]
    public void NameBlockRulesRefuseBadText(string text, string error)
    {
        // Each text is encrypted the same way as a real name block, so only its content is at
        // fault; GetError must return the listed message, and Matches must then be false.
        var info = DocumentFactory.CreateDocument(Company, Crypto.Encrypt(text));
        Assert.Equal(error, info.GetError());
        Assert.False(info.Matches());
    }
}

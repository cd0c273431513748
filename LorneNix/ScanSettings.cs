/*
 * Carries the values of one caller message as a plain data object for Newtonsoft.Json, with each
 * private field exposed through a get/set property that stores and returns it unchanged. With
 * MemberSerialization.OptOut only the public properties are written and read, under their property
 * names, so the private fields never appear a second time in the JSON.
 */
using TwainScanning.Collectors;
using Newtonsoft.Json;

/// <summary>
/// This class is strongly typed class that represents a message sent by the caller
/// and used to send and receive responses over the caller's connection
/// </summary>
[JsonObject(MemberSerialization.OptOut)]
public sealed class ScanSettings
{
    /// <summary>
    /// This field has no access modifier, so it is private like the rest.
    /// </summary>
    string strMessageType;
    private string strEventId;
    private string strConfig;
    private string strCompanyName;
    private bool bCloseUIAfterAcquire;
    private bool bShowUI;
    private short imageQuality;
    private string scanFormatType;
    private CompressionType tiffCompression;
    private PdfProtection pdfProtection;
    private TwainProperties twProperties;
    private string downloadMode;
    private ScanFileSettings scannedFileSettings;
    private string deviceName;
    /// <summary>
    /// Null unless the JSON or a caller supplies an array, and the string fields likewise start as
    /// null.
    /// </summary>
    private string[] capNames;
    private bool ignoreCurrentValues;

    public string MessageType { get => strMessageType; set => strMessageType = value; }
    public string EventId { get => strEventId; set => strEventId = value; }
    public string Config { get => strConfig; set => strConfig = value; }
    public string CompanyName { get => strCompanyName; set => strCompanyName = value; }
    public bool CloseUIAfterAcquire { get => bCloseUIAfterAcquire; set => bCloseUIAfterAcquire = value; }
    public bool ShowUI { get => bShowUI; set => bShowUI = value; }
    /// <summary>
    /// Defaults to 0 when the incoming JSON leaves it out, and no range is enforced.
    /// </summary>
    public short ImageQuality { get => imageQuality; set => imageQuality = value; }
    public string ScanFormatType { get => scanFormatType; set => scanFormatType = value; }
    public CompressionType TiffCompression { get => tiffCompression; set => tiffCompression = value; }
    public PdfProtection PdfProtection { get => pdfProtection; set => pdfProtection = value; }
    /// <summary>
    /// The JSON key is TwainProps, not twProperties, because the property name is what gets
    /// serialized.
    /// </summary>
    public TwainProperties TwainProps { get => twProperties; set => twProperties = value; }
    public string DownloadMode { get => downloadMode; set => downloadMode = value; }
    public ScanFileSettings ScannedFileSettings { get => scannedFileSettings; set => scannedFileSettings = value; }
    public string DeviceName { get => deviceName; set => deviceName = value; }
    public string[] CapNames { get => capNames; set => capNames = value; }
    public bool IgnoreCurrentValues { get => ignoreCurrentValues; set => ignoreCurrentValues = value; }
}

/*
 * Holds a flat set of optional scanner settings as one JSON-serializable object, with no logic of
 * its own. Every member is a public auto-property with a getter and setter, so Newtonsoft.Json can
 * both read and write it, and a caller can fill in only the settings it needs. Value-type settings
 * are nullable and the rest are arrays or strings, so null is always available to mean a setting
 * was not given. The class adds no validation, so ranges and combinations of values are left to
 * whatever code consumes it.
 */
using Newtonsoft.Json;
using System.Drawing;
using TwainScanning.NativeStructs;

#pragma warning disable IDE1006
/// <summary>
/// A bare [JsonObject] uses opt-out member serialization, so every public property below is read
/// and written unless marked to be ignored. No JsonProperty names are given, so renaming a property
/// renames its JSON key and stops it matching JSON written under the old name.
/// </summary>
[JsonObject]
public sealed class TwainProperties
{
    /// <summary>
    /// Array-typed settings hold a list of values rather than one. After deserialization, a JSON
    /// null yields a null array while [] yields an empty array, so consumers can see these as two
    /// different states.
    /// </summary>
    public AlarmCode[] Alarms { get; set; }
    public int? AlarmVolume { get; set; }
    public int? AutomaticCapture { get; set; }
    public bool? AutoFeed { get; set; }
    /// <summary>
    /// Strings are reference types and need no ? to be optional; null plays the same unset role
    /// here as on the nullable members.
    /// </summary>
    public string Author { get; set; }
    public bool? AutoScan { get; set; }
    public BlankPageMode? AutoDiscardBlankPages { get; set; }
    public bool? AutoBright { get; set; }
    public bool? AutomaticBorderDetection { get; set; }
    public bool? AutomaticSenseMedium { get; set; }
    public bool? AutomaticDeskew { get; set; }
    public bool? AutomaticRotate { get; set; }
    public AutoSizeMode? AutoSize { get; set; }
    public bool? AutomaticLengthDetection { get; set; }
    public bool? AutomaticColorEnabled { get; set; }
    public TwPixelType? AutomaticColorNonColorPixelType { get; set; }
    public uint? BarCodeMaxSearchPriorities { get; set; }
    public BarCodeType? BarCodeSearchPriorities { get; set; }
    public SearchMode? BarCodeSearchMode { get; set; }
    public uint? BarCodeMaxRetries { get; set; }
    public uint? BarCodeTimeout { get; set; }
    public bool? BarCodeDetectionEnabled { get; set; }
    public ushort? BitDepth { get; set; }
    public BitDepthReductionMode[] BitDepthReduction { get; set; }
    public BitOrderCode[] BitOrder { get; set; }
    /// <summary>
    /// BitOrder takes a list while BitOrderCodes takes a single value of the same enum type. They
    /// are independent properties, and nothing in this class keeps them consistent.
    /// </summary>
    public BitOrderCode? BitOrderCodes { get; set; }
    public float? Brightness { get; set; }
    public bool? CameraEnabled { get; set; }
    public TwPixelType[] CameraOrder { get; set; }
    public CameraSideKind? CameraSide { get; set; }
    public string Caption { get; set; }
    public ushort? CcittKFactor { get; set; }
    public ClearBufferMode? ClearBuffers { get; set; }
    public bool? ClearPage { get; set; }
    public bool? ColorManagementEnabled { get; set; }
    public float? Contrast { get; set; }
    public bool? CustomDSData { get; set; }
    public byte? CustHalftone { get; set; }
    public DeviceEventKind[] DeviceEvent { get; set; }
    public string DeviceTimeDate { get; set; }
    public DoubleFeedFlag[] DoubleFeedDetection { get; set; }
    public float? DoubleFeedDetectionLength { get; set; }
    public DoubleFeedSensitivity? DoubleFeedDetectionSensitivity { get; set; }
    public DoubleFeedResponse[] DoubleFeedDetectionResponse { get; set; }
    public DuplexMode? Duplex { get; set; }
    public bool? DuplexEnabled { get; set; }
    public uint? Endorser { get; set; }
    public bool? ExtImageInfo { get; set; }
    public float? ExposureTime { get; set; }
    public bool? FeedPage { get; set; }
    public FeederAlignmentKind? FeederAlignment { get; set; }
    public bool? FeederEnabled { get; set; }
    public FeederOrderKind? FeederOrder { get; set; }
    public bool? FeederPrep { get; set; }
    public FeederPocketKind[] FeederPocket { get; set; }
    public FeederTypeKind? FeederType { get; set; }
    public FilterKind[] Filter { get; set; }
    public FlashUsage? FlashUsed2 { get; set; }
    public FlipRotationKind? FlipRotation { get; set; }
    /// <summary>
    /// RectangleF is a struct, so it is wrapped in Nullable to allow an unset state. Only one
    /// rectangle fits here, and MaxFrames below is a separate count that is not checked against it.
    /// </summary>
    public RectangleF? Frames { get; set; }
    public float? Gamma { get; set; }
    public string Halftones { get; set; }
    public float? Highlight { get; set; }
    public IccProfileKind? IccProfile { get; set; }
    public TwCompression? ICompression { get; set; }
    public uint[] ImageDataSet { get; set; }
    public ImageFileFormatKind? ImageFileFormat { get; set; }
    public ImageFilterKind? ImageFilter { get; set; }
    public ImageMergeKind? ImageMerge { get; set; }
    public float? ImageMergeHeightThreshold { get; set; }
    public bool? Indicators { get; set; }
    public IndicatorsModeKind? IndicatorsMode { get; set; }
    /// <summary>
    /// IPixelType, AutomaticColorNonColorPixelType, JpegPixelType and CameraOrder all use
    /// TwPixelType, but each is stored on its own, so setting one leaves the others unchanged.
    /// </summary>
    public TwPixelType? IPixelType { get; set; }
    public TwUnits? IUnits { get; set; }
    public TransferMechanism? IXferMech { get; set; }
    public JobControlKind? JobControl { get; set; }
    public TwPixelType? JpegPixelType { get; set; }
    public JpegSubSamplingKind? JpegSubSampling { get; set; }
    public JpegQualityKind? JpegQuality { get; set; }
    public bool? LampState { get; set; }
    public TwLanguage? Language { get; set; }
    public LightPathKind? LightPath { get; set; }
    public LightSourceKind? LightSource { get; set; }
    public uint? MaxBatchBuffers { get; set; }
    public ushort? MaxFrames { get; set; }
    public bool? MicrEnabled { get; set; }
    public MirrorKind? Mirror { get; set; }
    public NoiseFilterKind? NoiseFilter { get; set; }
    public OrientationKind? Orientation { get; set; }
    public OverScanKind? OverScan { get; set; }
    public PaperHandlingKind[] PaperHandling { get; set; }
    public bool? PatchCodeDetectionEnabled { get; set; }
    public uint? PatchCodeMaxRetries { get; set; }
    public PatchCodeSearchPriority[] PatchCodeSearchPriorities { get; set; }
    public uint? PatchCodeMaxSearchPriorities { get; set; }
    public SearchMode? PatchCodeSearchMode { get; set; }
    public uint? PatchCodeTimeout { get; set; }
    public PixelFlavorKind? PixelFlavor { get; set; }
    /// <summary>
    /// PixelFlavor and PixelFlavorCodes both hold a single PixelFlavorKind and are stored
    /// separately; which one a consumer reads is decided outside this class.
    /// </summary>
    public PixelFlavorKind? PixelFlavorCodes { get; set; }
    public PlanarChunkyKind? PlanarChunky { get; set; }
    public int? PowerSaveTime { get; set; }
    public PrinterKind? Printer { get; set; }
    public uint[] PrinterCharRotation { get; set; }
    public bool? PrinterEnabled { get; set; }
    public TwPrinterFontStyle[] PrinterFontStyle { get; set; }
    public uint? PrinterIndex { get; set; }
    /// <summary>
    /// The PrinterIndex arrays are separate lists. Their lengths are not tied to each other or to
    /// PrinterIndex by this class, so a consumer pairing them by position must handle mismatched
    /// lengths.
    /// </summary>
    public string[] PrinterIndexLeadChar { get; set; }
    public uint[] PrinterIndexMaxValue { get; set; }
    public uint[] PrinterIndexNumDigits { get; set; }
    public uint[] PrinterIndexStep { get; set; }
    public TwPrinterIndexTrigger[] PrinterIndexTrigger { get; set; }
    public PrinterModeKind? PrinterMode { get; set; }
    public string PrinterString { get; set; }
    public string[] PrinterStringPreview { get; set; }
    public string PrinterSuffix { get; set; }
    public float? PrinterVerticalOffset { get; set; }
    public bool? RewindPage { get; set; }
    public float? Rotation { get; set; }
    public SegmentedKind? Segmented { get; set; }
    public float? Shadow { get; set; }
    public SupportedSizeKind? SupportedSizes { get; set; }
    public float? Threshold { get; set; }
    public bool? ThumbnailsEnabled { get; set; }
    public bool? Tiles { get; set; }
    public int? TimeBeforeFirstCapture { get; set; }
    public int? TimeBetweenCaptures { get; set; }
    public ushort? TimeFill { get; set; }
    public bool? UndefinedImageSize { get; set; }
    /// <summary>
    /// Because XferCount is a signed short, negative values can be stored and round-tripped through
    /// JSON; the class places no limit on the range.
    /// </summary>
    public short? XferCount { get; set; }
    /// <summary>
    /// Horizontal and vertical values are separate properties, so setting XResolution alone leaves
    /// YResolution null; the same holds for the native resolution and scaling pairs.
    /// </summary>
    public float? XNativeResolution { get; set; }
    public float? XResolution { get; set; }
    public float? XScaling { get; set; }
    public float? YNativeResolution { get; set; }
    public float? YResolution { get; set; }
    public float? YScaling { get; set; }
    /// <summary>
    /// A signed short like XferCount, so ZoomFactor also accepts negative values without any check
    /// here.
    /// </summary>
    public short? ZoomFactor { get; set; }
}
#pragma warning restore IDE1006

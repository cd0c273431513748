// Stand-in for the TWAIN library's native structs and enums (TwainScanning.NativeStructs).
namespace TwainScanning.NativeStructs
{
    /// <summary>
    /// These members are numbered 0 to 7 here, not the capability codes that TWAIN assigns.
    /// </summary>
    public enum TwCap { XResolution, YResolution, IPixelType, Duplex, DuplexEnabled, FeederEnabled, XferCount, SupportedSizes }
    /// <summary>
    /// TWAIN defines more pixel types after RGB, such as Palette and CMY; only these three exist
    /// here.
    /// </summary>
    public enum TwPixelType { BW = 0, Gray = 1, RGB = 2 }
    public enum DuplexMode { OnePass = 1 }
    public enum SupportedSizeKind { A4 = 1, USLetter = 3 }

    public struct TwBM1 { }
    public struct TwBM2 { }
    public struct TwPS { }

    public enum AlarmCode { } public enum AutoSizeMode { } public enum BarCodeType { } public enum BitDepthReductionMode { }
    public enum BitOrderCode { } public enum BlankPageMode { } public enum CameraSideKind { } public enum ClearBufferMode { }
    public enum DeviceEventKind { } public enum DoubleFeedFlag { } public enum DoubleFeedResponse { } public enum DoubleFeedSensitivity { }
    public enum FeederAlignmentKind { } public enum FeederOrderKind { } public enum FeederPocketKind { } public enum FeederTypeKind { }
    public enum FilterKind { } public enum FlashUsage { } public enum FlipRotationKind { } public enum IccProfileKind { }
    public enum ImageFileFormatKind { } public enum ImageFilterKind { } public enum ImageMergeKind { } public enum IndicatorsModeKind { }
    public enum JobControlKind { } public enum JpegQualityKind { } public enum JpegSubSamplingKind { } public enum LightPathKind { }
    public enum LightSourceKind { } public enum MirrorKind { } public enum NoiseFilterKind { } public enum OrientationKind { }
    public enum OverScanKind { } public enum PaperHandlingKind { } public enum PatchCodeSearchPriority { } public enum PixelFlavorKind { }
    public enum PlanarChunkyKind { } public enum PrinterKind { } public enum PrinterModeKind { } public enum SearchMode { }
    public enum SegmentedKind { } public enum TransferMechanism { } public enum TwCompression { } public enum TwDG { }
    public enum TwEI { } public enum TwLanguage { } public enum TwPrinterFontStyle { } public enum TwPrinterIndexTrigger { }
    public enum TwUnits { }
}

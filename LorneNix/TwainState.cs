/// <summary>
/// This class holds the device state and capabilities as reported by the data source
/// </summary>
public sealed class TwainState
{
    /// <summary>
    /// Nullable flags like this one start as null, so a getter returning null means no setter has
    /// stored a value yet, which is kept apart from false.
    /// </summary>
    bool? duplexEnabled;
    TwainScanning.NativeStructs.TwBM1 bitmapInfo;
    TwainScanning.NativeStructs.TwBM2 bitmapInfoEx;
    bool? documentFeeder;
    /// <summary>
    /// Null until set, and the string setters store whatever they are given without trimming or
    /// checking it.
    /// </summary>
    string deviceIdentity;
    bool? autoDeskew;
    bool? autoRotate;
    /// <summary>
    /// Kept apart from supportedCaps, with its own getter and setter, and nothing here keeps the
    /// two TwCap arrays in step.
    /// </summary>
    TwainScanning.NativeStructs.TwCap[] capabilities;
    bool? autoBorderDetection;
    /// <summary>
    /// Nullable numbers keep null distinct from 0. No setter clamps the range, so any float, NaN
    /// included, is stored as given.
    /// </summary>
    float? brightness;
    float? contrast;
    bool? autoBright;
    float? threshold;
    float? resolution;
    TwainScanning.NativeStructs.TwPS pendingStatus;
    /// <summary>
    /// A plain bool, unlike the nullable flags, so it reads false until SetTransferReady(true) is
    /// called.
    /// </summary>
    bool transferReady;
    string statusText;
    TwainScanning.NativeStructs.BarCodeType[] bitTransferModes;
    TwainScanning.NativeStructs.TwCap[] supportedCaps;
    /// <summary>
    /// Raw uint values, stored and returned with no conversion in this class.
    /// </summary>
    uint[] supportedFormats;
    TwainScanning.NativeStructs.TwDG[] dataGroups;
    TwainScanning.NativeStructs.TwEI[] extendedInfos;
    TwainScanning.NativeStructs.PatchCodeSearchPriority[] pendingChannels;
    /// <summary>
    /// Null means no outcome has been stored, which is distinct from a failure stored as false.
    /// </summary>
    bool? lastCommandSucceeded;

    public bool? GetDuplexEnabled()
    {
        return this.duplexEnabled;
    }
    public void SetDuplexEnabled(bool? value)
    {
        this.duplexEnabled = value;
    }

    public TwainScanning.NativeStructs.TwBM1 GetBitmapInfo()
    {
        return this.bitmapInfo;
    }
    public void SetBitmapInfo(TwainScanning.NativeStructs.TwBM1 value)
    {
        this.bitmapInfo = value;
    }

    public TwainScanning.NativeStructs.TwBM2 GetBitmapInfoEx()
    {
        return this.bitmapInfoEx;
    }
    public void SetBitmapInfoEx(TwainScanning.NativeStructs.TwBM2 value)
    {
        this.bitmapInfoEx = value;
    }

    public bool? GetDocumentFeeder()
    {
        return this.documentFeeder;
    }
    public void SetDocumentFeeder(bool? value)
    {
        this.documentFeeder = value;
    }

    public string GetDeviceIdentity()
    {
        return this.deviceIdentity;
    }
    public void SetDeviceIdentity(string value)
    {
        this.deviceIdentity = value;
    }

    public bool? GetAutoDeskew()
    {
        return this.autoDeskew;
    }
    public void SetAutoDeskew(bool? value)
    {
        this.autoDeskew = value;
    }

    public bool? GetAutoRotate()
    {
        return this.autoRotate;
    }
    public void SetAutoRotate(bool? value)
    {
        this.autoRotate = value;
    }

    /// <summary>
    /// Returns the stored array itself, so element changes made by one caller are seen by every
    /// later caller.
    /// </summary>
    public TwainScanning.NativeStructs.TwCap[] GetCapabilities()
    {
        return this.capabilities;
    }
    /// <summary>
    /// Keeps the caller's array reference, so later edits the caller makes to that array show here
    /// too, and passing null clears it.
    /// </summary>
    public void SetCapabilities(TwainScanning.NativeStructs.TwCap[] value)
    {
        this.capabilities = value;
    }

    public bool? GetAutoBorderDetection()
    {
        return this.autoBorderDetection;
    }
    public void SetAutoBorderDetection(bool? value)
    {
        this.autoBorderDetection = value;
    }

    public float? GetBrightness()
    {
        return this.brightness;
    }
    public void SetBrightness(float? value)
    {
        this.brightness = value;
    }

    public float? GetContrast()
    {
        return this.contrast;
    }
    public void SetContrast(float? value)
    {
        this.contrast = value;
    }

    public bool? GetAutoBright()
    {
        return this.autoBright;
    }
    public void SetAutoBright(bool? value)
    {
        this.autoBright = value;
    }

    public float? GetThreshold()
    {
        return this.threshold;
    }
    public void SetThreshold(float? value)
    {
        this.threshold = value;
    }

    public float? GetResolution()
    {
        return this.resolution;
    }
    public void SetResolution(float? value)
    {
        this.resolution = value;
    }

    public TwainScanning.NativeStructs.TwPS GetPendingStatus()
    {
        return this.pendingStatus;
    }
    public void SetPendingStatus(TwainScanning.NativeStructs.TwPS value)
    {
        this.pendingStatus = value;
    }

    /// <summary>
    /// Returns a plain bool that is never null and is false until set.
    /// </summary>
    public bool IsTransferReady()
    {
        return this.transferReady;
    }
    /// <summary>
    /// Overwrites the flag outright, and no other setter in this class changes it as a side effect.
    /// </summary>
    public void SetTransferReady(bool value)
    {
        this.transferReady = value;
    }

    public string GetStatusText()
    {
        return this.statusText;
    }
    public void SetStatusText(string value)
    {
        this.statusText = value;
    }

    public TwainScanning.NativeStructs.BarCodeType[] GetBitTransferModes()
    {
        return this.bitTransferModes;
    }
    public void SetBitTransferModes(TwainScanning.NativeStructs.BarCodeType[] value)
    {
        this.bitTransferModes = value;
    }

    public TwainScanning.NativeStructs.TwCap[] GetSupportedCaps()
    {
        return this.supportedCaps;
    }
    public void SetSupportedCaps(TwainScanning.NativeStructs.TwCap[] value)
    {
        this.supportedCaps = value;
    }

    public uint[] GetSupportedFormats()
    {
        return this.supportedFormats;
    }
    public void SetSupportedFormats(uint[] value)
    {
        this.supportedFormats = value;
    }

    public TwainScanning.NativeStructs.TwDG[] GetDataGroups()
    {
        return this.dataGroups;
    }
    public void SetDataGroups(TwainScanning.NativeStructs.TwDG[] value)
    {
        this.dataGroups = value;
    }

    public TwainScanning.NativeStructs.TwEI[] GetExtendedInfos()
    {
        return this.extendedInfos;
    }
    public void SetExtendedInfos(TwainScanning.NativeStructs.TwEI[] value)
    {
        this.extendedInfos = value;
    }

    public TwainScanning.NativeStructs.PatchCodeSearchPriority[] GetPendingChannels()
    {
        return this.pendingChannels;
    }
    public void SetPendingChannels(TwainScanning.NativeStructs.PatchCodeSearchPriority[] value)
    {
        this.pendingChannels = value;
    }

    /// <summary>
    /// Returns null until SetLastCommandSucceeded stores an outcome.
    /// </summary>
    public bool? GetLastCommandSucceeded()
    {
        return this.lastCommandSucceeded;
    }
    /// <summary>
    /// Passing null puts the state back to "no outcome recorded".
    /// </summary>
    public void SetLastCommandSucceeded(bool? value)
    {
        this.lastCommandSucceeded = value;
    }
}

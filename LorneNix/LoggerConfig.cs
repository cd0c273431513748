/// <summary>
/// Holds the logger's options, which Logger reads from its INI file
/// </summary>
internal sealed class LoggerConfig
{
    /// <summary>
    /// A new instance starts with every bool false except bEncrypted, so logging is off and no
    /// private key counts as found.
    /// </summary>
    bool bPrivateKeyFound;
    bool bWriteToConsole;
    bool bWriteThreadInfo;
    /// <summary>
    /// The list and key path strings stay null until set, so their getters return null on a new
    /// instance, unlike the folder and file name.
    /// </summary>
    string strWhiteList;
    string strBlackList;
    string strKeyPath;
    bool bEnabled;
    /// <summary>
    /// Defaults to Info, one level above Debug, so Debug is the only level below the default
    /// threshold.
    /// </summary>
    LogLevel logLevel = LogLevel.Info;
    /// <summary>
    /// Defaults to one file of 5 MB; the setters store any int, zero or negative included,
    /// unchecked.
    /// </summary>
    int iFileCount = 1;
    int iFileSizeMB = 5;
    bool bEncrypted = true;
    /// <summary>
    /// Start empty rather than null, so callers can combine them into a path without a null check.
    /// </summary>
    string strFolder = string.Empty;
    string strFileName = string.Empty;

    public bool GetWriteThreadInfo()
    {
        return this.bWriteThreadInfo;
    }
    public void SetWriteThreadInfo(bool value)
    {
        this.bWriteThreadInfo = value;
    }

    public string GetBlackList()
    {
        return this.strBlackList;
    }
    public void SetBlackList(string value)
    {
        this.strBlackList = value;
    }

    public string GetWhiteList()
    {
        return this.strWhiteList;
    }
    public void SetWhiteList(string value)
    {
        this.strWhiteList = value;
    }

    public string GetFileName()
    {
        return this.strFileName;
    }
    public void SetFileName(string value)
    {
        this.strFileName = value;
    }

    public string GetFolder()
    {
        return this.strFolder;
    }
    public void SetFolder(string value)
    {
        this.strFolder = value;
    }

    public bool GetWriteToConsole()
    {
        return this.bWriteToConsole;
    }
    public void SetWriteToConsole(bool value)
    {
        this.bWriteToConsole = value;
    }

    public bool IsPrivateKeyFound()
    {
        return this.bPrivateKeyFound;
    }
    public void SetPrivateKeyFound(bool value)
    {
        this.bPrivateKeyFound = value;
    }

    /// <summary>
    /// Stored inverted, so a new instance reports not plain until SetPlain(true) is called.
    /// </summary>
    public bool IsPlain()
    {
        return !this.bEncrypted;
    }
    public void SetPlain(bool value)
    {
        this.bEncrypted = !value;
    }

    public int GetFileCount()
    {
        return this.iFileCount;
    }
    public void SetFileCount(int value)
    {
        this.iFileCount = value;
    }

    public int GetFileSizeMB()
    {
        return this.iFileSizeMB;
    }
    public void SetFileSizeMB(int value)
    {
        this.iFileSizeMB = value;
    }

    public LogLevel GetLevel()
    {
        return this.logLevel;
    }
    public void SetLevel(LogLevel value)
    {
        this.logLevel = value;
    }

    public string GetKeyPath()
    {
        return this.strKeyPath;
    }
    public void SetKeyPath(string value)
    {
        this.strKeyPath = value;
    }

    public bool IsEnabled()
    {
        return this.bEnabled;
    }
    /// <summary>
    /// Only code in the same assembly can turn logging on or off, while anyone can read whether
    /// it is on.
    /// </summary>
    internal void SetEnabled(bool value)
    {
        this.bEnabled = value;
    }
}

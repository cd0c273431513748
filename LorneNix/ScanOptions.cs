/// <summary>
/// Holds the options of a single scan job
/// </summary>
internal sealed class ScanOptions
{
    bool bShowProgress;
    bool bShowPreview;
    bool bAutoSave;
    string strProfileName;
    string strDestinationFolder;
    string strPrefix;
    bool bLocked;
    LogLevel logLevel = LogLevel.Info;
    int iCopies = 1;
    int iRetries = 5;
    bool bVisible = true;
    string strComment = string.Empty;
    string strLabel = string.Empty;

    public bool GetAutoSave()
    {
        return this.bAutoSave;
    }
    public void SetAutoSave(bool value)
    {
        this.bAutoSave = value;
    }

    public string GetDestinationFolder()
    {
        return this.strDestinationFolder;
    }
    public void SetDestinationFolder(string value)
    {
        this.strDestinationFolder = value;
    }

    public string GetProfileName()
    {
        return this.strProfileName;
    }
    public void SetProfileName(string value)
    {
        this.strProfileName = value;
    }

    public string GetLabel()
    {
        return this.strLabel;
    }
    public void SetLabel(string value)
    {
        this.strLabel = value;
    }

    public string GetComment()
    {
        return this.strComment;
    }
    public void SetComment(string value)
    {
        this.strComment = value;
    }

    public bool GetShowPreview()
    {
        return this.bShowPreview;
    }
    public void SetShowPreview(bool value)
    {
        this.bShowPreview = value;
    }

    public bool GetShowProgress()
    {
        return this.bShowProgress;
    }
    public void SetShowProgress(bool value)
    {
        this.bShowProgress = value;
    }

    /// <summary>
    /// Visibility is stored inverted, so a new instance reports not hidden until SetHidden(true) is
    /// called.
    /// </summary>
    public bool IsHidden()
    {
        return !this.bVisible;
    }
    public void SetHidden(bool value)
    {
        this.bVisible = !value;
    }

    public int GetCopies()
    {
        return this.iCopies;
    }
    /// <summary>
    /// Any integer is accepted here, including zero or a negative count.
    /// </summary>
    public void SetCopies(int value)
    {
        this.iCopies = value;
    }

    public int GetRetries()
    {
        return this.iRetries;
    }
    public void SetRetries(int value)
    {
        this.iRetries = value;
    }

    public LogLevel GetLevel()
    {
        return this.logLevel;
    }
    public void SetLevel(LogLevel value)
    {
        this.logLevel = value;
    }

    public string GetPrefix()
    {
        return this.strPrefix;
    }
    public void SetPrefix(string value)
    {
        this.strPrefix = value;
    }

    public bool IsLocked()
    {
        return this.bLocked;
    }
    /// <summary>
    /// Only code in the same assembly can lock or unlock the options, while anyone can read the
    /// lock state.
    /// </summary>
    internal void SetLocked(bool value)
    {
        this.bLocked = value;
    }
}

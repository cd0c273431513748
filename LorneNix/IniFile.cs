using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// This class help to save Setting values(scanner properties etc..) to an INI file.
/// </summary>
internal sealed class IniFile
{
    public string filePath;

    /// <summary>
    /// The declared return type is wider than the native return value, so only a zero or non-zero
    /// check on it is meaningful.
    /// </summary>
    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

    /// <summary>
    /// This method is used to set path of INI file.
    /// </summary>
    /// <param name="Path"></param>
    public IniFile(string Path)
    {
        filePath = Path;
    }

    /// <summary>
    /// This method helps to store Key Value pair in INI file.
    /// </summary>
    /// <param name="Section"></param>
    /// <param name="Key"></param>
    /// <param name="Value"></param>
    public void WriteValue(string Section, string Key, string Value)
    {
        WritePrivateProfileString(Section, Key, Value, this.filePath);
    }

    /// <summary>
    /// This method lets retrieve value of a key from INI file.
    /// </summary>
    /// <param name="Section"></param>
    /// <param name="Key"></param>
    /// <param name="DefaultValue"></param>
    /// <returns></returns>
    public string ReadValue(string Section, string Key, string DefaultValue)
    {
        StringBuilder returnValue = new StringBuilder(1024);
        if (0 < GetPrivateProfileString(Section, Key, string.Empty, returnValue, 1024, this.filePath))
        {
            return returnValue.ToString();
        }
        else
        {
            return DefaultValue;
        }
    }
}

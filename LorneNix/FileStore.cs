using System;
using System.IO;
using System.Linq;

/// <summary>
/// Checks the file names that the page asks scans to be saved under.
/// </summary>
public static class FileStore
{
    private static readonly string[] SinglePageExtensions = { ".pdf", ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".bmp" };
    private static readonly string[] MultiPageExtensions = { ".pdf", ".tif", ".tiff" };

    /// <summary>
    /// Returns an empty string for a name whose extension can be written (only PDF and TIFF hold
    /// several pages), else the extension, which the caller's error text names.
    /// </summary>
    public static string ValidateFileName(string fileName, bool isMultiPage)
    {
        var extension = Path.GetExtension(fileName ?? string.Empty);
        var allowed = isMultiPage ? MultiPageExtensions : SinglePageExtensions;
        if (allowed.Contains(extension.ToLowerInvariant()))
        {
            return string.Empty;
        }
        return extension.Length > 0 ? extension : "no extension";
    }
}

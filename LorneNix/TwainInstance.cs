using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TwainScanning;
using TwainScanning.Collectors;
using TwainScanning.NativeStructs;

/// <summary>
/// The TWAIN work of one connection: the template it loaded, the source it set and its scans,
/// saved to files by the file name's extension.
/// </summary>
public sealed class TwainInstance
{
    private const int TrialPageLimit = 3;
    private string companyName;
    private string config;
    private bool licensed;
    private DataSource dataSource;

    /// <summary>
    /// Keeps the company name, the config and the licensed flag, in that order.
    /// </summary>
    public void LoadConfiguration(object[] configuration)
    {
        companyName = (string)configuration[0];
        config = (string)configuration[1];
        licensed = (bool)configuration[2];
    }

    /// <summary>
    /// Opens the message's device for this connection and sets each given value that the source
    /// supports.
    /// </summary>
    public void SetCapabilities(ScanSettings settings)
    {
        dataSource = DataSourceManager.OpenSource(settings.DeviceName);
        if (settings.TwainProps == null)
            return;

        foreach (var property in typeof(TwainProperties).GetProperties())
        {
            var value = property.GetValue(settings.TwainProps);
            TwCap cap;
            if (value != null && Enum.TryParse(property.Name, out cap) && dataSource.Supports(cap))
            {
                dataSource.SetCapability(cap, value);
            }
        }
    }

    /// <summary>
    /// Scans into temporary files, which the caller deletes.
    /// </summary>
    public List<string> GetLimitedFilesImage(ScanFileSettings fileSettings, ref string haveLimit)
    {
        var tempName = Guid.NewGuid().ToString("N") + Path.GetExtension(fileSettings.FileName);
        return SaveScan(fileSettings, Path.GetTempPath(), tempName, ref haveLimit);
    }

    /// <summary>
    /// Scans into the settings' SaveLocallyFolder under the given file name, and leaves the files
    /// there.
    /// </summary>
    public List<string> GetLimitedFilesForDirectSend(ScanFileSettings fileSettings, ref string haveLimit)
    {
        var folder = SettingsStore.GetSettings().SaveLocallyFolder;
        if (string.IsNullOrEmpty(folder))
        {
            folder = Path.GetTempPath();
        }
        return SaveScan(fileSettings, folder, fileSettings.FileName, ref haveLimit);
    }

    /// <summary>
    /// Acquires the pages, keeps the first three when unlicensed, and writes one multi-page file,
    /// or one file a page numbered name_1, name_2… when there are several.
    /// </summary>
    private List<string> SaveScan(ScanFileSettings fileSettings, string folder, string fileName, ref string haveLimit)
    {
        if (dataSource == null)
            throw new InvalidOperationException("No scanner is set; send SetCapabilities first");

        var pages = dataSource.Acquire();
        try
        {
            var kept = pages;
            if (!licensed)
            {
                kept = pages.Take(TrialPageLimit).ToList();
                haveLimit = "Trial version: at most " + TrialPageLimit + " pages a scan";
            }

            var paths = new List<string>();
            if (fileSettings.IsMultiPageFile || kept.Count == 1)
            {
                paths.Add(Path.Combine(folder, fileName));
                SavePages(kept, paths[0], fileSettings);
                return paths;
            }
            for (int index = 0; index < kept.Count; index++)
            {
                paths.Add(Path.Combine(folder, string.Format("{0}_{1}{2}",
                                                             Path.GetFileNameWithoutExtension(fileName),
                                                             index + 1,
                                                             Path.GetExtension(fileName))));
                SavePages(new List<Bitmap> { kept[index] }, paths[index], fileSettings);
            }
            return paths;
        }
        finally
        {
            pages.ForEach(page => page.Dispose());
        }
    }

    private static void SavePages(List<Bitmap> pages, string path, ScanFileSettings fileSettings)
    {
        switch (Path.GetExtension(path).ToLowerInvariant())
        {
            case ".pdf":
                FileCollector.SavePdf(pages, path, fileSettings.CopyPdfProtection(fileSettings.PdfProtection));
                break;
            case ".tif":
            case ".tiff":
                FileCollector.SaveTiff(pages, path, fileSettings.TiffCompression);
                break;
            case ".jpg":
            case ".jpeg":
                FileCollector.SaveJpeg(pages[0], path, fileSettings.ImageQuality);
                break;
            case ".png":
                FileCollector.SavePng(pages[0], path);
                break;
            case ".bmp":
                FileCollector.SaveBmp(pages[0], path);
                break;
            default:
                throw new ArgumentException("Files of type '" + Path.GetExtension(path) + "' cannot be written");
        }
    }
}

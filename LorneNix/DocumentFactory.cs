using System;
using System.Collections.Generic;

/// <summary>
/// This class helps to generate file names for our scanned file.
/// Based on the pattern user provides to us.
/// </summary>
internal sealed class DocumentFactory
{
    public static string BuildDocument(string filePath, List<String> fileNamesToBeExcluded, Boolean isAutoIncrement, DateTime theDateTime, int iDsCounter, Boolean appendNum, int cnt)
    {
        return FileNameInfo.BuildName(filePath, fileNamesToBeExcluded, isAutoIncrement, theDateTime, iDsCounter, appendNum, cnt);
    }

    /// <summary>
    /// Builds the pattern and then parses it in place before returning, so callers always get an
    /// already parsed pattern.
    /// </summary>
    public static FileNameInfo CreateDocument(string strFilePath, string strDSfileName)
    {
        FileNameInfo filePattern = new FileNameInfo(strFilePath, strDSfileName);
        FileNameInfo.Parse(filePattern);

        return filePattern;
    }
}

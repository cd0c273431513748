/*
 * Carries the output options for one scanned file as plain read/write properties with no
 * validation: image quality, a multi-page flag, the page text, the file name, TIFF compression and
 * PDF protection. CopyPdfProtection builds a separate PdfProtection object from a given one.
 */
using System;

using TwainScanning.Collectors;

public sealed class ScanFileSettings
{
    /// <summary>
    /// Stored as Int16 and accepted as given, with no range check.
    /// </summary>
    private Int16 imageQuality;
    private Boolean isMultiPageFile;
    private String pages;
    private String fileName;
    private CompressionType tiffCompression;
    private PdfProtection pdfProtection;

    public ScanFileSettings()
    {
    }

    public Int16 ImageQuality
    {
        get { return imageQuality; }
        set { imageQuality = value; }
    }

    public Boolean IsMultiPageFile
    {
        get { return isMultiPageFile; }
        set { isMultiPageFile = value; }
    }

    public String Pages
    {
        get { return pages; }
        set { pages = value; }
    }

    public String FileName
    {
        get { return fileName; }
        set { fileName = value; }
    }

    public CompressionType TiffCompression
    {
        get { return tiffCompression; }
        set
        {
            tiffCompression = value;
        }
    }

    public PdfProtection PdfProtection
    {
        get { return pdfProtection; }
        set
        { pdfProtection = value; }
    }

    /// <summary>
    /// Copies the argument rather than this object's field, because the parameter name shadows it;
    /// null in gives null out. Only the owner and user passwords, the security level and the eight
    /// Permit flags listed are carried over.
    /// </summary>
    public PdfProtection CopyPdfProtection(PdfProtection pdfProtection)
    {
        if (pdfProtection == null)
            return null;

        return new PdfProtection
        {
            OwnerPassword = pdfProtection.OwnerPassword,
            UserPassword = pdfProtection.UserPassword,
            SecurityLevel = pdfProtection.SecurityLevel,
            PermitFormsFill = pdfProtection.PermitFormsFill,
            PermitPrint = pdfProtection.PermitPrint,
            PermitFullQualityPrint = pdfProtection.PermitFullQualityPrint,
            PermitModifyDocument = pdfProtection.PermitModifyDocument,
            PermitAssembleDocument = pdfProtection.PermitAssembleDocument,
            PermitExtractContent =  pdfProtection.PermitExtractContent,
            PermitAccessibilityExtractContent = pdfProtection.PermitAccessibilityExtractContent,
            PermitAnnotations = pdfProtection.PermitAnnotations
        };
    }
}

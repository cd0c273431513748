// Stand-in for the TWAIN library's file collectors: write scanned pages as PDF (PDFsharp), TIFF, JPEG, PNG or BMP.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SdEncoder = System.Drawing.Imaging.Encoder;

namespace TwainScanning.Collectors
{
    public enum CompressionType { None, Lzw, Ccitt4, Rle }

    public enum PdfSecurityLevel { None, Encrypted40Bit, Encrypted128Bit }

    public sealed class PdfProtection
    {
        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
        public PdfSecurityLevel SecurityLevel { get; set; }
        public bool PermitFormsFill { get; set; }
        public bool PermitPrint { get; set; }
        public bool PermitFullQualityPrint { get; set; }
        public bool PermitModifyDocument { get; set; }
        public bool PermitAssembleDocument { get; set; }
        public bool PermitExtractContent { get; set; }
        public bool PermitAccessibilityExtractContent { get; set; }
        public bool PermitAnnotations { get; set; }
    }

    public static class FileCollector
    {
        public static void SavePdf(IList<Bitmap> pages, string path, PdfProtection protection)
        {
            using (var doc = new PdfDocument())
            {
                foreach (var bmp in pages)
                {
                    var page = doc.AddPage();
                    page.Width = XUnit.FromPoint(bmp.Width * 72.0 / bmp.HorizontalResolution);
                    page.Height = XUnit.FromPoint(bmp.Height * 72.0 / bmp.VerticalResolution);
                    using (var ms = new MemoryStream())
                    {
                        bmp.Save(ms, ImageFormat.Png);
                        ms.Position = 0;
                        using (var img = XImage.FromStream(ms))
                        using (var g = XGraphics.FromPdfPage(page))
                            g.DrawImage(img, 0, 0, page.Width.Point, page.Height.Point);
                    }
                }
                if (protection != null && (!string.IsNullOrEmpty(protection.UserPassword) || !string.IsNullOrEmpty(protection.OwnerPassword)))
                    Protect(doc, protection);
                doc.Save(path);
            }
        }

        static void Protect(PdfDocument doc, PdfProtection p)
        {
            var s = doc.SecuritySettings;
            if (p.SecurityLevel == PdfSecurityLevel.Encrypted40Bit)
                doc.SecurityHandler.SetEncryptionToV1();
            else if (p.SecurityLevel == PdfSecurityLevel.Encrypted128Bit)
                doc.SecurityHandler.SetEncryptionToV2With128Bits();
            s.UserPassword = p.UserPassword ?? "";
            s.OwnerPassword = p.OwnerPassword ?? "";
            s.PermitFormsFill = p.PermitFormsFill;
            s.PermitPrint = p.PermitPrint;
            s.PermitFullQualityPrint = p.PermitFullQualityPrint;
            s.PermitModifyDocument = p.PermitModifyDocument;
            s.PermitAssembleDocument = p.PermitAssembleDocument;
            s.PermitExtractContent = p.PermitExtractContent;
            s.PermitAnnotations = p.PermitAnnotations;
        }

        public static void SaveTiff(IList<Bitmap> pages, string path, CompressionType compression) => TiffWriter.Write(pages, path, compression);

        public static void SaveJpeg(Bitmap page, string path, long quality)
        {
            var ep = new EncoderParameters(1);
            ep.Param[0] = new EncoderParameter(SdEncoder.Quality, quality);
            page.Save(path, Codec(ImageFormat.Jpeg), ep);
        }

        public static void SavePng(Bitmap page, string path) => page.Save(path, ImageFormat.Png);

        public static void SaveBmp(Bitmap page, string path) => page.Save(path, ImageFormat.Bmp);

        static ImageCodecInfo Codec(ImageFormat format) => ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == format.Guid);
    }
}

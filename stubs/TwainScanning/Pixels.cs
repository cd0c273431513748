// Pixel-format conversions used by the TWAIN stand-in (gray/black-and-white pages, CCITT input).
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace TwainScanning
{
    internal static class Pixels
    {
        internal static Bitmap To24(Bitmap src)
        {
            var dst = new Bitmap(src.Width, src.Height, PixelFormat.Format24bppRgb);
            dst.SetResolution(src.HorizontalResolution, src.VerticalResolution);
            using (var g = Graphics.FromImage(dst))
                g.DrawImage(src, 0, 0, src.Width, src.Height);
            return dst;
        }

        internal static Bitmap ToIndexed(Bitmap src, bool bw)
        {
            if (src.PixelFormat != PixelFormat.Format24bppRgb)
                using (var rgb = To24(src))
                    return ToIndexed(rgb, bw);
            var format = bw ? PixelFormat.Format1bppIndexed : PixelFormat.Format8bppIndexed;
            var dst = new Bitmap(src.Width, src.Height, format);
            dst.SetResolution(src.HorizontalResolution, src.VerticalResolution);
            var palette = dst.Palette;
            for (int i = 0; i < palette.Entries.Length; i++)
                palette.Entries[i] = bw ? (i == 0 ? Color.Black : Color.White) : Color.FromArgb(i, i, i);
            dst.Palette = palette;
            var rect = new Rectangle(0, 0, src.Width, src.Height);
            var s = src.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            var d = dst.LockBits(rect, ImageLockMode.WriteOnly, format);
            var sb = new byte[s.Stride * src.Height];
            var db = new byte[d.Stride * src.Height];
            Marshal.Copy(s.Scan0, sb, 0, sb.Length);
            for (int y = 0; y < src.Height; y++)
                for (int x = 0; x < src.Width; x++)
                {
                    int o = y * s.Stride + x * 3;
                    int lum = (sb[o] * 29 + sb[o + 1] * 150 + sb[o + 2] * 77) >> 8;
                    if (!bw)
                        db[y * d.Stride + x] = (byte)lum;
                    else if (lum >= 128)
                        db[y * d.Stride + x / 8] |= (byte)(0x80 >> (x % 8));
                }
            Marshal.Copy(db, 0, d.Scan0, db.Length);
            src.UnlockBits(s);
            dst.UnlockBits(d);
            return dst;
        }
    }
}

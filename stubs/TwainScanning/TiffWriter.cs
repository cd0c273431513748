// Stand-in TIFF writer for the collectors (libgdiplus can neither add TIFF frames nor compress them):
// one page an IFD; uncompressed, LZW, CCITT G4 or CCITT RLE (bilevel).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TwainScanning.Collectors
{
    internal static class TiffWriter
    {
        static readonly string[] White = (
            "00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 110100 110101 " +
            "101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 0101011 0010011 0100100 0011000 " +
            "00000010 00000011 00011010 00011011 00010010 00010011 00010100 00010101 00010110 00010111 00101000 " +
            "00101001 00101010 00101011 00101100 00101101 00000100 00000101 00001010 00001011 01010010 01010011 " +
            "01010100 01010101 00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 " +
            "00110011 00110100 11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 " +
            "011001100 011001101 011010010 011010011 011010100 011010101 011010110 011010111 011011000 011011001 " +
            "011011010 011011011 010011000 010011001 010011010 011000 010011011").Split(' ');
        static readonly string[] Black = (
            "0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 00000111 " +
            "000011000 0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 00000110111 00000101000 " +
            "00000010111 00000011000 000011001010 000011001011 000011001100 000011001101 000001101000 000001101001 " +
            "000001101010 000001101011 000011010010 000011010011 000011010100 000011010101 000011010110 000011010111 " +
            "000001101100 000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 000001010111 " +
            "000001100100 000001100101 000001010010 000001010011 000000100100 000000110111 000000111000 000000100111 " +
            "000000101000 000001011000 000001011001 000000101011 000000101100 000001011010 000001100110 000001100111 " +
            "0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 0000001101100 " +
            "0000001101101 0000001001010 0000001001011 0000001001100 0000001001101 0000001110010 0000001110011 " +
            "0000001110100 0000001110101 0000001110110 0000001110111 0000001010010 0000001010011 0000001010100 " +
            "0000001010101 0000001011010 0000001011011 0000001100100 0000001100101").Split(' ');
        static readonly string[] Extended = ("00000001000 00000001100 00000001101 000000010010 000000010011 000000010100 " +
            "000000010101 000000010110 000000010111 000000011100 000000011101 000000011110 000000011111").Split(' ');
        static readonly string[] Vertical = { "0000010", "000010", "010", "1", "011", "000011", "0000011" };

        public static void Write(IList<Bitmap> pages, string path, CompressionType compression)
        {
            bool fax = compression == CompressionType.Ccitt4 || compression == CompressionType.Rle;
            uint scheme = compression == CompressionType.Lzw ? 5u : compression == CompressionType.Ccitt4 ? 4u : fax ? 2u : 1u;
            using (var f = new BinaryWriter(File.Create(path)))
            {
                uint Pos() => (uint)f.BaseStream.Position;
                f.Write(0x002A4949);
                uint link = Pos();
                f.Write(0);
                foreach (var page in pages)
                {
                    bool bilevel = fax || page.PixelFormat == PixelFormat.Format1bppIndexed;
                    bool gray = !bilevel && page.PixelFormat == PixelFormat.Format8bppIndexed;
                    int w = page.Width, h = page.Height, spp = bilevel || gray ? 1 : 3, rowBytes = bilevel ? (w + 7) / 8 : w * spp;
                    var rows = Rows(page, bilevel, gray, rowBytes);
                    var data = scheme == 5 ? Lzw(rows) : fax ? Fax(rows, w, h, rowBytes, scheme == 4) : rows;
                    uint dataPos = Pos();
                    f.Write(data);
                    f.Write(new byte[Pos() % 2]);
                    uint resPos = Pos();
                    f.Write(new[] { (uint)Math.Round(page.HorizontalResolution * 100), 100u, (uint)Math.Round(page.VerticalResolution * 100), 100u }.SelectMany(BitConverter.GetBytes).ToArray());
                    f.Write(new byte[] { 8, 0, 8, 0, 8, 0 });
                    uint ifd = Pos();
                    f.Seek((int)link, SeekOrigin.Begin);
                    f.Write(ifd);
                    f.Seek((int)ifd, SeekOrigin.Begin);
                    var tags = new uint[]
                    {
                        256, 4, 1, (uint)w, 257, 4, 1, (uint)h, 258, 3, (uint)spp, spp == 3 ? resPos + 16 : bilevel ? 1u : 8u,
                        259, 3, 1, scheme, 262, 3, 1, bilevel ? 0u : gray ? 1u : 2u, 273, 4, 1, dataPos, 277, 3, 1, (uint)spp,
                        278, 4, 1, (uint)h, 279, 4, 1, (uint)data.Length, 282, 5, 1, resPos, 283, 5, 1, resPos + 8, 296, 3, 1, 2,
                    };
                    f.Write((ushort)(tags.Length / 4));
                    for (int i = 0; i < tags.Length; i += 4)
                    {
                        f.Write((ushort)tags[i]);
                        f.Write((ushort)tags[i + 1]);
                        f.Write(tags[i + 2]);
                        f.Write(tags[i + 3]);
                    }
                    link = Pos();
                    f.Write(0);
                }
            }
        }

        static byte[] Rows(Bitmap page, bool bilevel, bool gray, int rowBytes)
        {
            var src = bilevel && page.PixelFormat != PixelFormat.Format1bppIndexed ? Pixels.ToIndexed(page, true) : page;
            var format = bilevel ? PixelFormat.Format1bppIndexed : gray ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
            var d = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, format);
            var rows = new byte[rowBytes * src.Height];
            for (int y = 0; y < src.Height; y++)
                Marshal.Copy(d.Scan0 + y * d.Stride, rows, y * rowBytes, rowBytes);
            src.UnlockBits(d);
            if (src != page)
                src.Dispose();
            for (int i = 0; i < rows.Length; i++)
                if (bilevel)
                    rows[i] = (byte)~rows[i];
                else if (!gray && i % 3 == 0)
                    (rows[i], rows[i + 2]) = (rows[i + 2], rows[i]);
            return rows;
        }

        sealed class Bits
        {
            readonly MemoryStream ms = new MemoryStream();
            int acc, count;

            public void Write(int value, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    acc = acc << 1 | (value >> i & 1);
                    if (++count < 8)
                        continue;
                    ms.WriteByte((byte)acc);
                    acc = count = 0;
                }
            }

            public void Write(string code) => Write(Convert.ToInt32(code, 2), code.Length);

            public void Align() => Write(0, (8 - count) % 8);

            public byte[] ToArray()
            {
                Align();
                return ms.ToArray();
            }
        }

        static byte[] Lzw(byte[] data)
        {
            var bits = new Bits();
            var table = new Dictionary<int, int>();
            int width = 9, next = 258, prefix = -1;
            void Added()
            {
                if (++next == 4094)
                {
                    bits.Write(256, width);
                    table.Clear();
                    next = 258;
                    width = 9;
                }
                else if (next == 1 << width)
                    width++;
            }
            bits.Write(256, 9);
            foreach (byte b in data)
            {
                if (prefix < 0)
                    prefix = b;
                else if (table.TryGetValue(prefix << 8 | b, out int code))
                    prefix = code;
                else
                {
                    bits.Write(prefix, width);
                    table[prefix << 8 | b] = next;
                    Added();
                    prefix = b;
                }
            }
            if (prefix >= 0)
            {
                bits.Write(prefix, width);
                Added();
            }
            bits.Write(257, width);
            return bits.ToArray();
        }

        static byte[] Fax(byte[] rows, int w, int h, int rowBytes, bool g4)
        {
            var bits = new Bits();
            var reference = new bool[w];
            var line = new bool[w];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                    line[x] = (rows[y * rowBytes + x / 8] & 0x80 >> x % 8) != 0;
                if (g4)
                    G4Row(bits, reference, line, w);
                else
                {
                    bool black = false;
                    for (int a = 0; a < w; black = !black)
                        a += Run(bits, Find(line, a, !black) - a, black);
                    bits.Align();
                }
                (reference, line) = (line, reference);
            }
            if (g4)
                bits.Write(0x001001, 24);
            return bits.ToArray();
        }

        static void G4Row(Bits bits, bool[] reference, bool[] line, int w)
        {
            int a0 = -1;
            bool black = false;
            while (a0 < w)
            {
                int a1 = Find(line, a0 + 1, !black);
                int b1 = a0 + 1;
                if (!(b1 < w && reference[b1] != black && (b1 > 0 && reference[b1 - 1]) == black))
                    b1 = Find(reference, Find(reference, a0 + 1, black), !black);
                int b2 = Find(reference, b1, black);
                if (b2 < a1)
                {
                    bits.Write("0001");
                    a0 = b2;
                }
                else if (Math.Abs(a1 - b1) <= 3)
                {
                    bits.Write(Vertical[a1 - b1 + 3]);
                    a0 = a1;
                    black = !black;
                }
                else
                {
                    int a2 = Find(line, a1, black);
                    bits.Write("001");
                    Run(bits, a1 - Math.Max(a0, 0), black);
                    Run(bits, a2 - a1, !black);
                    a0 = a2;
                }
            }
        }

        static int Find(bool[] line, int from, bool value)
        {
            while (from < line.Length && line[from] != value)
                from++;
            return from;
        }

        static int Run(Bits bits, int length, bool black)
        {
            var codes = black ? Black : White;
            int left = length;
            for (; left >= 2560; left -= 2560)
                bits.Write(Extended[12]);
            if (left >= 1792)
                bits.Write(Extended[(left - 1792) / 64]);
            else if (left >= 64)
                bits.Write(codes[63 + left / 64]);
            bits.Write(codes[left % 64]);
            return length;
        }
    }
}

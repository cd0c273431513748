// Stand-in for a TWAIN data source (a virtual scanner) and its capabilities.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using TwainScanning.NativeStructs;

namespace TwainScanning
{
    public sealed class Capability
    {
        public TwCap Cap;
        public object[] SupportedValues;
        public object CurrentValue;
        public object DefaultValue;
    }

    /// <summary>
    /// A source's capabilities are only those its constructor adds, so any other capability throws
    /// NotSupportedException; a real TWAIN source reports the capability set of its driver.
    /// </summary>
    public sealed class DataSource
    {
        const string Manufacturer = "Virtual Devices", Version = "1.0";
        readonly string productFamily;
        readonly int sheets;
        readonly Dictionary<TwCap, Capability> caps = new Dictionary<TwCap, Capability>();

        internal DataSource(string name, string productFamily, int sheets, bool feeder)
        {
            Name = name;
            this.productFamily = productFamily;
            this.sheets = sheets;
            var dpis = new object[] { 75f, 100f, 150f, 200f, 300f, 600f };
            Add(TwCap.XResolution, dpis, 100f);
            Add(TwCap.YResolution, dpis, 100f);
            Add(TwCap.IPixelType, new object[] { TwPixelType.BW, TwPixelType.Gray, TwPixelType.RGB }, TwPixelType.RGB);
            int maxImages = sheets * (feeder ? 2 : 1);
            Add(TwCap.XferCount, new object[] { (short)-1 }.Concat(Enumerable.Range(1, maxImages).Select(i => (object)(short)i)).ToArray(), (short)-1);
            Add(TwCap.SupportedSizes, new object[] { SupportedSizeKind.A4, SupportedSizeKind.USLetter }, SupportedSizeKind.A4);
            if (!feeder)
                return;
            Add(TwCap.Duplex, new object[] { DuplexMode.OnePass }, DuplexMode.OnePass);
            Add(TwCap.DuplexEnabled, new object[] { false, true }, false);
            Add(TwCap.FeederEnabled, new object[] { false, true }, true);
        }

        public string Name { get; }
        public string Identity => $"{Manufacturer} {productFamily} {Name} {Version}";
        public TwCap[] SupportedCaps => caps.Keys.ToArray();

        public bool Supports(TwCap cap) => caps.ContainsKey(cap);

        public Capability GetCapability(TwCap cap)
        {
            if (!caps.TryGetValue(cap, out var c))
                throw new NotSupportedException($"{Name} does not support {cap}");
            return new Capability { Cap = cap, SupportedValues = (object[])c.SupportedValues.Clone(), CurrentValue = c.CurrentValue, DefaultValue = c.DefaultValue };
        }

        public void SetCapability(TwCap cap, object value)
        {
            var type = GetCapability(cap).DefaultValue.GetType();
            object v;
            try
            {
                v = type.IsEnum
                    ? (value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture)))
                    : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                v = null;
            }
            if (v == null || !caps[cap].SupportedValues.Contains(v))
                throw new ArgumentException($"{Name}: {value ?? "null"} is not a supported value of {cap}");
            caps[cap].CurrentValue = v;
        }

        /// <summary>
        /// Pages are drawn here instead of being transferred from a device as a real TWAIN source
        /// does; each page shows its number, sheet side, pixel type and resolution.
        /// </summary>
        public List<Bitmap> Acquire()
        {
            bool duplex = Get(TwCap.DuplexEnabled, false);
            int count = (Get(TwCap.FeederEnabled, false) ? sheets : 1) * (duplex ? 2 : 1);
            short xfer = Get(TwCap.XferCount, (short)-1);
            if (xfer > 0)
                count = Math.Min(count, xfer);
            var pages = new List<Bitmap>();
            for (int i = 0; i < count; i++)
                pages.Add(DrawPage(i + 1, duplex ? $"sheet {i / 2 + 1} {(i % 2 == 0 ? "front" : "back")}" : $"sheet {i + 1}"));
            return pages;
        }

        void Add(TwCap cap, object[] supported, object value) =>
            caps[cap] = new Capability { Cap = cap, SupportedValues = supported, CurrentValue = value, DefaultValue = value };

        T Get<T>(TwCap cap, T fallback) => caps.TryGetValue(cap, out var c) ? (T)c.CurrentValue : fallback;

        Bitmap DrawPage(int number, string sheet)
        {
            float dpiX = Math.Min(Get(TwCap.XResolution, 100f), GlobalConfig.MaxBMPResolution);
            float dpiY = Math.Min(Get(TwCap.YResolution, 100f), GlobalConfig.MaxBMPResolution);
            var inches = Get(TwCap.SupportedSizes, SupportedSizeKind.A4) == SupportedSizeKind.USLetter ? new SizeF(8.5f, 11f) : new SizeF(210 / 25.4f, 297 / 25.4f);
            var type = Get(TwCap.IPixelType, TwPixelType.RGB);
            var bmp = new Bitmap((int)Math.Round(inches.Width * dpiX), (int)Math.Round(inches.Height * dpiY), PixelFormat.Format24bppRgb);
            bmp.SetResolution(dpiX, dpiY);
            using (var g = Graphics.FromImage(bmp))
            using (var ink = new SolidBrush(type == TwPixelType.RGB ? Color.DarkBlue : Color.Black))
            using (var band = new SolidBrush(type == TwPixelType.RGB ? Color.OrangeRed : type == TwPixelType.Gray ? Color.DarkGray : Color.Black))
            using (var big = new Font(FontFamily.GenericSansSerif, dpiY / 2, FontStyle.Bold, GraphicsUnit.Pixel))
            using (var small = new Font(FontFamily.GenericSansSerif, dpiY / 5, GraphicsUnit.Pixel))
            using (var pen = new Pen(Color.Black, Math.Max(1, dpiX / 50)))
            {
                g.Clear(Color.White);
                g.DrawRectangle(pen, dpiX / 4, dpiY / 4, bmp.Width - dpiX / 2, bmp.Height - dpiY / 2);
                g.DrawString($"Page {number}", big, ink, dpiX / 2, dpiY / 2);
                g.DrawString($"{Name}, {sheet}, {type}, {dpiX}x{dpiY} dpi", small, ink, dpiX / 2, dpiY * 1.3f);
                g.FillRectangle(band, dpiX / 2, dpiY * 2, bmp.Width - dpiX, dpiY / 2);
            }
            if (type == TwPixelType.RGB)
                return bmp;
            using (bmp)
                return Pixels.ToIndexed(bmp, type == TwPixelType.BW);
        }
    }
}

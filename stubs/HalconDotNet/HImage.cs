// Stand-in for HALCON's iconic objects (HObject, HImage, HRegion, HXLDCont): not HALCON. The
// operators compute on real pixel data; written from the project's calls (see
// ../shared/HALCON-STANDIN.md).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace HalconDotNet
{
    public class HObject : IDisposable
    {
        /// <summary>
        /// A bare HObject, as made by new HObject(), reports true in this stub; in HALCON a
        /// default-constructed HObject is not initialized and reports false.
        /// </summary>
        public virtual bool IsInitialized() { return true; }
        public virtual void Dispose() { }
        public void DispObj(HWindow window) { window.DispObj(this); }
    }

    /// <summary>A set of pixels, kept as runs {row, first column, last column} sorted by row.</summary>
    public class HRegion : HObject
    {
        internal List<int[]> Runs;

        public HRegion() { }
        internal HRegion(List<int[]> runs) { Runs = runs; }
        public override bool IsInitialized() { return Runs != null; }
        internal IEnumerable<int[]> R { get { return Runs ?? Enumerable.Empty<int[]>(); } }

        internal static HRegion FromMask(int width, int height, Func<int, int, bool> inside)
        {
            var runs = new List<int[]>();
            for (int r = 0; r < height; r++)
                for (int c = 0; c < width; c++)
                {
                    if (!inside(r, c)) continue;
                    int c0 = c;
                    while (c + 1 < width && inside(r, c + 1)) c++;
                    runs.Add(new[] { r, c0, c });
                }
            return new HRegion(runs);
        }

        // Row by row, the segments between all run ends of both regions are kept where op holds.
        internal static HRegion Combine(HRegion a, HRegion b, Func<bool, bool, bool> op)
        {
            var ga = a.R.ToLookup(x => x[0]);
            var gb = b.R.ToLookup(x => x[0]);
            var res = new List<int[]>();
            foreach (int row in ga.Select(g => g.Key).Union(gb.Select(g => g.Key)).OrderBy(r => r))
            {
                var xs = ga[row].Concat(gb[row]).SelectMany(x => new[] { x[1], x[2] + 1 }).Distinct().OrderBy(x => x).ToList();
                for (int k = 0; k + 1 < xs.Count; k++)
                {
                    int x0 = xs[k];
                    bool ia = ga[row].Any(x => x[1] <= x0 && x0 <= x[2]), ib = gb[row].Any(x => x[1] <= x0 && x0 <= x[2]);
                    if (!op(ia, ib)) continue;
                    int[] last = res.Count > 0 ? res[res.Count - 1] : null;
                    if (last != null && last[0] == row && last[2] == x0 - 1) last[2] = xs[k + 1] - 1;
                    else res.Add(new[] { row, x0, xs[k + 1] - 1 });
                }
            }
            return new HRegion(res);
        }

        public void GenRectangle1(double row1, double column1, double row2, double column2)
        {
            Runs = new List<int[]>();
            for (int r = (int)Math.Round(row1); r <= (int)Math.Round(row2); r++)
                Runs.Add(new[] { r, (int)Math.Round(column1), (int)Math.Round(column2) });
        }
        public void GenCircle(double row, double column, double radius)
        {
            Runs = new List<int[]>();
            for (int r = (int)Math.Ceiling(row - radius); r <= (int)Math.Floor(row + radius); r++)
            {
                double h = Math.Sqrt(Math.Max(0, radius * radius - (r - row) * (r - row)));
                int c1 = (int)Math.Ceiling(column - h), c2 = (int)Math.Floor(column + h);
                if (c1 <= c2) Runs.Add(new[] { r, c1, c2 });
            }
        }
        /// <summary>
        /// Both arguments are ignored and the whole region is copied; HALCON's CopyObj picks numObj
        /// objects starting at index, which for a single region with (1, -1) gives the same result.
        /// </summary>
        public HRegion CopyObj(int index, int numObj) { return new HRegion(Runs.ToList()); }
        public HRegion Union2(HRegion other) { return Combine(this, other, (x, y) => x || y); }
        public HRegion Difference(HRegion other) { return Combine(this, other, (x, y) => x && !y); }
        internal HRegion Intersection(HRegion other) { return Combine(this, other, (x, y) => x && y); }
        public int Area { get { return R.Sum(x => x[2] - x[1] + 1); } }
        internal IEnumerable<(int r, int c)> Pixels { get { return R.SelectMany(x => Enumerable.Range(x[1], x[2] - x[1] + 1).Select(c => (x[0], c))); } }

        /// <summary>A copy of the image with the region's pixels set to the value.</summary>
        public HImage PaintRegion(HImage image, double grayval, string type)
        {
            HImage res = image.Clone();
            foreach (var p in Intersection(res.Full).Pixels)
                foreach (double[] ch in res.Ch) ch[p.r * res.W + p.c] = HImage.Fit(res.Type, grayval);
            return res;
        }
    }

    public class HImage : HObject
    {
        internal int W, H;
        internal string Type;
        internal double[][] Ch;
        internal HRegion Domain;

        public HImage() { }
        public HImage(HObject image)
        {
            var o = image as HImage;
            if (o == null || !o.IsInitialized()) throw HTuple.Err(4056, "Image not initialized");
            Set(o.Type, o.W, o.H, o.Ch, o.Domain);
        }
        internal HImage(string type, int w, int h, double[][] ch, HRegion domain = null) { Set(type, w, h, ch, domain); }
        void Set(string type, int w, int h, double[][] ch, HRegion domain)
        {
            Type = type; W = w; H = h; Ch = ch;
            Domain = domain ?? Full;
        }
        public override bool IsInitialized() { return Ch != null; }
        internal HRegion Full { get { var r = new HRegion(); r.GenRectangle1(0, 0, H - 1, W - 1); return r; } }
        void Check() { if (!IsInitialized()) throw HTuple.Err(4056, "Image not initialized"); }

        internal static double Fit(string type, double v)
        {
            switch (type)
            {
                case "byte": return Math.Max(0, Math.Min(255, Math.Round(v)));
                case "uint2": return Math.Max(0, Math.Min(65535, Math.Round(v)));
                case "int2": return Math.Max(-32768, Math.Min(32767, Math.Round(v)));
                case "int4": return Math.Max(int.MinValue, Math.Min(int.MaxValue, Math.Round(v)));
                default: return v;
            }
        }
        HImage Map(string type, Func<double, double> f)
        {
            Check();
            return new HImage(type, W, H, Ch.Select(c => c.Select(v => Fit(type, f(v))).ToArray()).ToArray(), Domain);
        }

        public void GetImageSize(out int width, out int height) { Check(); width = W; height = H; }
        public string GetImageType() { Check(); return Type; }
        public int CountChannels() { Check(); return Ch.Length; }
        public HRegion GetDomain() { Check(); return Domain.CopyObj(1, -1); }
        public HImage FullDomain() { Check(); return new HImage(Type, W, H, Ch); }
        public HImage ReduceDomain(HRegion region) { Check(); return new HImage(Type, W, H, Ch, region.Intersection(Full)); }
        public HImage Clone() { Check(); return new HImage(Type, W, H, Ch.Select(c => (double[])c.Clone()).ToArray(), Domain); }

        public HRegion Threshold(double minGray, double maxGray)
        {
            Check();
            var inside = new HashSet<long>(Domain.Pixels.Select(p => (long)p.r * W + p.c));
            return HRegion.FromMask(W, H, (r, c) => inside.Contains((long)r * W + c) && Ch[0][r * W + c] >= minGray && Ch[0][r * W + c] <= maxGray);
        }

        /// <summary>Minimum, maximum and range over the region (an image counts by its domain) and the domain.</summary>
        public void MinMaxGray(HObject regions, double percent, out double min, out double max, out double range)
        {
            Check();
            HRegion region = regions is HImage img ? img.Domain : (HRegion)regions;
            double[] v = region.Intersection(Domain).Pixels.Select(p => Ch[0][p.r * W + p.c]).ToArray();
            if (v.Length == 0) { min = max = range = 0; return; }
            if (percent > 0) Array.Sort(v);
            else v = new[] { v.Min(), v.Max() };
            int cut = (int)(v.Length * percent / 100.0);
            min = v[Math.Min(cut, v.Length - 1)];
            max = v[Math.Max(v.Length - 1 - cut, 0)];
            range = max - min;
        }

        public HImage ScaleImage(double mult, double add) { return Map(Type, v => v * mult + add); }
        public HImage ConvertImageType(string newType) { return Map(newType, v => v); }
        public HImage LutTrans(HTuple lut)
        {
            double[] t = lut.Ds();
            return Map(Type, v => t[(int)Math.Max(0, Math.Min(t.Length - 1, v))]);
        }
        public HImage Compose3(HImage image2, HImage image3)
        {
            Check();
            return new HImage(Type, W, H, new[] { Ch[0], image2.Ch[0], image3.Ch[0] }, Domain);
        }
        public HImage AccessChannel(int channel)
        {
            Check();
            if (channel < 1 || channel > Ch.Length) throw HTuple.Err(3513, "Wrong channel number");
            return new HImage(Type, W, H, new[] { Ch[channel - 1] }, Domain);
        }
        public double GetGrayval(int row, int column)
        {
            Check();
            if (row < 0 || column < 0 || row >= H || column >= W) throw HTuple.Err(3040, "Coordinates outside the image");
            return Ch[0][row * W + column];
        }

        public void GenImageConst(string type, int width, int height)
        {
            Set(type, width, height, new[] { new double[width * height] }, null);
        }
        public void GenImageSurfaceFirstOrder(string type, double alpha, double beta, double gamma,
            double row, double col, int width, int height)
        {
            var c = new double[width * height];
            for (int r = 0; r < height; r++)
                for (int k = 0; k < width; k++) c[r * width + k] = Fit(type, alpha * (r - row) + beta * (k - col) + gamma);
            Set(type, width, height, new[] { c }, null);
        }

        /// <summary>
        /// Loads through System.Drawing, so only formats that Bitmap decodes are read and every
        /// result is byte: 8-bit indexed files give one channel and all others give three (red,
        /// green, blue) with alpha dropped. HALCON reads with its own decoders and keeps deeper
        /// samples, such as 16-bit TIFF as uint2.
        /// </summary>
        public void ReadImage(string fileName)
        {
            using (var bmp = new Bitmap(fileName))
            {
                int w = bmp.Width, h = bmp.Height;
                bool gray = bmp.PixelFormat == PixelFormat.Format8bppIndexed;
                var data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                var px = new int[w * h];
                for (int r = 0; r < h; r++)
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + r * data.Stride, px, r * w, w);
                bmp.UnlockBits(data);
                var ch = Enumerable.Range(0, gray ? 1 : 3).Select(k => px.Select(p => (double)((p >> (16 - 8 * k)) & 255)).ToArray()).ToArray();
                Set("byte", w, h, ch, null);
            }
        }

        /// <summary>Writes "bmp" (8-bit grey or 24-bit colour) or "tiff" (the image's own sample type).</summary>
        public void WriteImage(string format, int fillColor, string fileName)
        {
            // fillColor is ignored and every pixel is written, including those outside the domain,
            // where HALCON writes fillColor instead; only "bmp" and "tiff" are accepted here.
            Check();
            string ext = format == "tiff" ? ".tif" : "." + format;
            if (Path.GetExtension(fileName) == "") fileName += ext;
            using (var w = new BinaryWriter(File.Create(fileName)))
            {
                if (format == "bmp") WriteBmp(w);
                else if (format == "tiff") WriteTiff(w);
                else throw HTuple.Err(5580, "Image format not supported: " + format);
            }
        }
        void WriteBmp(BinaryWriter w)
        {
            bool gray = Ch.Length == 1;
            int stride = ((gray ? W : 3 * W) + 3) & ~3, palette = gray ? 1024 : 0;
            w.Write((short)0x4D42); w.Write(54 + palette + stride * H); w.Write(0); w.Write(54 + palette);
            w.Write(40); w.Write(W); w.Write(H); w.Write((short)1); w.Write((short)(gray ? 8 : 24));
            w.Write(0); w.Write(stride * H); w.Write(2835); w.Write(2835); w.Write(gray ? 256 : 0); w.Write(0);
            for (int i = 0; i < 256 && gray; i++) w.Write(i * 0x10101);
            for (int r = H - 1; r >= 0; r--)
            {
                var line = new byte[stride];
                for (int c = 0; c < W; c++)
                    for (int k = 0; k < Ch.Length; k++)
                        line[c * Ch.Length + Ch.Length - 1 - k] = (byte)Fit("byte", Ch[k][r * W + c]);
                w.Write(line);
            }
        }
        void WriteTiff(BinaryWriter w)
        {
            int bits = Type == "byte" ? 8 : Type == "real" || Type == "int4" ? 32 : 16;
            int format = Type == "real" ? 3 : Type == "int2" || Type == "int4" ? 2 : 1;
            int n = Ch.Length, bytes = W * H * n * bits / 8, ifd = 8 + bytes;
            w.Write((short)0x4949); w.Write((short)42); w.Write(ifd);
            for (int i = 0; i < W * H; i++)
                foreach (double[] c in Ch)
                {
                    if (Type == "real") w.Write((float)c[i]);
                    else if (bits == 32) w.Write((int)c[i]);
                    else if (bits == 16) w.Write((short)(int)c[i]);
                    else w.Write((byte)c[i]);
                }
            var tags = new[] { new[] { 256, 4, W }, new[] { 257, 4, H }, new[] { 258, 3, bits }, new[] { 259, 3, 1 },
                new[] { 262, 3, n == 3 ? 2 : 1 }, new[] { 273, 4, 8 }, new[] { 277, 3, n }, new[] { 278, 4, H },
                new[] { 279, 4, bytes }, new[] { 284, 3, 1 }, new[] { 339, 3, format } };
            w.Write((short)tags.Length);
            foreach (int[] t in tags)
            {
                w.Write((short)t[0]); w.Write((short)t[1]); w.Write(1);
                if (t[1] == 3) { w.Write((short)t[2]); w.Write((short)0); } else w.Write(t[2]);
            }
            w.Write(0);
        }

        /// <summary>The image as 32-bit ARGB pixels; grey images go through the table, non-byte grey
        /// values are first scaled from their min..max to 0..255. Pixels outside the domain stay clear.</summary>
        internal int[] ToArgb(int[] lut)
        {
            double min = 0, max = 255, range;
            if (Ch.Length == 1 && Type != "byte") MinMaxGray(Domain, 0, out min, out max, out range);
            double k = max > min ? 255 / (max - min) : 0;
            var px = new int[W * H];
            Func<double, int> g = v => (int)Math.Max(0, Math.Min(255, (v - min) * k));
            foreach (var p in Domain.Pixels)
            {
                int i = p.r * W + p.c;
                px[i] = Ch.Length >= 3 ? unchecked((int)0xFF000000) | g(Ch[0][i]) << 16 | g(Ch[1][i]) << 8 | g(Ch[2][i]) : lut[g(Ch[0][i])];
            }
            return px;
        }
    }

    /// <summary>Sub-pixel contours, each a list of (row, column) points.</summary>
    public class HXLDCont : HObject
    {
        internal List<double[][]> Contours = new List<double[][]>();

        public HXLDCont() { }
        internal HXLDCont(IEnumerable<double[][]> contours) { Contours.AddRange(contours); }

        public void GenCrossContourXld(double row, double column, double size, double angle)
        {
            Contours.Clear();
            double h = size / 2, s = Math.Sin(angle) * h, c = Math.Cos(angle) * h;
            Contours.Add(new[] { new[] { row - s, column - c }, new[] { row + s, column + c } });
            Contours.Add(new[] { new[] { row - c, column + s }, new[] { row + c, column - s } });
        }
    }
}

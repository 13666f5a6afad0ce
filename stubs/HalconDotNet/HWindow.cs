// Stand-in for HALCON's graphics window (HWindow, HSystem): not HALCON, a plain renderer. It keeps
// what was displayed since the last ClearWindow and paints it, with the current part, into the
// HWindowControl that owns it (see ../shared/HALCON-STANDIN.md).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace HalconDotNet
{
    public static class HSystem
    {
        internal static volatile bool Flush = true;
        public static void SetSystem(string name, string value)
        {
            // Only "flush_graphic" is kept, and every other parameter name is silently ignored,
            // unlike HALCON, which sets many system parameters this way.
            if (name == "flush_graphic") Flush = value == "true";
        }
    }

    public class HWindow : HHandle
    {
        class Item
        {
            public Bitmap Image;
            public int W, H;
            public List<int[]> Runs;
            public List<double[][]> Lines;
            public string Text;
            public Font Font;
            public double Row, Col;
            public Color Color;
            public float Width;
        }

        readonly HWindowControl control;
        readonly List<Item> items = new List<Item>();
        double r1 = 0, c1 = 0, r2 = 479, c2 = 639;
        Color color = Color.White, background = Color.Black;
        bool fill = true;
        float lineWidth = 1;
        int[] lut = Lut("default");
        Font font = new Font(FontFamily.GenericSansSerif, 14, GraphicsUnit.Pixel);
        double tRow, tCol;
        HTuple paint = "default", windowPose = new HTuple();
        internal double[] Shape;
        bool disposed, drawingLine;

        internal HWindow(HWindowControl control) { this.control = control; }

        void Changed()
        {
            if (!HSystem.Flush || control.IsDisposed) return;
            if (control.InvokeRequired) control.BeginInvoke(new Action(control.Invalidate));
            else control.Invalidate();
        }
        void Add(Item item)
        {
            item.Color = color; item.Width = lineWidth;
            lock (items) items.Add(item);
            Changed();
        }

        static int[] Lut(string name)
        {
            return Enumerable.Range(0, 256).Select(i =>
            {
                if (name == "default") return unchecked((int)0xFF000000) | i * 0x10101;
                double h = (255 - i) / 255.0 * 240 / 60;
                int x = (int)(255 * (1 - Math.Abs(h % 2 - 1)));
                int[] rgb = h < 1 ? new[] { 255, x, 0 } : h < 2 ? new[] { x, 255, 0 } : h < 3 ? new[] { 0, 255, x } : new[] { 0, x, 255 };
                return Color.FromArgb(rgb[0], rgb[1], rgb[2]).ToArgb();
            }).ToArray();
        }
        internal static Color ParseColor(string name)
        {
            if (name.StartsWith("#") && (name.Length == 7 || name.Length == 9))
            {
                int v = Convert.ToInt32(name.Substring(1, 6), 16);
                return Color.FromArgb(name.Length == 9 ? Convert.ToInt32(name.Substring(7), 16) : 255, Color.FromArgb(v));
            }
            Color c = Color.FromName(name.Replace(" ", ""));
            if (!c.IsKnownColor) throw HTuple.Err(5050, "Unknown color: " + name);
            return c;
        }

        public bool IsInitialized() { return !disposed; }
        /// <summary>
        /// Only marks the window as closed, unlike HALCON, which closes the graphics window and
        /// frees it.
        /// </summary>
        public override void Dispose() { disposed = true; }

        public void SetPart(int row1, int column1, int row2, int column2)
        {
            r1 = row1; c1 = column1; r2 = row2; c2 = column2;
            Changed();
        }
        public void GetPart(out int row1, out int column1, out int row2, out int column2)
        {
            row1 = (int)r1; column1 = (int)c1; row2 = (int)r2; column2 = (int)c2;
        }
        public void GetWindowExtents(out int row, out int column, out int width, out int height)
        {
            row = column = 0;
            width = control.ClientSize.Width; height = control.ClientSize.Height;
        }
        /// <summary>Window pixel to image coordinates with the current part.</summary>
        internal void ToImage(double x, double y, out double row, out double column)
        {
            Size s = control.ClientSize;
            row = r1 + y * (r2 - r1 + 1) / Math.Max(1, s.Height);
            column = c1 + x * (c2 - c1 + 1) / Math.Max(1, s.Width);
        }

        public void ClearWindow()
        {
            lock (items)
            {
                foreach (Item it in items) it.Image?.Dispose();
                items.Clear();
            }
            Changed();
        }
        public void SetWindowParam(string name, HTuple value)
        {
            // Only "background_color" takes effect, and any other parameter is ignored without
            // error, unlike HALCON, which supports many window parameters.
            if (name == "background_color") { background = ParseColor(value.S(0)); Changed(); }
        }
        public void SetColor(string colorName) { color = ParseColor(colorName); }
        /// <summary>
        /// Returns a fixed list, unlike HALCON, which queries the colors the window actually
        /// offers.
        /// </summary>
        public HTuple QueryColor() { return new HTuple(new[] { "black", "white", "red", "green", "blue", "cyan", "magenta", "yellow", "dim gray", "gray", "light gray" }.Select(s => (object)s)); }
        public void SetDraw(string mode) { fill = mode == "fill"; }
        public void SetLineWidth(double width) { lineWidth = (float)Math.Max(1, width); }
        /// <summary>
        /// Any name other than "rainbow" falls back to the grey scale here, unlike HALCON, which
        /// offers further lookup tables.
        /// </summary>
        public void SetLut(string name) { lut = Lut(name == "rainbow" ? name : "default"); }
        /// <summary>
        /// The mode is stored but has no effect on drawing here, unlike HALCON, where it changes
        /// how images are painted.
        /// </summary>
        public void SetPaint(HTuple mode) { paint = mode; }
        /// <summary>
        /// The pose is only recorded, and the displayed content does not move or rotate, unlike
        /// HALCON.
        /// </summary>
        public void UpdateWindowPose(double lastRow, double lastCol, double row, double column, HTuple mode) { windowPose = new HTuple(lastRow, lastCol, row, column).TupleConcat(mode); }
        public void SetFont(string name)
        {
            int dash = name.LastIndexOf('-');
            float size;
            if (dash > 0 && float.TryParse(name.Substring(dash + 1), out size)) name = name.Substring(0, dash);
            else size = font.Size;
            font = new Font(name.Trim('-'), Math.Max(1, size), GraphicsUnit.Pixel);
        }
        public void SetTposition(double row, double column) { tRow = row; tCol = column; }
        public void GetStringExtents(string text, out int ascent, out int descent, out int width, out int height)
        {
            FontFamily f = font.FontFamily;
            double em = font.Size / f.GetEmHeight(FontStyle.Regular);
            ascent = (int)Math.Ceiling(f.GetCellAscent(FontStyle.Regular) * em);
            descent = (int)Math.Ceiling(f.GetCellDescent(FontStyle.Regular) * em);
            using (var b = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(b))
                width = (int)Math.Ceiling(g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic).Width);
            height = ascent + descent;
        }
        public void WriteString(string text)
        {
            int a, d, w, h;
            GetStringExtents(text, out a, out d, out w, out h);
            Add(new Item { Text = text, Font = font, Row = tRow, Col = tCol });
            tCol += w * (c2 - c1 + 1) / Math.Max(1, control.ClientSize.Width);
        }

        public void DispObj(HObject obj)
        {
            if (obj is HImage i) DispImage(i);
            else if (obj is HRegion r) DispRegion(r);
            else if (obj is HXLDCont x) DispXld(x);
        }
        public void DispImage(HImage image)
        {
            var bmp = new Bitmap(image.W, image.H, PixelFormat.Format32bppArgb);
            var data = bmp.LockBits(new Rectangle(0, 0, image.W, image.H), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            int[] px = image.ToArgb(lut);
            for (int r = 0; r < image.H; r++)
                System.Runtime.InteropServices.Marshal.Copy(px, r * image.W, data.Scan0 + r * data.Stride, image.W);
            bmp.UnlockBits(data);
            if (image.Domain.Area == image.W * image.H)
                lock (items)
                {
                    // What lies wholly under an opaque image is painted over for good: drop it.
                    Func<double, double, bool> under = (r, c) => r >= 0 && c >= 0 && r < image.H && c < image.W;
                    foreach (Item it in items.Where(it => it.Text == null && (it.Image == null || (it.W <= image.W && it.H <= image.H))
                        && (it.Runs ?? new List<int[]>()).All(x => under(x[0], x[1]) && under(x[0], x[2]))
                        && (it.Lines ?? new List<double[][]>()).All(l => l.All(p => under(p[0], p[1])))).ToList())
                    {
                        it.Image?.Dispose();
                        items.Remove(it);
                    }
                }
            Add(new Item { Image = bmp, W = image.W, H = image.H });
        }
        public void DispColor(HImage image) { DispImage(image); }
        void DispRegion(HRegion region)
        {
            if (!region.IsInitialized()) return;
            List<int[]> runs = region.Runs;
            if (!fill)
            {
                // The margin: pixels with a 4-neighbour outside the region, as one-pixel runs.
                var set = new HashSet<(int, int)>(region.Pixels);
                runs = set.Where(p => !set.Contains((p.Item1 - 1, p.Item2)) || !set.Contains((p.Item1 + 1, p.Item2))
                    || !set.Contains((p.Item1, p.Item2 - 1)) || !set.Contains((p.Item1, p.Item2 + 1)))
                    .Select(p => new[] { p.Item1, p.Item2, p.Item2 }).ToList();
            }
            Add(new Item { Runs = runs });
        }
        public void DispXld(HXLDCont xld) { Add(new Item { Lines = xld.Contours.ToList() }); }
        public void DispLine(double row1, double column1, double row2, double column2)
        {
            Add(new Item { Lines = new List<double[][]> { new[] { new[] { row1, column1 }, new[] { row2, column2 } } } });
        }

        internal void Render(Graphics g, Size size)
        {
            g.Clear(background);
            float sx = (float)(size.Width / (c2 - c1 + 1)), sy = (float)(size.Height / (r2 - r1 + 1));
            Func<double, float> X = c => (float)((c - c1) * sx), Y = r => (float)((r - r1) * sy);
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            g.PixelOffsetMode = PixelOffsetMode.Half;
            Item[] all;
            lock (items) all = items.ToArray();
            foreach (Item it in all)
            {
                using (var brush = new SolidBrush(it.Color))
                using (var pen = new Pen(it.Color, it.Width))
                {
                    if (it.Image != null) g.DrawImage(it.Image, new RectangleF(X(0), Y(0), it.W * sx, it.H * sy));
                    foreach (int[] run in it.Runs ?? new List<int[]>())
                        g.FillRectangle(brush, X(run[1]), Y(run[0]), (run[2] - run[1] + 1) * sx, sy);
                    foreach (double[][] line in it.Lines ?? new List<double[][]>())
                    {
                        PointF[] pts = line.Select(p => new PointF(X(p[1]), Y(p[0]))).ToArray();
                        if (pts.Length == 1) g.FillRectangle(brush, pts[0].X - it.Width / 2, pts[0].Y - it.Width / 2, it.Width, it.Width);
                        else g.DrawLines(pen, pts);
                    }
                    if (it.Text != null) g.DrawString(it.Text, it.Font, brush, X(it.Col), Y(it.Row), StringFormat.GenericTypographic);
                }
            }
            double[] s = Shape;
            if (s != null)
                using (var pen = new Pen(color, lineWidth))
                {
                    if (drawingLine) g.DrawLine(pen, X(s[1]), Y(s[0]), X(s[3]), Y(s[2]));
                    else g.DrawRectangle(pen, X(Math.Min(s[1], s[3])), Y(Math.Min(s[0], s[2])), (float)Math.Abs(s[3] - s[1]) * sx, (float)Math.Abs(s[2] - s[0]) * sy);
                }
        }

        /// <summary>Writes what the window shows as a PNG file.</summary>
        public void DumpWindow(string device, string fileName)
        {
            Size s = control.ClientSize;
            using (var bmp = new Bitmap(Math.Max(1, s.Width), Math.Max(1, s.Height)))
            {
                using (var g = Graphics.FromImage(bmp)) Render(g, s);
                // The device argument is ignored and a PNG is always written, unlike HALCON, where
                // the device chooses the file format.
                if (!System.IO.Path.HasExtension(fileName)) fileName += ".png";
                bmp.Save(fileName, ImageFormat.Png);
            }
        }

        /// <summary>The pointer in image coordinates and its buttons (1 left, 2 middle, 4 right,
        /// 8 Shift, 16 Ctrl); throws when it is outside the window.</summary>
        public void GetMpositionSubPix(out double row, out double column, out int button)
        {
            if (!control.InvokeRequired) Application.DoEvents();
            if (disposed || control.IsDisposed) throw HTuple.Err(5100, "Window is closed");
            if (!control.PointerInside) throw HTuple.Err(2454, "Mouse pointer is not inside the window");
            ToImage(control.PointerX, control.PointerY, out row, out column);
            // A press since the last query counts, so a quick click is not missed between two queries.
            button = control.PointerButtons | control.Pressed;
            control.Pressed = 0;
        }

        // Drawing: a left drag sets the shape, a right click ends it.
        double[] Draw(double[] start, bool line)
        {
            drawingLine = line;
            Shape = start;
            control.Drawing = true;
            Changed();
            while (control.Drawing && !control.IsDisposed)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            double[] s = Shape ?? new double[4];
            Shape = null;
            Changed();
            if (control.Drawing) throw HTuple.Err(5100, "Window closed while drawing");
            return line ? s : new[] { Math.Min(s[0], s[2]), Math.Min(s[1], s[3]), Math.Max(s[0], s[2]), Math.Max(s[1], s[3]) };
        }
        public void DrawRectangle1(out double row1, out double column1, out double row2, out double column2)
        {
            DrawRectangle1Mod(0, 0, 0, 0, out row1, out column1, out row2, out column2);
        }
        public void DrawRectangle1Mod(double row1In, double column1In, double row2In, double column2In,
            out double row1, out double column1, out double row2, out double column2)
        {
            double[] s = Draw(new[] { row1In, column1In, row2In, column2In }, false);
            row1 = s[0]; column1 = s[1]; row2 = s[2]; column2 = s[3];
        }
        public void DrawLine(out double row1, out double column1, out double row2, out double column2)
        {
            double[] s = Draw(new double[4], true);
            row1 = s[0]; column1 = s[1]; row2 = s[2]; column2 = s[3];
        }
    }
}

/*
 * Tests HWindow_Final through Ui.Run: image fitting and zoom, false-colour depth display, the
 * status bar, wheel zoom and drag panning, double clicks and menu items. It also covers saving,
 * point-cloud export, draw and brush tools, overlays, the 3D viewer and label properties. Input
 * goes to hWindowControl as synthetic mouse events or raw window messages. Results are read back
 * from the window's image part, from screenshots taken by Ui.Shot and from files written to fresh
 * temporary folders. Blocking calls such as draws, save dialogs and the viewer are passed to
 * Ui.During, followed by the input steps meant to run while they wait.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DraviNor.Halcon.Control;
using HalconDotNet;
using Xunit;
using ZalbetoAvision;

namespace ALRINO.VisionWindow.Tests
{
    public class HWindowFinalTests
    {
        /// <summary>
        /// Reads the part of the image the window currently shows, as top row, left column, bottom
        /// row and right column.
        /// </summary>
        static void Part(HWindow_Final w, out int r1, out int c1, out int r2, out int c2) { w.hv_window.GetPart(out r1, out c1, out r2, out c2); }

        [Fact]
        public void ImageIsShownFittedAndRefitAfterZoom()
        {
            Ui.Run(w =>
            {
                int r1, c1, r2, c2;
                w.Image = Ui.Ramp(200, 100);
                Part(w, out r1, out c1, out r2, out c2);
                Size s = w.hWindowControl.WindowSize;
                // The fitted part must hold the whole 200 by 100 image and fit it exactly along
                // one axis. It pads only the other axis, so its aspect ratio matches the window's
                // to one decimal place.
                Assert.True(r1 <= 0 && c1 <= 0 && r2 >= 99 && c2 >= 199);
                Assert.True((r1 == 0 && r2 == 99) || (c1 == 0 && c2 == 199));
                Assert.Equal((double)s.Width / s.Height, (c2 - c1 + 1.0) / (r2 - r1 + 1), 1);
                // The ramp's grey value equals its column, so the window's centre, near column
                // 100, must read about 100.
                Color mid = Ui.Shot(w).GetPixel(s.Width / 2, s.Height / 2);
                Assert.InRange(mid.R, 95, 105);

                // Zooms to a small part first, so the fit item has to restore exactly the part
                // found above.
                w.hv_window.SetPart(10, 10, 20, 20);
                Ui.Get<ToolStripMenuItem>(w, "fit_strip").PerformClick();
                int f1, f2, f3, f4;
                Part(w, out f1, out f2, out f3, out f4);
                Assert.Equal(new[] { r1, c1, r2, c2 }, new[] { f1, f2, f3, f4 });

                // A plain HImage passed to HobjectToHimage is shown as it is.
                var plain = Ui.Ramp(50, 40);
                w.HobjectToHimage(plain);
                // The size label gives width then height.
                Assert.Equal("50*40", Ui.Get<string>(w, "str_imgSize"));
            });
        }

        [Fact]
        public void DepthImageIsShownInFalseColourWithinSminSmax()
        {
            Ui.Run(w =>
            {
                // Values run as the column minus 20, giving -20 at column 0 up to 3 at column 23.
                // S_min keeps columns 15 to 23, which is 9 columns of 10 rows.
                var depth = new HImageEX { Format = Format.tiff, S_min = -5, S_max = 5 };
                depth.GenImageSurfaceFirstOrder("real", 0, 1, -20, 0, 0, 24, 10); // -20 .. 3
                w.HobjectToHimage(depth);
                HImage shown = w.DeepValueImage(w.Image);
                Assert.Equal(3, shown.CountChannels());
                Assert.Equal(9 * 10, shown.GetDomain().Area); // only -5 .. 3 kept
                Func<int, double[]> rgb = col => Enumerable.Range(1, 3).Select(k => shown.AccessChannel(k).GetGrayval(0, col)).ToArray();
                // The colours span the values kept, not S_max. The lowest, -5 at column 15, is the
                // table's first entry (blue), and the highest, 3 at column 23, is its last entry
                // (255, 3, 0).
                Assert.Equal(new double[] { 0, 0, 255 }, rgb(15));
                Assert.Equal(new double[] { 255, 3, 0 }, rgb(23));
                Bitmap b = Ui.Shot(w);
                Assert.True(Ui.Count(b, Color.FromArgb(255, 3, 0)) > 0);

                // A default HImageEX is shown as it is: grey.
                var plain = new HImageEX();
                plain.GenImageSurfaceFirstOrder("byte", 0, 1, 0, 0, 0, 24, 10);
                w.HobjectToHimage(plain);
                // A byte HImageEX with default settings gets no false colour, so the table's top
                // colour must not appear.
                Assert.Equal(0, Ui.Count(Ui.Shot(w), Color.FromArgb(255, 3, 0)));
            });
        }

        [Fact]
        public void GenMyLutRampsFromBlueToRed()
        {
            Ui.Run(w =>
            {
                HTuple r, g, b;
                w.GenMyLut(out r, out g, out b);
                // The table has 256 entries, running from blue at index 0 through (0, 251, 255) at
                // index 63 to (255, 3, 0) at index 255.
                Assert.Equal(256, r.TupleLength());
                Assert.Equal(new[] { 0, 0, 255 }, new[] { (int)r[0], (int)g[0], (int)b[0] });
                Assert.Equal(new[] { 0, 251, 255 }, new[] { (int)r[63], (int)g[63], (int)b[63] });
                Assert.Equal(new[] { 255, 3, 0 }, new[] { (int)r[255], (int)g[255], (int)b[255] });
            });
        }

        [Fact]
        public void StatusBarShowsSizePositionAndValue()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                Size s = c.WindowSize;
                double row, col;
                w.Image = Ui.Ramp(200, 100);
                // The 400 ms wait leaves time for the status label to update after the move.
                Ui.Mouse(c, "MouseMove", MouseButtons.None, s.Width / 2, s.Height / 2);
                Ui.Wait(400);
                Ui.ToImage(w, s.Width / 2, s.Height / 2, out row, out col);
                string text = Ui.Get<Label>(w, "m_CtrlHStatusLabelCtrl").Text;
                Assert.Contains("200*100", text);
                Assert.Contains(string.Format("ROW: {0:0000.0}, COLUMN: {1:0000.0}", row, col), text);
                // On the ramp the grey value is the column, so the value shown is the column cut
                // to an integer, with three decimals.
                Assert.Contains(string.Format("Val: {0:000.000}", (int)col), text);

                // A colour image shows its three channels.
                HImage ramp = Ui.Ramp(200, 100);
                // ScaleImage(0, 7) and ScaleImage(0, 9) give flat channels of 7 and 9. The pointer
                // moves one pixel so that the label has a new position to show.
                w.Image = ramp.Compose3(ramp.ScaleImage(0, 7), ramp.ScaleImage(0, 9));
                Ui.Mouse(c, "MouseMove", MouseButtons.None, s.Width / 2 + 1, s.Height / 2);
                Ui.Wait(400);
                Ui.ToImage(w, s.Width / 2 + 1, s.Height / 2, out row, out col);
                Assert.Contains(string.Format("Val: ({0:000.000}, 007.000, 009.000)", (int)col), Ui.Get<Label>(w, "m_CtrlHStatusLabelCtrl").Text);
            });
        }

        [Fact]
        public void WheelZoomsAroundPointerAndLeftDragPans()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                int repaints = 0, r1, c1, r2, c2, z1, z2, z3, z4;
                double row, col;
                w.RePaint += () => repaints++;
                w.Image = Ui.Ramp(200, 100);
                Part(w, out r1, out c1, out r2, out c2);
                Ui.Mouse(c, "MouseMove", MouseButtons.None, 100, 60);
                Ui.ToImage(w, 100, 60, out row, out col);
                // A wheel step of +120 zooms in, moving each edge 10% of its distance toward the
                // pointer's image point. For example, with a top row of -50 and the pointer at row
                // 30, the new top is (int)(-50 + 80 * 0.1) = -42.
                Ui.Mouse(c, "MouseWheel", MouseButtons.None, 100, 60, 0, 120);
                Part(w, out z1, out z2, out z3, out z4);
                Assert.Equal((int)(r1 + (row - r1) * 0.1), z1);
                Assert.Equal((int)(r2 - (r2 - row) * 0.1), z3);
                Assert.Equal((int)(c1 + (col - c1) * 0.1), z2);
                // One wheel step causes exactly one RePaint.
                Assert.Equal(1, repaints);
                Ui.Mouse(c, "MouseWheel", MouseButtons.None, 100, 60, 0, -120);
                Part(w, out r1, out c1, out r2, out c2);
                // The opposite step zooms out again, so the part grows taller than the zoomed one.
                Assert.True(r2 - r1 > z3 - z1);

                // Left drag: the image follows the pointer.
                Ui.Mouse(c, "MouseDown", MouseButtons.Left, 100, 60);
                Ui.Mouse(c, "MouseMove", MouseButtons.Left, 160, 60);
                Ui.Mouse(c, "MouseUp", MouseButtons.Left, 160, 60);
                Part(w, out z1, out z2, out z3, out z4);
                Assert.Equal(r1, z1);
                // Dragging 60 pixels right moves the shown part left by more than 10 columns and
                // leaves its rows alone.
                Assert.True(z2 < c1 - 10);

                // No panning while drawing or when editing is off.
                foreach (Action<bool> mode in new Action<bool>[] { v => w.DrawModel = v, v => w.EditModel = !v })
                {
                    mode(true);
                    Ui.Mouse(c, "MouseDown", MouseButtons.Left, 100, 60);
                    Ui.Mouse(c, "MouseMove", MouseButtons.Left, 160, 60);
                    Ui.Mouse(c, "MouseUp", MouseButtons.Left, 160, 60);
                    Part(w, out r1, out c1, out r2, out c2);
                    Assert.Equal(z2, c1);
                    mode(false);
                }
            });
        }

        [Fact]
        public void DoubleClickReportsCentreRelativePosition()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                double[] got = null;
                double row, col;
                w.HDoubleclick += (r, cl, rr, cc) => got = new[] { r, cl, rr, cc };
                w.Image = Ui.Ramp(200, 100);
                Ui.Get<ToolStripMenuItem>(w, "barVisible_strip").Checked = true;
                // The status bar is toggled on and then off, so it ends hidden.
                Ui.Get<ToolStripMenuItem>(w, "barVisible_strip").Checked = false;
                Ui.Mouse(c, "MouseMove", MouseButtons.None, 120, 70);
                // A press with a click count of 2 counts as a double click.
                Ui.Mouse(c, "MouseDown", MouseButtons.Left, 120, 70, 2);
                Ui.ToImage(w, 120, 70, out row, out col);
                // The handler gets the image position and its offset from the image centre, which
                // for a 200 by 100 image is row 50, column 100.
                Assert.Equal(new[] { row, col, row - 50, col - 100 }, got);
            });
        }

        [Fact]
        public void MenuTogglesCrossAndBackgroundAndClears()
        {
            Ui.Run(w =>
            {
                Color green = Color.FromArgb(0, 128, 0);
                // ScaleImage(0, 50) gives a flat grey of 50, so any green pixels can only come
                // from the cross.
                w.Image = Ui.Ramp(200, 100).ScaleImage(0, 50);
                var cross = Ui.Get<ToolStripMenuItem>(w, "ShowCross_strip");
                cross.PerformClick();
                Assert.True(Ui.Count(Ui.Shot(w), green) > 50);
                cross.PerformClick();
                Assert.Equal(0, Ui.Count(Ui.Shot(w), green));

                // The default background at the window corner is (40, 40, 40), and the WindowColor
                // item turns it black.
                Assert.Equal(Color.FromArgb(40, 40, 40).ToArgb(), Ui.Shot(w).GetPixel(2, 2).ToArgb());
                Ui.Get<ToolStripMenuItem>(w, "WindowColor").PerformClick();
                Assert.Equal(Color.Black.ToArgb(), Ui.Shot(w).GetPixel(2, 2).ToArgb());

                Ui.Get<ToolStripMenuItem>(w, "WindowClear").PerformClick();
                Bitmap b = Ui.Shot(w);
                // Clearing blanks every pixel of the window and disables the fit item.
                Assert.Equal(b.Width * b.Height, Ui.Count(b, Color.Black));
                Assert.False(Ui.Get<ToolStripMenuItem>(w, "fit_strip").Enabled);
            });
        }

        [Fact]
        public void SaveMenuWritesOriginalImageAndWindowDump()
        {
            Ui.Run(w =>
            {
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(dir);
                // Clicks the menu item inside Ui.During. The last step answers the save dialog
                // with a file in the temporary folder.
                Action<string, string> save = (item, file) => Ui.During(() => Ui.Get<ToolStripMenuItem>(w, item).PerformClick(),
                    () => { }, () => { }, () => Ui.AnswerSave(Path.Combine(dir, file)));
                w.Image = Ui.Ramp(30, 20);
                save("saveImg_strip", "a.bmp");
                var back = new HImage();
                back.ReadImage(Path.Combine(dir, "a.bmp"));
                Assert.Equal(1, back.CountChannels());
                // The pixel at row 5, column 17 still equals its column after the BMP round trip.
                Assert.Equal(17, back.GetGrayval(5, 17));

                save("saveWindow_strip", "win.png");
                using (var png = new Bitmap(Path.Combine(dir, "win.png")))
                    Assert.Equal(w.hWindowControl.WindowSize, png.Size);

                // Non-byte images are written as TIFF (32-bit float samples) or as a PLY point cloud.
                var depth = new HImageEX { ScaleZ = 10 };
                depth.GenImageSurfaceFirstOrder("real", 0, 10, 0, 0, 0, 30, 20);
                w.HobjectToHimage(depth);
                save("saveImg_strip", "d.tiff");
                byte[] tiff = File.ReadAllBytes(Path.Combine(dir, "d.tiff"));
                // The file starts with a little-endian TIFF header, "II" followed by 42.
                Assert.Equal(new byte[] { 0x49, 0x49, 42, 0 }, tiff.Take(4));
                // Each value is 10 times the column. Samples start right after the 8-byte header,
                // row by row over 30 columns, so row 5, column 17 holds 170 at offset 8 + 4 * (5 *
                // 30 + 17).
                Assert.Equal(170f, BitConverter.ToSingle(tiff, 8 + 4 * (5 * 30 + 17)));
                save("saveImg_strip", "d.ply");
                string header;
                // Column 0, at the minimum, is dropped, which leaves 20 rows of 29 columns with
                // three floats each.
                Assert.Equal(3 * 20 * 29, Vertices(Path.Combine(dir, "d.ply"), out header).Length);
            });
        }

        /// <summary>
        /// Finds the end of the ASCII header (the marker "end_header\n" is 11 characters long) and
        /// reads N from the "element vertex N" line. It then reads 3N four-byte floats starting
        /// just after the header, taking each vertex as x, y and z only.
        /// </summary>
        static float[] Vertices(string file, out string header)
        {
            byte[] data = File.ReadAllBytes(file);
            int end = Encoding.ASCII.GetString(data).IndexOf("end_header\n") + 11;
            header = Encoding.ASCII.GetString(data, 0, end);
            int n = int.Parse(header.Split('\n').First(l => l.StartsWith("element vertex")).Split(' ')[2]);
            return Enumerable.Range(0, 3 * n).Select(i => BitConverter.ToSingle(data, end + 4 * i)).ToArray();
        }

        [Fact]
        public void DepthToPointWritesPointCloudAndMesh()
        {
            Ui.Run(w =>
            {
                var depth = new HImageEX { Format = Format.tiff, ScaleX = 0.5, ScaleY = 0.25, ScaleZ = 10, S_min = -100, S_max = 100 };
                // Values are row + 2 * column over 4 rows and 5 columns. The cells (0,0), (1,0),
                // (2,0) and (0,1) hold 0, 1, 2 and 2, so they fall within 2 of the minimum and are
                // dropped, which leaves 16 points.
                depth.GenImageSurfaceFirstOrder("real", 1, 2, 0, 0, 0, 5, 4); // row + 2 * column, 0 .. 11
                w.HobjectToHimage(depth);
                string file = Path.GetTempFileName(), header;
                w.DepthTOPoint(w.Image, file);
                float[] v = Vertices(file, out header);
                // Values within 2 of the minimum are dropped; z is scaled by ScaleZ.
                var expected = from r in Enumerable.Range(0, 4) from c in Enumerable.Range(0, 5) where r + 2 * c > 2
                               select new[] { 0.5f * r, 0.25f * c, 10f * (r + 2 * c) };
                Assert.Equal(expected.SelectMany(p => p), v);

                // The 3D menu item writes a mesh to its fixed path (relative here, as Mono sees it).
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                // The menu item writes under the path C:/PointCloudData. Mono treats that as
                // relative, so the working directory is pointed at the temporary folder for the
                // call and restored afterwards even if the call throws.
                Directory.CreateDirectory(Path.Combine(dir, "C:", "PointCloudData"));
                string cwd = Environment.CurrentDirectory;
                Environment.CurrentDirectory = dir;
                try { w.DepthTOPoint(depth); }
                finally { Environment.CurrentDirectory = cwd; }
                string mesh = Directory.GetFiles(dir, "*.ply", SearchOption.AllDirectories).Single();
                Vertices(mesh, out header);
                // The mesh has 16 vertices, the same count as the points kept above.
                Assert.Contains("element vertex 16", header);
                Assert.Contains("element face 16", header);
            });
        }

        [Fact]
        public void ScaleImageRangeMapsToByteRange()
        {
            var img = new HImage();
            // Values are 90000 + 2000 * column, for columns 0 to 6.
            img.GenImageSurfaceFirstOrder("real", 0, 2000, 90000, 0, 0, 7, 1); // 90000 .. 102000
            HImage res = HWindow_Final.ScaleImageRange(img, 92000, 100000);
            // The range 92000 to 100000 maps onto 0 to 255. Column 3, at 96000, gives (96000 -
            // 92000) / 8000 * 255 = 127.5. Column 0 lies below the range and clips to 0, and
            // column 6, at 102000, lies above it and clips to 255.
            Assert.Equal(127.5, res.GetGrayval(0, 3), 6);
            Assert.Equal(0, res.GetGrayval(0, 0));
            Assert.Equal(255, res.GetGrayval(0, 6));
            // An empty range, and an image with three channels, come back as the very same object.
            Assert.Same(img, HWindow_Final.ScaleImageRange(img, 5, 5));
            HImage rgb = img.Compose3(img, img);
            Assert.Same(rgb, HWindow_Final.ScaleImageRange(rgb, 92000, 100000));
        }

        [Fact]
        public void DrawRectangleAndLineReturnTheDraggedShape()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                var menu = Ui.Get<ContextMenuStrip>(w, "hv_MenuStrip");
                double a = 0, b = 0, d = 0, e = 0, r1, c1, r2, c2;
                // The right click that ends a draw is taken whole: its release, after the draw has
                // returned and the menu is back, opens no menu.
                Action release = () =>
                {
                    Ui.Wait(150);
                    Ui.Message(c, 0x205, 50, 40);
                    Ui.Wait(100);
                    Assert.False(menu.Visible);
                };
                w.Image = Ui.Ramp(200, 100);
                Ui.During(() => w.DrawRectangle1("red", out a, out b, out d, out e),
                    () => Ui.Mouse(c, "MouseDown", MouseButtons.Left, 150, 120),
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.Left, 50, 40),
                    () => Ui.Mouse(c, "MouseUp", MouseButtons.Left, 50, 40),
                    () => Ui.Message(c, 0x204, 50, 40));
                release();
                Ui.ToImage(w, 50, 40, out r1, out c1);
                Ui.ToImage(w, 150, 120, out r2, out c2);
                // The dragged rectangle comes back ordered: the top-left corner is the drag's end
                // at (50, 40), and the bottom-right is its start.
                Assert.Equal(new[] { r1, c1, r2, c2 }, new[] { a, b, d, e });

                Ui.During(() => w.DrawRectangle1Mod("red", 5, 6, 7, 8, out a, out b, out d, out e),
                    () => Ui.Message(c, 0x204, 50, 40));
                release();
                // Ended at once, the modify draw returns the rectangle it was given.
                Assert.Equal(new double[] { 5, 6, 7, 8 }, new[] { a, b, d, e });

                Ui.During(() => w.DrawLine("blue", out a, out b, out d, out e),
                    () => Ui.Mouse(c, "MouseDown", MouseButtons.Left, 150, 120),
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.Left, 50, 40),
                    () => Ui.Message(c, 0x204, 50, 40));
                release();
                // A line keeps its direction: first the press point, then the point where the draw
                // ended.
                Assert.Equal(new[] { r2, c2, r1, c1 }, new[] { a, b, d, e });

                // A right click while no draw runs opens the menu.
                Ui.Message(c, 0x204, 50, 40);
                Ui.Wait(150);
                Ui.Message(c, 0x205, 50, 40);
                Ui.Wait(100);
                Assert.True(menu.Visible);
                menu.Close();
            });
        }

        [Fact]
        public void BrushAddsAndSubtractsUntilDrawEnds()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                w.Image = Ui.Ramp(200, 100);
                // Paints from start with the given mouse steps until hv_Draw is cleared.
                Func<HRegion, Action[], HRegion> stroke = (start, steps) =>
                {
                    HRegion res = null;
                    w.hv_Draw = true;
                    Ui.During(() => res = w.SetROI(start), steps.Concat(new Action[] { () => w.hv_Draw = false }).ToArray());
                    return res;
                };
                Action[] drag = {
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.None, 100, 60),
                    () => Ui.Mouse(c, "MouseDown", MouseButtons.Left, 100, 60),
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.Left, 130, 60),
                    () => Ui.Mouse(c, "MouseUp", MouseButtons.Left, 130, 60) };
                HRegion added = stroke(new HRegion(), drag);
                Assert.True(added.Area > 20);
                // drawMode 1 subtracts, so the same stroke over the region it added leaves it
                // empty.
                w.drawMode = 1;
                Assert.Equal(0, stroke(added, drag).Area);

                // A single click keeps its dab where it was while the brush moves on.
                HRegion at = new HRegion();
                double row, col;
                w.drawMode = 0;
                HRegion dab = stroke(new HRegion(), new Action[] {
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.None, 100, 60),
                    () => { Ui.Mouse(c, "MouseDown", MouseButtons.Left, 100, 60); Ui.Mouse(c, "MouseUp", MouseButtons.Left, 100, 60); },
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.None, 300, 60) });
                Ui.ToImage(w, 100, 60, out row, out col);
                at.GenCircle(row, col, 10);
                Assert.True(dab.Area > 0);
                // The dab lies entirely within a circle of radius 10 at the click, so the later
                // move to x 300 adds nothing.
                Assert.Equal(0, dab.Difference(at).Area);
            });
        }

        [Fact]
        public void OverlaysAndTextAreDrawnOverTheImage()
        {
            Ui.Run(w =>
            {
                // The flat grey of 50 has none of these colours, so each one counted comes from an
                // overlay or text. Green (0, 128, 0) is the default overlay colour.
                Color red = Color.FromArgb(255, 0, 0), blue = Color.FromArgb(0, 0, 255), green = Color.FromArgb(0, 128, 0);
                w.Image = Ui.Ramp(200, 100).ScaleImage(0, 50);
                HRegion box = new HRegion(), other = new HRegion();
                box.GenRectangle1(10, 10, 30, 60);
                other.GenRectangle1(50, 100, 70, 150);
                w.DispObj(box, "red");
                w.DispObj(other); // the default colour
                Bitmap b = Ui.Shot(w);
                Assert.True(Ui.Count(b, red) > 100);
                Assert.True(Ui.Count(b, green) > 100);

                // Setting a new image removes the overlays drawn on the last one.
                w.Image = Ui.Ramp(200, 100).ScaleImage(0, 50); // overlays of the last image go
                Assert.Equal(0, Ui.Count(Ui.Shot(w), green));

                w.ShowString(20, 20, "red", 16, "Arial", "Hello", "window");
                w.Dispstr(30, 30, "blue", 16, "Arial", "Hi", "image");
                b = Ui.Shot(w);
                Assert.True(Ui.Count(b, red) > 10);
                Assert.True(Ui.Count(b, blue) > 5);
                // Text given no coordinate system is drawn as well.
                w.Dispstr(60, 60, "green", 16, "Arial", "Hi");
                Assert.True(Ui.Count(Ui.Shot(w), green) > 5);
            });
        }

        [Fact]
        public void Visualize3dTurnsModelUntilContinue()
        {
            Ui.Run(w =>
            {
                var c = w.hWindowControl;
                Size s = c.WindowSize;
                // x is the column times 0.01, y the row times 0.01 and z a flat 1, which makes a
                // 20 by 20 plane of points.
                HImage x = Ui.Ramp(20, 20, "real").ScaleImage(0.01, 0), y = new HImage(), z = new HImage();
                y.GenImageSurfaceFirstOrder("real", 0.01, 0, 0, 0, 0, 20, 20);
                z.GenImageSurfaceFirstOrder("real", 0, 0, 1, 0, 0, 20, 20);
                var model = new HObjectModel3D();
                model.XyzToObjectModel3d(x, y, z);
                HTuple pose = null;
                Bitmap during = null;
                int cx = s.Width / 2, cy = s.Height / 2;
                w.Image = Ui.Ramp(200, 100);
                // The viewer blocks until Continue is clicked. The steps drag the pointer 40
                // pixels right across the centre, take a screenshot and then click near the
                // bottom-right corner.
                Ui.During(() => w.Visualize3d(new HTuple(model), new HTuple(), new HTuple(), new HTuple(), new HTuple(),
                        "Title", new HTuple(), "Info", out pose),
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.None, cx, cy),
                    () => Ui.Mouse(c, "MouseDown", MouseButtons.Left, cx, cy),
                    () => Ui.Mouse(c, "MouseMove", MouseButtons.Left, cx + 40, cy),
                    () => Ui.Mouse(c, "MouseUp", MouseButtons.Left, cx + 40, cy),
                    () => during = Ui.Shot(w),
                    () =>
                    {
                        // A quick click on Continue ends the viewer.
                        Ui.Mouse(c, "MouseMove", MouseButtons.None, s.Width - 20, s.Height - 20);
                        Ui.Mouse(c, "MouseDown", MouseButtons.Left, s.Width - 20, s.Height - 20);
                        Ui.Mouse(c, "MouseUp", MouseButtons.Left, s.Width - 20, s.Height - 20);
                    });
                // During the viewer the model is drawn in green on a (230, 230, 230) background,
                // whose corner pixel shows that the drag turned the model rather than panning the
                // image.
                Assert.True(Ui.Count(during, Color.FromArgb(0, 128, 0)) > 100);
                Assert.Equal(Color.FromArgb(230, 230, 230).ToArgb(), during.GetPixel(2, 2).ToArgb()); // the drag did not pan
                // The pose has 7 entries. Entry 4, the turn about the vertical axis, drops below
                // -5, and entry 2, the distance along z, stays positive.
                Assert.Equal(7, pose.TupleLength());
                // Turned about the vertical axis so that the front follows the pointer; the centre stays in front.
                Assert.True((double)pose[4] < -5);
                Assert.True((double)pose[2] > 0);
            });
        }

        [Fact]
        public void LabelTextVisibilityAndMouseShield()
        {
            Ui.Run(w =>
            {
                string changed = null;
                w.TextStrChanged += t => changed = t;
                w.DefaultText = "default";
                w.TextStr = "abc";
                Assert.Equal("abc", w.Imageid.Text);
                Assert.Equal("abc", changed);
                w.TextStr = string.Empty;
                // An empty TextStr shows DefaultText on the label but keeps TextStr itself empty.
                Assert.Equal("default", w.Imageid.Text);
                Assert.Equal(string.Empty, w.TextStr);
                w.ControlVision = IsVision.vision;
                Assert.True(w.Imageid.Visible);
                w.ControlVision = IsVision.unvision;
                Assert.False(w.Imageid.Visible);

                w.ShieldMouseEvent();
                // Shielding removes the context menu from the control, and reloading puts it back.
                Assert.Null(w.mCtrl_HWindow.ContextMenuStrip);
                w.ReloadMouseEvent();
                Assert.NotNull(w.mCtrl_HWindow.ContextMenuStrip);

                w.i3DMaxvalue = 90000;
                w.i3DMinvalue = 80000;
                // i3DMaxvalue sets the upper bar's Value, while i3DMinvalue sets the lower bar's
                // Minimum.
                Assert.Equal(90000, Ui.Get<TrackBar>(w, "trackBar_limitUp").Value);
                Assert.Equal(80000, Ui.Get<TrackBar>(w, "trackBar_limitDown").Minimum);
            });
        }
    }
}

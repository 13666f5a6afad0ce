/*
 * Runs all window tests on one background STA thread whose message loop starts on first use of Ui,
 * and Run marshals each test onto it with Invoke, so the form, the control and the test code share
 * that thread. Helpers drive the control by calling its protected mouse and message methods
 * through reflection, pump messages while waiting, and play timed steps while a modal call blocks.
 * Exceptions thrown by a test are caught on the UI thread and rethrown on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using DraviNor.Halcon.Control;
using HalconDotNet;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ALRINO.VisionWindow.Tests
{
    /// <summary>Runs each test on one UI thread with an HWindow_Final in a shown Form, and plays mouse input.</summary>
    static class Ui
    {
        static readonly Control pump = Start();

        static Control Start()
        {
            Control c = null;
            var ready = new ManualResetEvent(false);
            // CreateControl makes the handle on this thread, so Invoke on pump runs here; ready is
            // set only afterwards, so Start never returns a control without a handle. IsBackground
            // lets the test process exit while Application.Run still loops.
            var t = new Thread(() => { c = new Control(); c.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.WaitOne();
            return c;
        }

        public static void Run(Action<HWindow_Final> test)
        {
            Exception error = null;
            pump.Invoke(new Action(() =>
            {
                var form = new Form { Width = 420, Height = 340, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };
                var w = new HWindow_Final { Dock = DockStyle.Fill };
                form.Controls.Add(w);
                form.Show();
                // Lets the form lay out and paint before the test reads or draws on the window.
                Wait(100);
                try { test(w); }
                catch (Exception e) { error = e; }
                finally { form.Dispose(); }
            }));
            // Capture keeps the original stack trace of the test failure.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static T Get<T>(object o, string field)
        {
            // Finds instance fields declared on the runtime type or public ones inherited; private
            // fields of base classes are not found.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Raises a mouse event ("MouseMove", "MouseDown", ...) on the control at window pixel (x, y).</summary>
        public static void Mouse(Control c, string ev, MouseButtons b, int x, int y, int clicks = 1, int delta = 0)
        {
            // Calls OnMouseMove, OnMouseDown and so on directly, so handlers run at once without
            // going through the Windows message queue.
            typeof(Control).GetMethod("On" + ev, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(b, clicks, x, y, delta) });
        }

        /// <summary>Hands a mouse message (0x204 right press, 0x205 right release) to the control's own message handling at window pixel (x, y).</summary>
        public static void Message(Control c, int msg, int x, int y)
        {
            // lParam holds y in the high 16 bits and x in the low; for example x 10, y 20 gives
            // 0x0014000A. wParam 2 marks the right button as held on the press.
            var m = System.Windows.Forms.Message.Create(c.Handle, msg, (IntPtr)(msg == 0x204 ? 2 : 0), (IntPtr)((y << 16) | x));
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { m });
        }

        public static void Wait(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            // DoEvents keeps painting and timers running while waiting; Sleep avoids a busy spin.
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
        }

        /// <summary>Plays the steps, one per timer tick, while the blocking call pumps messages.</summary>
        public static void During(Action blocking, params Action[] steps)
        {
            int k = 0;
            using (var t = new System.Windows.Forms.Timer { Interval = 40 })
            {
                // Ticks are delivered by whatever loop is pumping, such as a modal dialog inside
                // blocking; after the last step further ticks do nothing.
                t.Tick += (s, e) => { if (k < steps.Length) steps[k++](); };
                t.Start();
                blocking();
            }
        }

        /// <summary>Fills in and confirms the open save dialog.</summary>
        public static void AnswerSave(string file)
        {
            // Takes the most recently opened form as the dialog.
            Form d = Application.OpenForms.Cast<Form>().Last();
            Func<Control, IEnumerable<Control>> all = null;
            all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x)));
            // The file name box is the last ComboBox found in a depth-first walk of the dialog.
            all(d).Last(c => c.GetType() == typeof(ComboBox)).Text = file;
            all(d).OfType<Button>().First(b => b.Text == "Save").PerformClick();
        }

        public static Bitmap Shot(HWindow_Final w)
        {
            string f = Path.GetTempFileName() + ".png";
            w.hv_window.DumpWindow("png best", f);
            // Copying releases the file lock that a Bitmap loaded from a path keeps.
            using (var b = new Bitmap(f)) return new Bitmap(b);
        }

        public static int Count(Bitmap b, Color c)
        {
            int n = 0;
            for (int y = 0; y < b.Height; y++)
                for (int x = 0; x < b.Width; x++)
                    if (b.GetPixel(x, y).ToArgb() == c.ToArgb()) n++;
            return n;
        }

        /// <summary>A width x height image whose grey value is the column.</summary>
        public static HImage Ramp(int width, int height, string type = "byte")
        {
            var i = new HImage();
            i.GenImageSurfaceFirstOrder(type, 0, 1, 0, 0, 0, width, height);
            return i;
        }

        /// <summary>Window pixel to image coordinates with the window's part.</summary>
        public static void ToImage(HWindow_Final w, int x, int y, out double row, out double col)
        {
            int r1, c1, r2, c2;
            w.hv_window.GetPart(out r1, out c1, out r2, out c2);
            Size s = w.hWindowControl.WindowSize;
            // Part bounds are inclusive, hence the +1; a part of rows 0 to 399 in a 200-pixel-high
            // window maps y 50 to row 100.
            row = r1 + y * (double)(r2 - r1 + 1) / s.Height;
            col = c1 + x * (double)(c2 - c1 + 1) / s.Width;
        }
    }
}

// Stand-in for HALCON's HWindowControl: not HALCON. A WinForms UserControl that paints its
// HWindow and raises the mouse events in image coordinates (see ../shared/HALCON-STANDIN.md).
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace HalconDotNet
{
    /// <summary>
    /// Imitates a WinForms control that paints its HWindow and raises the HMouse events with the
    /// pointer converted to image row and column. It also keeps the last pointer position and
    /// button bits for code that waits on it: left 1, middle 2, right 4, Shift 8 and Ctrl 16. It
    /// swallows the right click that ends a draw.
    /// </summary>
    public class HMouseEventArgs : EventArgs
    {
        public HMouseEventArgs(MouseButtons button, int clicks, double x, double y, int delta)
        {
            Button = button; Clicks = clicks; X = x; Y = y; Delta = delta;
        }
        public MouseButtons Button { get; private set; }
        public int Clicks { get; private set; }
        /// <summary>Column in image coordinates.</summary>
        public double X { get; private set; }
        /// <summary>Row in image coordinates.</summary>
        public double Y { get; private set; }
        public int Delta { get; private set; }
    }

    public delegate void HMouseEventHandler(object sender, HMouseEventArgs e);

    public class HWindowControl : UserControl
    {
        static int ids;
        readonly int id = ++ids;
        readonly HWindow window;
        internal volatile bool PointerInside, Drawing;
        internal volatile int PointerButtons, Pressed;
        internal double PointerX, PointerY;
        bool stacked, endingDraw;

        public HWindowControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            window = new HWindow(this);
        }

        public event HMouseEventHandler HMouseMove, HMouseDown, HMouseUp, HMouseWheel;

        public HWindow HalconWindow { get { return window; } }
        /// <summary>
        /// Here this is only a per-control counter starting at 1, not a HALCON window handle as
        /// HALCON's own control returns.
        /// </summary>
        public IntPtr HalconID { get { return new IntPtr(id); } }
        public Color BorderColor { get; set; }
        public Size WindowSize { get { return ClientSize; } set { Size = value; } }
        public Rectangle ImagePart
        {
            get { int r1, c1, r2, c2; window.GetPart(out r1, out c1, out r2, out c2); return new Rectangle(c1, r1, c2 - c1 + 1, r2 - r1 + 1); }
            set { window.SetPart(value.Top, value.Left, value.Bottom - 1, value.Right - 1); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            window.Render(e.Graphics, ClientSize);
            if (stacked || Parent == null) return;
            // Mono's X11 driver can stack sibling windows against their order in Controls; once the
            // form is up, stating the order again puts the controls in front of this one on top.
            stacked = true;
            var t = new Timer { Interval = 500 };
            t.Tick += (s, a) =>
            {
                t.Dispose();
                if (Parent == null) return;
                Control[] siblings = Parent.Controls.Cast<Control>().ToArray();
                for (int i = siblings.Length - 1; i >= 0; i--) siblings[i].BringToFront();
            };
            t.Start();
        }

        // A right click ends a draw and is taken whole, press (0x204) and release (0x205): neither
        // reaches the handlers, so the release opens no context menu once the draw has returned.
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x204)
            {
                endingDraw = Drawing;
                Drawing = false;
                if (endingDraw) return;
            }
            else if (m.Msg == 0x205 && endingDraw)
            {
                endingDraw = false;
                return;
            }
            base.WndProc(ref m);
        }

        HMouseEventArgs Track(MouseEventArgs e, int buttons)
        {
            PointerX = e.X; PointerY = e.Y;
            PointerButtons = buttons | ((ModifierKeys & Keys.Shift) != 0 ? 8 : 0) | ((ModifierKeys & Keys.Control) != 0 ? 16 : 0);
            PointerInside = e.X >= 0 && e.Y >= 0 && e.X < ClientSize.Width && e.Y < ClientSize.Height;
            double row, col;
            window.ToImage(e.X, e.Y, out row, out col);
            return new HMouseEventArgs(e.Button, e.Clicks, col, row, e.Delta);
        }
        static int Code(MouseButtons b)
        {
            return ((b & MouseButtons.Left) != 0 ? 1 : 0) | ((b & MouseButtons.Middle) != 0 ? 2 : 0) | ((b & MouseButtons.Right) != 0 ? 4 : 0);
        }

        protected override void OnMouseEnter(EventArgs e) { Focus(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { PointerInside = false; base.OnMouseLeave(e); }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            HMouseEventArgs h = Track(e, PointerButtons & 7);
            double[] s = window.Shape;
            if (Drawing && s != null && (PointerButtons & 1) != 0)
            {
                window.Shape = new[] { s[0], s[1], h.Y, h.X };
                Invalidate();
            }
            base.OnMouseMove(e);
            HMouseMove?.Invoke(this, h);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            HMouseEventArgs h = Track(e, (PointerButtons & 7) | Code(e.Button));
            Pressed |= Code(e.Button);
            if (Drawing && e.Button == MouseButtons.Left) window.Shape = new[] { h.Y, h.X, h.Y, h.X };
            base.OnMouseDown(e);
            HMouseDown?.Invoke(this, h);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            HMouseEventArgs h = Track(e, PointerButtons & 7 & ~Code(e.Button));
            base.OnMouseUp(e);
            HMouseUp?.Invoke(this, h);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            HMouseEventArgs h = Track(e, PointerButtons & 7);
            base.OnMouseWheel(e);
            HMouseWheel?.Invoke(this, h);
        }
    }
}

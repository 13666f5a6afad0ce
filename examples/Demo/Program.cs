using System;
using System.Windows.Forms;
using DraviNor.Halcon.Control;
using ZalbetoAvision;

namespace Demo
{
    /// <summary>
    /// Shows an image file in HWindow_Final, or, with no argument, a generated depth image in false colour.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "HWindow_Final", Width = 640, Height = 480 };
            var window = new HWindow_Final { Dock = DockStyle.Fill };
            form.Controls.Add(window);
            window.showStatusBar();
            var image = new HImageEX();
            if (args.Length > 0)
            {
                image.ReadImage(args[0]);
            }
            else
            {
                // A tilted plane as depth data, its value range as S_min..S_max.
                double range;
                image.GenImageSurfaceFirstOrder("real", 0.01, 0.02, -4, 0, 0, 400, 300);
                image.MinMaxGray(image, 0, out image.S_min, out image.S_max, out range);
                image.Format = Format.tiff;
            }
            form.Shown += (s, e) => window.HobjectToHimage(image);
            Application.Run(form);
        }
    }
}

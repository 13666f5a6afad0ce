/*
 * Drives a HALCON window control: HWndCtrl holds the image and overlays, images are fitted to the
 * window, and a left drag pans the view through the control's mouse events. displayImage replaces
 * the image and drops all overlays, while displayHobject adds overlays that every later repaint
 * draws again. Panning needs editModel true and drawModel false. Visualize3Dmodel sets drawModel
 * for its run, then restores it along with the visible part and the picture.
 */
using System;
using System.Windows.Forms;
using HalconDotNet;
using VisionWindow;

namespace ViewWindow
{
    /// <summary>
    /// HWindow_Final 的显示控制：图像、叠加对象、适应窗口、左键拖动平移、文字和3D视图
    /// </summary>
    public class ViewWindow
    {
        /// <summary>
        /// 没有指定颜色时叠加对象的颜色
        /// </summary>
        private const string defaultColor = "green";

        public HWndCtrl _hWndControl;

        public ViewWindow(HWindowControl window)
        {
            _hWndControl = new HWndCtrl(window);
            window.HMouseDown += new HMouseEventHandler(mouseDown);
            window.HMouseMove += new HMouseEventHandler(mouseMove);
            // Releasing any button ends a drag.
            window.HMouseUp += new HMouseEventHandler((s, e) => mouseleave());
        }

        public void setDrawModel(bool value)
        {
            _hWndControl.drawModel = value;
        }

        public void setEditModel(bool value)
        {
            _hWndControl.editModel = value;
        }

        /// <summary>
        /// 显示图像：去掉上一幅图像的叠加对象；尺寸改变时适应窗口，否则保持当前缩放
        /// </summary>
        public void displayImage(HImage image)
        {
            // The -1 defaults make a first image, or one after ClearWindow, count as a new size
            // and be fitted to the window.
            int width, height, oldWidth = -1, oldHeight = -1;
            image.GetImageSize(out width, out height);
            if (_hWndControl.image != null && _hWndControl.image.IsInitialized())
                _hWndControl.image.GetImageSize(out oldWidth, out oldHeight);
            _hWndControl.image = image;
            _hWndControl.overlays.Clear();
            // An image of the same size keeps the current visible part, so a pan carries over to
            // the next image.
            if (width != oldWidth || height != oldHeight)
                resetWindowImage();
            else
                _hWndControl.repaint();
        }

        public void displayHobject(HObject obj)
        {
            displayHobject(obj, null);
        }

        /// <summary>
        /// 在图像上叠加显示对象，重绘时一起显示
        /// </summary>
        public void displayHobject(HObject obj, string color)
        {
            // Kept with its colour, so pans, fits and the 3D viewer's exit redraw it until
            // displayImage or ClearWindow empties the list.
            _hWndControl.overlays.Add(new System.Collections.Generic.KeyValuePair<HObject, string>(obj, color ?? defaultColor));
            _hWndControl.window.SetColor(color ?? defaultColor);
            _hWndControl.window.DispObj(obj);
        }

        /// <summary>
        /// 整幅图像适应窗口，像素保持正方形并居中
        /// </summary>
        public void resetWindowImage()
        {
            int width, height;
            System.Drawing.Size size = _hWndControl.viewPort.WindowSize;
            // A zero-sized window would make the scale infinite, so the part is left as it is.
            if (_hWndControl.image == null || size.Width <= 0 || size.Height <= 0)
                return;
            _hWndControl.image.GetImageSize(out width, out height);
            // The larger of the two image-to-window ratios makes the tighter axis fit exactly.
            // Example: a 400x300 image in an 800x480 window gives max(0.5, 0.625) = 0.625 and a
            // part of 500x300.
            double scale = Math.Max((double)width / size.Width, (double)height / size.Height);
            int partWidth = (int)Math.Round(size.Width * scale), partHeight = (int)Math.Round(size.Height * scale);
            // The looser axis gets a negative offset that centres the image: col = (400 - 500) / 2
            // = -50, so the part spans columns -50..449.
            int row = (height - partHeight) / 2, col = (width - partWidth) / 2;
            _hWndControl.window.SetPart(row, col, row + partHeight - 1, col + partWidth - 1);
            _hWndControl.repaint();
        }

        public void ClearWindow()
        {
            _hWndControl.image = null;
            _hWndControl.overlays.Clear();
            _hWndControl.window.ClearWindow();
        }

        /// <summary>
        /// 按字体名和大小设置字体，在 (Row, Column) 处写文字；最后一个参数为坐标系 "window" 或 "image"
        /// </summary>
        public void dispstring(int Row, int Column, string Color, int Size, string Font, string text, string coordSystem)
        {
            // The font string joins name and size, e.g. "mono" and 16 give "mono-16".
            _hWndControl.window.SetFont(Font + "-" + Size);
            Writestring.disp_message(new HTuple(_hWndControl.window), text, coordSystem, Row, Column, Color, "false");
        }

        public void dissmesse(int Row, int Column, string Color, int Size, string Font, string text, string coordSystem)
        {
            dispstring(Row, Column, Color, Size, Font, text, coordSystem);
        }

        /// <summary>
        /// 在本窗口运行3D模型查看器，返回最后的位姿
        /// </summary>
        public void Visualize3Dmodel(HTuple hv_ObjectModel3D, HTuple hv_CamParam, HTuple hv_PoseIn,
            HTuple hv_GenParamName, HTuple hv_GenParamValue, HTuple hv_Title, HTuple hv_Label, HTuple hv_Information,
            out HTuple hv_PoseOut)
        {
            int row1, col1, row2, col2;
            // Kept so the caller's mode comes back even if the viewer throws.
            bool drawModel = _hWndControl.drawModel;
            // The part is saved here and put back in finally, followed by a repaint of the image
            // and overlays.
            _hWndControl.window.GetPart(out row1, out col1, out row2, out col2);
            // The viewer's left drag turns the models, so it does not pan meanwhile.
            _hWndControl.drawModel = true;
            try
            {
                Writestring.visualize_object_model_3d(new HTuple(_hWndControl.window), hv_ObjectModel3D, hv_CamParam,
                    hv_PoseIn, hv_GenParamName, hv_GenParamValue, hv_Title, hv_Label, hv_Information, out hv_PoseOut);
            }
            finally
            {
                _hWndControl.drawModel = drawModel;
                _hWndControl.window.SetPart(row1, col1, row2, col2);
                _hWndControl.repaint();
            }
        }

        /// <summary>
        /// 鼠标离开或松开：结束拖动
        /// </summary>
        public void mouseleave()
        {
            _hWndControl.dragging = false;
        }

        private void mouseDown(object sender, HMouseEventArgs e)
        {
            // A drag starts only on a left press, with an image shown, panning allowed and no
            // drawing mode.
            if (e.Button != MouseButtons.Left || _hWndControl.drawModel || !_hWndControl.editModel || _hWndControl.image == null)
                return;
            _hWndControl.dragging = true;
            _hWndControl.startRow = e.Y;
            _hWndControl.startCol = e.X;
        }

        /// <summary>
        /// 左键拖动：图像跟随鼠标移动
        /// </summary>
        private void mouseMove(object sender, HMouseEventArgs e)
        {
            if (!_hWndControl.dragging || _hWndControl.drawModel || !_hWndControl.editModel)
                return;
            int row1, col1, row2, col2;
            // Offsets under half a pixel round to zero and need no redraw.
            int dRow = (int)Math.Round(e.Y - _hWndControl.startRow), dCol = (int)Math.Round(e.X - _hWndControl.startCol);
            if (dRow == 0 && dCol == 0)
                return;
            _hWndControl.window.GetPart(out row1, out col1, out row2, out col2);
            // Shifting the part by the negated offset makes the image follow the pointer.
            _hWndControl.window.SetPart(row1 - dRow, col1 - dCol, row2 - dRow, col2 - dCol);
            _hWndControl.repaint();
        }
    }
}

/*
 * Holds the display state that ViewWindow's handlers share: the image, the overlays with their
 * colours, the mode flags and the drag start point; repaint redraws the window from this state
 * alone.
 */
using System.Collections.Generic;
using HalconDotNet;
using ZalbetoAvision;

namespace ViewWindow
{
    /// <summary>
    /// 窗口显示状态：当前图像、叠加对象、拖动状态；负责重绘
    /// </summary>
    public class HWndCtrl
    {
        /// <summary>
        /// 当前图像的格式，由 HobjectToHimage 设置
        /// </summary>
        public Format format;

        internal readonly HWindowControl viewPort;
        internal readonly HWindow window;
        internal HImage image;
        /// <summary>
        /// Overlays are drawn in list order after the image, each in its stored colour, so later
        /// entries cover earlier ones.
        /// </summary>
        internal readonly List<KeyValuePair<HObject, string>> overlays = new List<KeyValuePair<HObject, string>>();
        internal bool drawModel = false;
        internal bool editModel = true;
        internal bool dragging = false;
        /// <summary>
        /// Pointer row and column at the left press; mouseMove measures its offsets from them.
        /// </summary>
        internal double startRow, startCol;

        public HWndCtrl(HWindowControl viewPort)
        {
            this.viewPort = viewPort;
            this.window = viewPort.HalconWindow;
        }

        /// <summary>
        /// 清屏后重新显示图像和所有叠加对象
        /// </summary>
        internal void repaint()
        {
            window.ClearWindow();
            if (image != null && image.IsInitialized())
                window.DispObj(image);
            foreach (KeyValuePair<HObject, string> overlay in overlays)
            {
                window.SetColor(overlay.Value);
                window.DispObj(overlay.Key);
            }
        }
    }
}

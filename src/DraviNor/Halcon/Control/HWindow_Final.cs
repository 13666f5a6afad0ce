/*
 * Wraps a HALCON window control in a Windows Forms user control that shows images, regions, text
 * and 3D models, with a right-click menu for fitting, saving, a crosshair, background colour,
 * clearing and point-cloud export. Images come in through HobjectToHimage or the Image and h_Image
 * setters. These record the image size, enable the menu items and pass the image to a ViewWindow
 * helper, which does the drawing; tiff-format images are first turned into pseudo-colour by
 * DeepValueImage with the lookup tables from GenMyLut. Mouse handlers on the inner control write
 * position and grey values to a status label, zoom the visible part on the wheel, and pan or turn
 * a 3D view while dragging. ShieldMouseEvent and ReloadMouseEvent detach and reattach those
 * handlers around interactive drawing. The handlers share hv_image, the image size, the zoom part
 * fields and the scale and band limits copied from the last HImageEX.
 */
using System;
using System.Windows.Forms;
using HalconDotNet;
using System.Diagnostics;
using ZalbetoAvision;
using System.Threading.Tasks;
using System.Drawing;
using System.ComponentModel;
using ViewWindow;
namespace DraviNor.Halcon.Control
{
    /// <summary>
    /// The control owns one HALCON window (mCtrl_HWindow), its context menu, a status label, an id
    /// label and a panel with two track bars. The track bars set the value band for the
    /// pseudo-colour and 3D paint modes.
    /// </summary>
    public class HWindow_Final : System.Windows.Forms.UserControl
    {
        #region my

        #region 变量

        /// <summary>
        /// Replaced by the object passed to HobjectToHimage. Its Format decides whether the Image
        /// setter shows the image raw or as pseudo-colour.
        /// </summary>
        public ZalbetoAvision.HImageEX hImageEX = new ZalbetoAvision.HImageEX();

        private DateTime lastTime = DateTime.Now;

        /// <summary>
        /// Per-axis scale factors copied from the last HImageEX. DepthTOPoint multiplies the row
        /// and column coordinate images and the depth values by them, and DeepValueImage uses only
        /// Scalez. The default of 1 leaves values unchanged.
        /// </summary>
        private double Scalex = 1;
        private double Scaley = 1;
        private double Scalez = 1;
        /// <summary>
        /// S_min and S_max bound the depth band that DepthTOPoint and DeepValueImage keep before
        /// they stretch or export. Depth values outside the band are thresholded away, and the
        /// defaults are overwritten by each HImageEX.
        /// </summary>
        private double S_min = -5;
        private double S_max = 5;
        /// <summary>
        /// Backing field for DrawModel; it is stored only after viewWindow has been told the new
        /// value.
        /// </summary>
        private bool drawModel = false;
        private string focusMethod = "energy";
        /// <summary>
        /// Backing field for ControlVision; its default unvision matches the hidden id label.
        /// </summary>
        private IsVision _ControlType = IsVision.unvision;
        /// <summary>
        /// Taken only by HobjectToHimage, so two calls that set the image and redraw the crosshair
        /// run one at a time.
        /// </summary>
        private object imageLock = new object();
        /// <summary>
        /// SetROI reads this on every pass of its loop, so it can change while painting. Any value
        /// other than 0 or 1 shows an error message box on each pass while the left button is held.
        /// </summary>
        public int drawMode = 0; //0代表添加，1代表减去对应的灰度区域。
        /// <summary>
        /// 存放当前Brush产生的区域。
        /// </summary>
        private HRegion brushRegion = new HRegion();

        /// <summary>
        /// 是否允许绘画
        /// </summary>
        private bool blnDraw = false;
        /// <summary>
        /// 保存画笔
        /// </summary>
        public bool hv_Draw = false;
        /// <summary>
        /// _text backs TextStr and _defaultText backs DefaultText. Both start empty, so an empty
        /// TextStr shows an empty label until DefaultText is set.
        /// </summary>
        private String _text = String.Empty;
        private String _defaultText = String.Empty;

        /// <summary>
        /// Last sub-pixel mouse position and button code. GetMpositionAsync and the double-click
        /// handler fill them, and they keep their old values whenever the query is skipped.
        /// </summary>
        private double positionRow = 0;
        private double positionColumn = 0;
        private int button_state = 0;

        /// <summary>
        /// Working regions and images reused by DeepValueImage and DepthTOPoint. hRegion2 ends up
        /// as the domain of valid depth pixels from the last call.
        /// </summary>
        private HalconDotNet.HRegion hRegion = new HRegion();
        private HalconDotNet.HRegion hRegion2 = new HRegion();
        private HImage InputImageOri = new HImage();
        private HImage h_imageR = new HImage(), h_imageG = new HImage(), h_imageB = new HImage();

        /// <summary>
        /// The context menu and its items are built in the constructor, not in InitializeComponent.
        /// Dispose disposes the menu strip.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip hv_MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem fit_strip;
        private System.Windows.Forms.ToolStripMenuItem saveImg_strip;
        private System.Windows.Forms.ToolStripMenuItem saveWindow_strip;
        private System.Windows.Forms.ToolStripMenuItem barVisible_strip;
        private System.Windows.Forms.ToolStripMenuItem ShowCross_strip;
        private System.Windows.Forms.ToolStripMenuItem WindowColor;
        private System.Windows.Forms.ToolStripMenuItem WindowClear;
        public System.Windows.Forms.ToolStripMenuItem ImgToDepthColor;
        public System.Windows.Forms.ToolStripMenuItem view3D_strip;

        /// <summary>
        /// Grey-value text for the status bar. It keeps its previous value when the mouse is on row
        /// 0, on column 0 or outside the image.
        /// </summary>
        private string str_value;
        private double mposition_row;
        private double mposition_col;
        private int _offsetRow;
        private int _offsetCol;
        private int _dispWidth;
        private int _dispHeight;
        private double _rowBegin;
        private double _colBegin;
        private double _rowEnd;
        private double _colEnd;
        internal System.Diagnostics.Process processKeyBoard;
        private System.Windows.Forms.Form frm_AcqAttr;
        /// <summary>
        /// Visible image part as last read by GetPart. The wheel zoom starts from it, and SetROI
        /// sizes its brush from it.
        /// </summary>
        private int current_beginRow;
        private int current_beginCol;
        private int current_endRow;
        private int current_endCol;
        /// <summary>
        /// Mouse position from the previous move event. It is the start point for UpdateWindowPose
        /// in 3D view.
        /// </summary>
        private double hv_lastRow;
        private double hv_lastCol;
        /// <summary>
        /// Panning in HWindowControl_HMouseMove runs only while b_leftButton is true, and
        /// mCtrl_HWindow_HMouseUp clears it on a left release.
        /// </summary>
        private bool b_leftButton;
        private bool b_rightButton;
        /// <summary>
        /// Image part worked out by the wheel zoom and shifted by panning. A zero in any of the
        /// four counts as no zoom set yet in the zoom-out check.
        /// </summary>
        private int zoom_beginRow;
        private int zoom_beginCol;
        private int zoom_endRow;
        private int zoom_endCol;
        /// <summary>
        /// Subtracted from the current mouse position to get the pan offset in
        /// HWindowControl_HMouseMove.
        /// </summary>
        private double start_positionRow;
        private double start_positionColumn;

        #endregion

        #region 属性

        /// <summary>
        /// Setting vision shows the Imageid label and unvision hides it. Any other value leaves the
        /// label's visibility unchanged but is still stored.
        /// </summary>
        [Browsable(true)]
        public IsVision ControlVision
        {
            get
            {
                return _ControlType;
            }
            set
            {
                if (value == DraviNor.Halcon.Control.IsVision.vision)
                {
                    Imageid.Visible = true;
                }
                else if (value == DraviNor.Halcon.Control.IsVision.unvision)
                {
                    Imageid.Visible = false;

                }
                _ControlType = value;
            }
        }
        #endregion

        /// <summary>
        /// 判断当前是否处于设计器模式
        /// </summary>
        /// <returns></returns>
        public static bool IsDesignMode()
        {
            // Design time is detected in two ways: LicenseManager reports Designtime, or the
            // hosting process is named devenv. The constructor relies on this to keep away from
            // the native HALCON window while the designer hosts the control.
            bool designMode = false;
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                designMode = true;
            }
            else if (Process.GetCurrentProcess().ProcessName == "devenv")
            {
                designMode = true;
            }
            return designMode;
        }

        public HWindow_Final()
        {
            // InitializeComponent must run first, because ViewWindow and every menu handler below
            // use mCtrl_HWindow.
            InitializeComponent();
            viewWindow = new ViewWindow.ViewWindow(mCtrl_HWindow);
            hWindowControl = mCtrl_HWindow;
            if (!IsDesignMode())
            {
                // hv_window stays null at design time. Any later method that calls hv_window
                // therefore needs a real runtime window.
                hv_window = mCtrl_HWindow.HalconWindow;
                hv_window.SetWindowParam("background_color", "#282828");
            }

            fit_strip = new ToolStripMenuItem("适应窗口");
            fit_strip.Click += new EventHandler((s, e) => DispImageFit(mCtrl_HWindow));
            fit_strip.Image = ALRINO.VisionWindow.Properties.Resources.适应窗体1;

            barVisible_strip = new ToolStripMenuItem("显示状态栏");
            barVisible_strip.Image = ALRINO.VisionWindow.Properties.Resources.状态栏;
            barVisible_strip.CheckOnClick = true;
            barVisible_strip.CheckedChanged += new EventHandler(barVisible_strip_CheckedChanged);
            // The status label is visible from the start, while barVisible_strip starts unchecked.
            m_CtrlHStatusLabelCtrl.Visible = true;
            mCtrl_HWindow.Height = this.Height;

            saveImg_strip = new ToolStripMenuItem("保存原始图像");
            saveImg_strip.Click += new EventHandler((s, e) => SaveImage());
            saveImg_strip.Image = ALRINO.VisionWindow.Properties.Resources.保存原图;

            saveWindow_strip = new ToolStripMenuItem("保存窗口缩略图");
            saveWindow_strip.Image = ALRINO.VisionWindow.Properties.Resources.保存窗体照片;
            saveWindow_strip.Click += new EventHandler((s, e) => SaveWindowDump());

            ShowCross_strip = new ToolStripMenuItem("显示十字线");
            ShowCross_strip.Image = ALRINO.VisionWindow.Properties.Resources.十字;
            ShowCross_strip.CheckOnClick = true;
            ShowCross_strip.Click += new EventHandler((s, e) => ToggleCross());

            WindowColor = new ToolStripMenuItem("显示窗体颜色");
            WindowColor.Image = ALRINO.VisionWindow.Properties.Resources.窗体颜色;
            WindowColor.CheckOnClick = true;
            WindowColor.Click += new EventHandler((s, e) => win_BackColorChanged(s, e));

            WindowClear = new ToolStripMenuItem("清屏");
            WindowClear.Image = ALRINO.VisionWindow.Properties.Resources.清理2;
            WindowClear.Click += new EventHandler((s, e) => ClearWindow_CheckedChanged());

            view3D_strip = new ToolStripMenuItem("3D视图");
            view3D_strip.Image = ALRINO.VisionWindow.Properties.Resources._35_三维检测;
            view3D_strip.Visible = false;
            view3D_strip.Click += new EventHandler((s, e) => view3D_show(s, e));

            hv_MenuStrip = new ContextMenuStrip();
            hv_MenuStrip.BackColor = Color.White;
            hv_MenuStrip.Items.Add(fit_strip);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(barVisible_strip);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(saveImg_strip);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(saveWindow_strip);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(ShowCross_strip);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(WindowColor);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());
            hv_MenuStrip.Items.Add(view3D_strip);
            hv_MenuStrip.Items.Add(WindowClear);
            hv_MenuStrip.Items.Add(new ToolStripSeparator());

            // Fit, save-image and save-window stay disabled until an image setter enables them,
            // because each of them needs an image. ClearWindow disables them again.
            barVisible_strip.Enabled = true;
            fit_strip.Enabled = false;
            saveImg_strip.Enabled = false;
            saveWindow_strip.Enabled = false;

            mCtrl_HWindow.ContextMenuStrip = hv_MenuStrip;
            // Every size change of the HALCON control refits the image through
            // viewWindow.resetWindowImage.
            mCtrl_HWindow.SizeChanged += new EventHandler((s, e) => DispImageFit(mCtrl_HWindow));
            // While the pointer is over the context menu, the wheel handler is detached so
            // scrolling there does not zoom the image, and it is reattached when the pointer
            // leaves. Removing a new delegate instance works because delegates compare equal by
            // target and method.
            hv_MenuStrip.MouseEnter += new EventHandler((s, e) =>
            {
                mCtrl_HWindow.HMouseWheel -= new HMouseEventHandler(HWindowControl_HMouseWheel);
            });
            hv_MenuStrip.MouseLeave += new EventHandler((s, e) =>
            {
                mCtrl_HWindow.HMouseWheel += new HMouseEventHandler(HWindowControl_HMouseWheel);
            });
        }

        #region 控件环境框
        /// <summary>
        /// Forwards the flag to viewWindow, then removes the context menu while drawing and
        /// restores it afterwards. A right click, which ends HALCON draw operators, therefore does
        /// not also open the menu.
        /// </summary>
        public bool DrawModel
        {
            get
            {
                return drawModel;
            }
            set
            {
                viewWindow.setDrawModel(value);
                if (value)
                {
                    this.mCtrl_HWindow.ContextMenuStrip = null;
                }
                else
                {
                    this.mCtrl_HWindow.ContextMenuStrip = this.hv_MenuStrip;
                }
                drawModel = value;
            }
        }
        private bool _EditModel = true;
        /// <summary>
        /// Only forwards the flag to viewWindow and stores it; the default is true.
        /// </summary>
        public bool EditModel
        {
            get { return _EditModel; }
            set
            {
                viewWindow.setEditModel(value);
                _EditModel = value;
            }
        }
        #endregion

        /// <summary>
        /// 直接显示原始图像，不做伪色处理
        /// </summary>
        public HImage h_Image
        {
            get
            {
                return hv_image;
            }
            set
            {
                // A null value is ignored and the previous image stays. Otherwise the size is read
                // into hv_imageWidth and hv_imageHeight and str_imgSize becomes, for example,
                // "640*480". The menu items are enabled and the image is shown without any
                // pseudo-colour.
                if (value != null)
                {
                    hv_image = value;
                    hv_image.GetImageSize(out hv_imageWidth, out hv_imageHeight);
                    str_imgSize = string.Format("{0}*{1}", hv_imageWidth, hv_imageHeight);

                    try
                    {
                        this.barVisible_strip.Enabled = true;
                        fit_strip.Enabled = true;
                        saveImg_strip.Enabled = true;
                        saveWindow_strip.Enabled = true;
                    }
                    catch (Exception) { }
                    viewWindow.displayImage(this.hv_image);
                }
            }
        }

        public HImage Image
        {
            get
            {
                return hv_image;
            }
            set
            {
                // Same steps as h_Image, except that a tiff-format hImageEX is shown through
                // DeepValueImage as pseudo-colour. hv_image itself keeps the raw data, so the
                // status bar, saving and 3D export still read real values.
                if (value != null)
                {
                    hv_image = value;
                    hv_image.GetImageSize(out hv_imageWidth, out hv_imageHeight);
                    str_imgSize = string.Format("{0}*{1}", hv_imageWidth, hv_imageHeight);

                    try
                    {
                        this.barVisible_strip.Enabled = true;
                        fit_strip.Enabled = true;
                        saveImg_strip.Enabled = true;
                        saveWindow_strip.Enabled = true;
                    }
                    catch (Exception) { }
                    // Format comes from the last HobjectToHimage call. A caller that sets Image
                    // directly gets whatever format that earlier call left.
                    if (this.hImageEX.Format == Format.tiff)
                    {
                        HImage tempimage = DeepValueImage(this.hv_image);
                        viewWindow.displayImage(tempimage);
                    }
                    else
                    {
                        viewWindow.displayImage(this.hv_image);
                    }
                }
            }
        }
        /// <summary>
        /// Native handle of the inner HALCON window, for code that calls HALCON operators on the
        /// window directly.
        /// </summary>
        public IntPtr HWindowHalconID
        {
            get { return mCtrl_HWindow.HalconID; }
        }
        public HWindowControl getHWindowControl()
        {
            return mCtrl_HWindow;
        }
        #region 菜单项逻辑
        private void barVisible_strip_CheckedChanged(object sender, EventArgs e)
        {
            // The sender is expected to be barVisible_strip, the only item wired to this handler.
            ToolStripMenuItem strip = sender as ToolStripMenuItem;

            // Showing or hiding the status label and attaching or detaching the position readout
            // go together. With the label hidden the mouse-move handler would find nothing to
            // update. The layout is suspended so the docked HALCON control is measured once.
            this.SuspendLayout();
            if (strip.Checked)
            {
                this.m_CtrlHStatusLabelCtrl.Visible = true;
                this.mCtrl_HWindow.HMouseMove += new HMouseEventHandler(this.HWindowControl_HMouseMove);
            }
            else
            {
                this.m_CtrlHStatusLabelCtrl.Visible = false;
                this.mCtrl_HWindow.HMouseMove -= new HMouseEventHandler(this.HWindowControl_HMouseMove);
            }
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        /// <summary>
        /// 20240326 添加提供外部方法设置窗体状态栏显示，
        /// </summary>
        public void showStatusBar()
        {
            // Setting Checked raises CheckedChanged through the CheckOnClick item, so this goes
            // through barVisible_strip_CheckedChanged rather than setting the label directly.
            this.barVisible_strip.Checked = true;
        }
        /// <summary>
        /// 保存窗体缩略图
        /// </summary>
        private void SaveWindowDump()
        {
            //截取图像
            SaveFileDialog dialog = new SaveFileDialog();
            // DumpWindow writes what the window shows, overlays included, as PNG, unlike
            // SaveImage, which writes the raw image data.
            dialog.Filter = "PNG图像|*.png|所有文件|*.*";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(dialog.FileName))
                    return;
                this.mCtrl_HWindow.HalconWindow.DumpWindow("png best",
                               dialog.FileName);
            }
        }

        private void FocusClick()
        {
        }
        private void ClearWindow_CheckedChanged()
        {
            ClearWindow();
        }
        private void ImgToDepthColor_CheckedChanged(object sender, EventArgs e)
        {
            // The track-bar panel stays visible while either the pseudo-colour or the 3D mode is
            // on, so turning one off does not hide it from the other.
            this.panel1.Visible = this.ImgToDepthColor.Checked || view3D_strip.Checked;
            if (this.ImgToDepthColor.Checked)
            {
                this.hv_window.SetLut("rainbow");
                // The rainbow lookup table is applied to the image scaled to 0..255 between the
                // two track-bar values, so the colour range follows the bars.
                ImgView = ScaleImageRange(this.hv_image, this.trackBar_limitDown.Value,
                    this.trackBar_limitUp.Value);
            }
            else
            {
                this.hv_window.SetLut("default");
            }
            // Only when both modes are off does ImgView go back to the raw image. Otherwise the
            // scaled image from whichever mode is on stays.
            if (this.ImgToDepthColor.Checked == false && view3D_strip.Checked == false)
            {
                ImgView = this.hv_image;
            }
            if (ImgView != null && ImgView.IsInitialized())
            {
                this.hv_window.DispObj(ImgView);
            }

        }
        private void view3D_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                this.panel1.Visible = this.ImgToDepthColor.Checked || view3D_strip.Checked;
                // b_3Dview switches the mouse handlers: the wheel zoom and grey readout stop, and
                // drags turn, scale or move the 3D pose. The paint mode becomes a shaded 3D plot
                // of the image surface, built from the image scaled between the track-bar values.
                if (view3D_strip.Checked)
                {
                    b_3Dview = true;
                    hv_window.SetPaint(new HTuple("3d_plot").TupleConcat("shaded").TupleConcat(8));
                    hv_window.SetWindowParam("display_grid", "false");
                    ImgView = ScaleImageRange(this.hv_image, this.trackBar_limitDown.Value,
                        this.trackBar_limitUp.Value);
                }
                else
                {
                    b_3Dview = false;
                    hv_window.SetPaint("default");
                }
                if (this.ImgToDepthColor.Checked == false && view3D_strip.Checked == false)
                {
                    ImgView = this.hv_image;
                }
            }
            catch (Exception ex)
            {
                // Errors here are shown in the status label and not thrown, so a track-bar scroll
                // that calls this handler cannot crash the UI.
                m_CtrlHStatusLabelCtrl.Text = ex.Message;
            }

        }
        private bool b_3Dview = false;
        /// <summary>
        /// Menu handler that exports the current raw image through the single-argument
        /// DepthTOPoint. Any failure only shows a message box.
        /// </summary>
        private void view3D_show(object sender, EventArgs e)
        {
            try
            {
                DepthTOPoint(this.hv_image);
            }
            catch (Exception)
            {
                MessageBox.Show("3D显示窗口打开失败！");
            }
        }


        /// <summary>
        /// Turns a depth image into a point cloud and writes it as binary PLY to path; SaveImage
        /// calls it for the PLY choice. The coordinate images are generated at hv_imageWidth by
        /// hv_imageHeight, so the input is expected to match the size of the image last shown.
        /// </summary>
        public void DepthTOPoint(HImage intputImage, string path)
        {
            HObjectModel3D ObjectModel3D = new HObjectModel3D();
            double mMinValue = 0.0;
            double mMaxValue = 0.0;
            double mRange = 0.0;
            HImage imageSurfaceFirstX = new HImage();
            HImage imageSurfaceFirstY = new HImage();
            HRegion imageDomain = intputImage.GetDomain();
            intputImage.MinMaxGray(imageDomain, 0, out mMinValue, out mMaxValue, out mRange);
            HImage prepareObject = intputImage.Clone();
            // All pixels between the global minimum and maximum are kept, then the lowest band
            // [min, min+2] is taken out. With a minimum of 100, pixels from 100 to 102 are
            // dropped. If that leaves nothing, the full range is used again.
            hRegion2 = prepareObject.Threshold(mMinValue, mMaxValue);
            HRegion imgThreshold = intputImage.Threshold(mMinValue, mMinValue + 2);
            hRegion2 = hRegion2.Difference(imgThreshold);
            if (hRegion2.Area == 0)
                hRegion2 = prepareObject.Threshold(mMinValue, mMaxValue);
            prepareObject = prepareObject.ReduceDomain(hRegion2);
            intputImage.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
            // Following HALCON's first-order surface definition, the first image holds each
            // pixel's row index and the second its column index. After scaling they become the X
            // and Y coordinates of the points.
            imageSurfaceFirstX.GenImageSurfaceFirstOrder("real", 1, 0, 0, 0, 0, hv_imageWidth, hv_imageHeight);
            imageSurfaceFirstY.GenImageSurfaceFirstOrder("real", 0, 1, 0, 0, 0, hv_imageWidth, hv_imageHeight);
            HImage imageSurfaceFirstXTemp = imageSurfaceFirstX.ScaleImage(Scalex, 0);
            HImage imageSurfaceFirstYTemp = imageSurfaceFirstY.ScaleImage(Scaley, 0);
            HImage prepareObjectTemp = prepareObject.ScaleImage(Scalez, 0);
            // The minimum and maximum of the scaled depth over the kept region bound the z
            // selection below. Points outside that region therefore do not survive into the
            // written model.
            prepareObjectTemp.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
            ObjectModel3D.XyzToObjectModel3d(imageSurfaceFirstXTemp, imageSurfaceFirstYTemp, prepareObjectTemp);
            HObjectModel3D ObjectModel3DTemp = ObjectModel3D.SelectPointsObjectModel3d("point_coord_z",
                mMinValue, mMaxValue);
            ObjectModel3DTemp.WriteObjectModel3d("ply_binary", path, new HTuple(), new HTuple());
        }

        public void DepthTOPoint(HImage intputImage)
        {
            // Converting to real first lets the band thresholds and scaling work on fractional
            // values whatever the input pixel type.
            intputImage = intputImage.ConvertImageType("real");
            HObjectModel3D ObjectModel3D = new HObjectModel3D();
            double mMinValue = 0.0;
            double mMaxValue = 0.0;
            double mRange = 0.0;
            HImage imageSurfaceFirstX = new HImage();
            HImage imageSurfaceFirstY = new HImage();
            HRegion imageDomain = intputImage.GetDomain();
            intputImage.MinMaxGray(imageDomain, 0, out mMinValue, out mMaxValue, out mRange);
            InputImageOri = intputImage.Clone();
            HImage prepareObject = intputImage.Clone();
            // The global range is cut to [S_min, S_max] on the side or sides where it goes past
            // them, and minimum and maximum are then read again inside the cut region. With the
            // default band of -5..5 and an image range of -10..3, the threshold is -5..3.
            if (mMinValue < S_min)
            {
                if (mMaxValue > S_max)
                {
                    hRegion2 = InputImageOri.Threshold(S_min, S_max);
                    prepareObject.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                }
                else
                {
                    hRegion2 = InputImageOri.Threshold(S_min, mMaxValue);
                    prepareObject.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                }
            }
            else
            {
                if (mMaxValue > S_max)
                {
                    hRegion2 = InputImageOri.Threshold(mMinValue, S_max);
                    prepareObject.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                }
            }
            // From here on the steps match the two-argument overload, with the clamped minimum and
            // maximum as the starting range.
            hRegion2 = prepareObject.Threshold(mMinValue, mMaxValue);
            HRegion imgThreshold = intputImage.Threshold(mMinValue, mMinValue + 2);
            hRegion2 = hRegion2.Difference(imgThreshold);
            if (hRegion2.Area == 0)
                hRegion2 = prepareObject.Threshold(mMinValue, mMaxValue);
            prepareObject = prepareObject.ReduceDomain(hRegion2);
            imageSurfaceFirstX.GenImageSurfaceFirstOrder("real", 1, 0, 0, 0, 0, hv_imageWidth, hv_imageHeight);
            imageSurfaceFirstY.GenImageSurfaceFirstOrder("real", 0, 1, 0, 0, 0, hv_imageWidth, hv_imageHeight);
            HImage imageSurfaceFirstXTemp = imageSurfaceFirstX.ScaleImage(Scalex, 0);
            HImage imageSurfaceFirstYTemp = imageSurfaceFirstY.ScaleImage(Scaley, 0);
            HImage prepareObjectTemp = prepareObject.ScaleImage(Scalez, 0);
            prepareObjectTemp.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
            ObjectModel3D.XyzToObjectModel3d(imageSurfaceFirstXTemp, imageSurfaceFirstYTemp, prepareObjectTemp);
            HObjectModel3D ObjectModel3DTemp = ObjectModel3D.SelectPointsObjectModel3d("point_coord_z",
                mMinValue, mMaxValue);
            int information;
            // xyz_mapping triangulation uses the pixel-grid layout that XyzToObjectModel3d stores
            // with the points. The mesh is then written to a fixed file path and not to a path
            // chosen by the user.
            ObjectModel3DTemp = ObjectModel3DTemp.TriangulateObjectModel3d("xyz_mapping",
                new HTuple(), new HTuple(), out information);
            ObjectModel3DTemp.WriteObjectModel3d("ply_binary", @"C:\PointCloudData\mbPointcloud.ply", new HTuple(), new HTuple());
        }
        /// <summary>
        /// 图像转伪色
        /// </summary>
        /// <param name="srcImg"></param>
        /// <param name="valueMax"></param>
        /// <param name="valueMin"></param>
        /// <returns></returns>
        public static HImage ScaleImageRange(HImage srcImg, double valueMin, double valueMax)
        {
            HImage res;
            double min, max, range;

            try
            {
                // The source comes back unchanged if it is null, uninitialised or multi-channel,
                // if the limits are equal or reversed, or if any HALCON call throws.
                if (!(srcImg != null && srcImg.IsInitialized() && srcImg.CountChannels() <= 1)
                    || valueMin >= valueMax)
                    return srcImg;

                // A linear map sends valueMin to 0 and valueMax to 255. For limits 72000 and
                // 82000, m1 is 0.0255 and m2 is -1836, so a value of 77000 becomes 127.5.
                double m1 = 255d / (valueMax - valueMin);
                double m2 = -m1 * valueMin;
                res = srcImg.ScaleImage(m1, m2);
                res.MinMaxGray(res, 0, out min, out max, out range);

                // Pixels at or below 0 are painted 0 and pixels at or above 255 are painted 255.
                // Values outside the limits are therefore clamped rather than left out of range.
                HRegion region1 = res.Threshold(Math.Min(min, 0), 0);
                HRegion region2 = res.Threshold(255, Math.Max(255, max));

                res = region1.PaintRegion(res, 0, "fill");
                res = region2.PaintRegion(res, 255, "fill");

                return res;
            }
            catch
            {
                return srcImg;
            }
        }

        #region 手动选择ROL;
        /// <summary>
        /// 模式选择
        /// </summary>
        /// <param name="color"></param>
        /// <param name="rowBegin"></param>
        /// <param name="colBegin"></param>
        /// <param name="rowEnd"></param>
        /// <param name="colEnd"></param>
        public void DrawRectangle1Mod(string color, double row1, double col1, double row2, double col2, out double rowBegin, out double colBegin, out double rowEnd, out double colEnd)
        {
            try
            {
                // DrawModel is true only while the user edits the rectangle, which starts from the
                // given corners. Unlike DrawRectangle1, this overload leaves the control's own
                // mouse handlers attached.
                this.DrawModel = true;
                this.mCtrl_HWindow.Focus();
                hv_window.SetColor(color);
                hv_window.DrawRectangle1Mod(row1, col1, row2, col2, out rowBegin, out colBegin, out rowEnd, out colEnd);

                HRegion hv_Region = new HRegion();
                hv_Region.GenRectangle1(rowBegin, colBegin, rowEnd, colEnd);
                hv_Region.DispObj(this.hv_window);
                this.DrawModel = false;

            }
            catch (Exception ex)
            {
                // On failure every output is 0, the message goes to the status label and the draw
                // mode is ended.
                rowBegin = 0;
                colBegin = 0;
                rowEnd = 0;
                colEnd = 0;
                m_CtrlHStatusLabelCtrl.Text = ex.Message;
                this.DrawModel = false;
            }
        }

        private void ShowCross()
        {
            // Called after each new image in HobjectToHimage, so a checked crosshair is drawn
            // again over every image. Unchecked, only the menu text is reset and nothing is
            // removed.
            if (this.ShowCross_strip.Checked)
            {
                HXLDCont cross = new HXLDCont();
                // The centre row keeps its half (481 rows give 240.5), but the column is halved as
                // an int (641 columns give 320). The arm length is half the image height.
                cross.GenCrossContourXld(this.hv_imageHeight / 2d, this.hv_imageWidth / 2, this.hv_imageHeight / 2d, 0);
                viewWindow.displayHobject(cross);
                ShowCross_strip.Text = "隐藏十字线";
            }
            else
            {
                ShowCross_strip.Text = "显示十字线";
            }
        }

        private void ShowFocus()
        {
        }
        /// <summary>
        /// Click handler of the crosshair item. Because of CheckOnClick, Checked already holds the
        /// new state when this runs.
        /// </summary>
        private void ToggleCross()
        {
            if (this.ShowCross_strip.Checked)
            {
                HXLDCont cross = new HXLDCont();
                cross.GenCrossContourXld(this.hv_imageHeight / 2d, this.hv_imageWidth / 2, this.hv_imageHeight / 2d, 0);
                viewWindow.displayHobject(cross);
                ShowCross_strip.Text = "隐藏十字线";
            }
            else
            {
                //这个地方只能用最原始的数据，在设置过一次拉伸以后再设置就会拉伸两次了

                HobjectToHimage(this.Image);
                // The label is set after the image is passed back through HobjectToHimage, which
                // redraws it without the cross because the item is now unchecked.
                ShowCross_strip.Text = "显示十字线";
            }
        }
        #endregion
        private void SaveImage()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            // Any pixel type other than byte, such as real depth data, can be saved as TIFF or as
            // a PLY point cloud, while byte images are saved as BMP. The format is picked by
            // whether the file name contains ".tiff", ".ply" or ".bmp". Any other name, ".tif"
            // included, writes nothing.
            if ((string)this.hv_image.GetImageType() != "byte")
            {
                dialog.Filter = "TIFF图像|*.tiff|PLY图像|*.ply|所有文件|*.*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (string.IsNullOrEmpty(dialog.FileName))
                    {
                        return;
                    }
                    if (dialog.FileName.Contains(".tiff"))
                    {
                        this.hv_image.WriteImage("tiff", 0, dialog.FileName);
                    }
                    else if (dialog.FileName.Contains(".ply"))
                    {
                        DepthTOPoint(this.hv_image, dialog.FileName);
                    }
                }
            }
            else
            {
                dialog.Filter = "BMP图像|*.bmp|所有文件|*.*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (string.IsNullOrEmpty(dialog.FileName))
                    {
                        return;
                    }
                    if (dialog.FileName.Contains(".bmp"))
                    {
                        HalconDotNet.HOperatorSet.WriteImage(this.hv_image, "bmp", 0, dialog.FileName);
                    }
                }
            }

        }

        #endregion

        /// <summary>
        /// 窗口内图片自适应
        /// </summary>
        /// <param name="hw_Ctrl"></param>
        public void DispImageFit(HWindowControl hw_Ctrl)
        {
            try
            {
                // Fitting is left to viewWindow.resetWindowImage, and any error is swallowed so a
                // resize never throws.
                viewWindow.resetWindowImage();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 清除窗体显示
        /// </summary>
        public void ClearWindow()
        {
            try
            {

                // Invoke runs the clearing on the UI thread, so acquisition threads can call this.
                // It needs the control's handle to exist; otherwise the exception is only written
                // to the console.
                this.Invoke(new Action(
                         () =>
                         {
                             // Hiding the label and disabling the image-dependent menu items
                             // brings back the no-image state. The next image setter enables them
                             // again.
                             m_CtrlHStatusLabelCtrl.Visible = false;
                             barVisible_strip.Enabled = false;
                             fit_strip.Enabled = false;
                             saveImg_strip.Enabled = false;
                             saveWindow_strip.Enabled = false;
                             this.mCtrl_HWindow.HalconWindow.ClearWindow();
                             viewWindow.ClearWindow();
                         }));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The raw image last set. The status bar, saving, refreshWindow and the 3D export read it,
        /// never the pseudo-colour view.
        /// </summary>
        private HImage hv_image;
        /// <summary>
        /// Size of the last image. Bounds checks, the crosshair, zoom limits and the 3D coordinate
        /// images all use it.
        /// </summary>
        public int hv_imageWidth;
        public int hv_imageHeight;
        public HalconDotNet.HWindow hv_window;


        private string str_position;
        /// <summary>
        /// Text such as "640*480" that starts every status line.
        /// </summary>
        private string str_imgSize;

        private HRegion focusRegion;
        private double focusScore;

        public ViewWindow.ViewWindow viewWindow;
        public HalconDotNet.HWindowControl hWindowControl;
        /// <summary>
        /// 将halcon中HObjeect转换为显示的HImage，主要实现图像的显示与海康采集的图像显示等
        /// </summary>
        /// <param name="hobject"></param>
        public void HobjectToHimage(HObject hobject)
        {
            try
            {
                lock (imageLock)
                {
                    // A null or uninitialised object clears the window instead of keeping the old
                    // image on screen.
                    if (hobject == null || hobject.IsInitialized() == false) { ClearWindow(); return; }

                    // The format goes to the view helper, and the scale factors and depth band are
                    // copied before Image is set. The tiff pseudo-colour path in the setter then
                    // uses this image's values.
                    this.hImageEX = (HImageEX)hobject;
                    this.viewWindow._hWndControl.format = hImageEX.Format;
                    this.Scalex = hImageEX.ScaleX;
                    this.Scaley = hImageEX.ScaleY;
                    this.Scalez = hImageEX.ScaleZ;

                    this.S_min = hImageEX.S_min;
                    this.S_max = hImageEX.S_max;
                    // FullDomain widens the domain to the whole image, so a reduced domain from
                    // earlier processing does not cut off the display.
                    Image = new HImage(hobject).FullDomain();

                    ShowCross();
                }
            }
            catch
            {
                // Any exception above, including a failed cast to HImageEX, falls back to showing
                // the object as a plain image. The scale factors and band stay as they were.
                try
                {
                    lock (imageLock)
                    {
                        Image = new HImage(hobject).FullDomain();
                        ShowCross();
                    }
                }

                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 在窗口中显示HObject对象
        /// </summary>
        /// <param name="hObj"></param>
        public void DispObj(HObject hObj)
        {
            try
            {
                // Locking on the control serialises this with the other overlay calls (ShowString,
                // Dispstr, Visualize3d) that lock the same object.
                lock (this)
                {
                    viewWindow.displayHobject(hObj, null);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// 显示自定义颜色的HOBJECT图像
        /// </summary>
        /// <param name="hObj"></param>
        /// <param name="color"></param>
        public void DispObj(HObject hObj, string color)
        {
            try
            {
                lock (this)
                {
                    viewWindow.displayHobject(hObj, color);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public HRegion SetROI(HRegion region)
        {
            // Paints a region with a round brush until hv_Draw turns false. The caller sets
            // hv_Draw to true before calling and to false from another event. Application.DoEvents
            // on each pass lets that event run.
            this.mCtrl_HWindow.Focus();
            try
            {
                // The position readout is detached while painting and reattached on a normal exit.
                // The exception path returns null without reattaching it.
                this.mCtrl_HWindow.HMouseMove -= new HMouseEventHandler(HWindowControl_HMouseMove);
                this.DrawModel = true;
                double mouseRow = 0.0, mouseColumn = 0.0;
                int button = 0;
                while (this.hv_Draw)//如果保持drawbegin的请求和对draw的读取，可以避免冲突。
                {
                    Application.DoEvents();
                    try
                    {
                        hv_window.GetMpositionSubPix(out mouseRow, out mouseColumn, out button);
                        hv_window.GetPart(out this.current_beginRow, out this.current_beginCol,
                                   out this.current_endRow, out this.current_endCol);
                        // The brush radius is 1/100 of the diagonal of the visible part, so it
                        // keeps the same size on screen at any zoom. A part of 480 by 640 has a
                        // diagonal of 800 and gives a radius of 8.
                        double partDiagonal = Math.Sqrt(Math.Pow(this.current_endRow - this.current_beginRow, 2)
                            + Math.Pow(this.current_endCol - this.current_beginCol, 2));
                        this.brushRegion.GenCircle(mouseRow, mouseColumn, partDiagonal / 100.0);
                    }
                    catch (HalconException)
                    {
                        // If the mouse query fails, for example with the pointer outside the
                        // window, the button is treated as released and nothing is painted on that
                        // pass.
                        button = 0;
                    }


                    if (mouseRow >= 0 && mouseColumn >= 0)
                    {
                        // Only button code 1 (left) paints. region must not be null by then, or
                        // the exception path returns null.
                        if (button == 1)
                        {
                            switch (this.drawMode)
                            {
                                case 0: //添加模式
                                    // An uninitialised region takes a copy of the brush as its first
                                    // shape, so the next GenCircle of the brush does not move it.
                                    if (region.IsInitialized())
                                        region = region.Union2(this.brushRegion);
                                    else
                                        region = this.brushRegion.CopyObj(1, -1);
                                    break;
                                case 1://减去区域
                                    region = region.Difference(this.brushRegion);
                                    break;
                                default:
                                    MessageBox.Show("设置错误");
                                    break;
                            }
                        }
                    }
                    // With flushing off, the image and region are drawn together and appear at
                    // once when flushing is switched back on, so the region does not flicker.
                    HSystem.SetSystem("flush_graphic", "false");
                    this.hv_window.DispObj(this.hv_image);
                    this.hv_window.SetDraw("margin");
                    this.hv_window.SetLineWidth(1.0);
                    this.hv_window.SetColor("green");
                    if (region != null && region.IsInitialized())
                        this.hv_window.DispObj(region);
                    HSystem.SetSystem("flush_graphic", "true");
                    // The brush outline is drawn last, green when adding and gray when
                    // subtracting, so it stays above the region.
                    if (this.drawMode == 0) this.hv_window.SetColor("green");
                    else this.hv_window.SetColor("gray");
                    if (this.brushRegion != null && this.brushRegion.IsInitialized())
                        this.hv_window.DispObj(this.brushRegion);
                }
                this.DrawModel = false;
                this.mCtrl_HWindow.HMouseMove += new HMouseEventHandler(HWindowControl_HMouseMove);
                return region;
            }
            catch (Exception)
            {
                // Any exception in the loop gives null, and the region painted so far is lost.
                return null;
            }
        }

        public void DrawRectangle1(string color, out double rowBegin, out double colBegin, out double rowEnd, out double colEnd)
        {
            try
            {
                // The control's own up, move and wheel handlers are detached so panning or zooming
                // cannot change the window while HALCON's draw operator holds the mouse.
                this.ShieldMouseEvent();
                this.mCtrl_HWindow.Focus();
                this.DrawModel = true;
                hv_window.SetColor(color);
                // Blocks until the user finishes the rectangle in the window. The corners come
                // back in image coordinates.
                hv_window.DrawRectangle1(out rowBegin, out colBegin, out rowEnd, out colEnd);
                HRegion hv_Region = new HRegion();
                hv_Region.GenRectangle1(rowBegin, colBegin, rowEnd, colEnd);
                this.DrawModel = false;
                hv_Region.DispObj(this.hv_window);
                this.ReloadMouseEvent();
            }
            catch (Exception ex)
            {
                // On failure all outputs are 0, the message goes to the status bar, and the draw
                // mode and mouse handlers are restored.
                rowBegin = 0;
                colBegin = 0;
                rowEnd = 0;
                colEnd = 0;
                m_CtrlHStatusLabelCtrl.Text = ex.Message;
                this.DrawModel = false;
                this.ReloadMouseEvent();
            }
        }
        public void DrawLine(string color,
            out double beginRow, out double beginCol, out double endRow, out double endCol)
        {
            try
            {
                // The same steps as DrawRectangle1: shield, draw, show the result in the chosen
                // colour, reload.
                this.ShieldMouseEvent();
                this.mCtrl_HWindow.Focus();
                hv_window.SetColor(color);
                this.DrawModel = true;
                hv_window.DrawLine(out beginRow, out beginCol, out endRow, out endCol);
                this.DrawModel = false;
                hv_window.DispLine(beginRow, beginCol, endRow, endCol);
                this.ReloadMouseEvent();
            }
            catch (Exception ex)
            {
                beginRow = 0;
                beginCol = 0;
                endRow = 0;
                endCol = 0;
                m_CtrlHStatusLabelCtrl.Text = ex.Message;
                this.DrawModel = false;
                this.ReloadMouseEvent();
            }
        }

        /// <summary>
        /// 在图像上输出文字
        /// </summary>
        /// <param name="Row">输出文字行</param>
        /// <param name="Colcum">输出列</param>
        /// <param name="Color">输出颜色</param>
        /// <param name="Size">输出大小</param>
        /// <param name="Font">输出字体</param>
        /// <param name="stringname">文字内容</param>
        /// <param name="winstr">窗口号</param>
        public void ShowString(int Row, int Colcum, string Color, int Size,
             string Font, string stringname, string winstr)
        {
            try
            {
                lock (this)
                {
                    // Forwards to viewWindow.dispstring; winstr is passed through unchanged.
                    viewWindow.dispstring(Row, Colcum, Color, Size,
                     Font, stringname, winstr);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public void Dispstr(int Row, int Colcum, string Color, int Size,
            string Font, string stringname, string Meswin)
        {
            try
            {
                lock (this)
                {
                    // Forwards to viewWindow.dissmesse; Meswin is passed through unchanged.
                    viewWindow.dissmesse(Row, Colcum, Color, Size,
                     Font, stringname, Meswin);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public void Dispstr(int Row, int Colcum, string Color, int Size,
            string Font, string stringname)
        {
            try
            {
                lock (this)
                {
                    // Same as the seven-argument overload with "window" fixed as the last
                    // argument.
                    viewWindow.dissmesse(Row, Colcum, Color, Size,
                     Font, stringname, "window");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        public void Visualize3d(HTuple hv_ObjectModel3D, HTuple hv_CamParam, HTuple hv_PoseIn,
       HTuple hv_GenParamName, HTuple hv_GenParamValue, HTuple hv_Title, HTuple hv_Label, HTuple hv_Information,
       out HTuple hv_PoseOut)
        {
            // Unlike the other display methods, this has no try block, so errors from
            // viewWindow.Visualize3Dmodel reach the caller. hv_PoseOut is assigned only if that
            // call returns.
            lock (this)
            {
                viewWindow.Visualize3Dmodel(hv_ObjectModel3D, hv_CamParam, hv_PoseIn, hv_GenParamName,
                    hv_GenParamValue, hv_Title, hv_Label, hv_Information,
                     out hv_PoseOut);
            }
        }

        #region 鼠绘制环框
        /// <summary>
        /// 屏蔽自己的鼠标控制事件，防止和自带的拖动冲突
        /// </summary>
        public void ShieldMouseEvent()
        {
            // Must be paired with ReloadMouseEvent: each Reload adds one more subscription per
            // handler, and each Shield removes one.
            this.mCtrl_HWindow.ContextMenuStrip = null;
            this.mCtrl_HWindow.HMouseUp -= new HMouseEventHandler(mCtrl_HWindow_HMouseUp);
            this.mCtrl_HWindow.HMouseMove -= new HMouseEventHandler(HWindowControl_HMouseMove);
            this.mCtrl_HWindow.HMouseWheel -= new HMouseEventHandler(HWindowControl_HMouseWheel);
        }
        /// <summary>
        /// 将自己控制的鼠标控制事件重新加入
        /// </summary>
        public void ReloadMouseEvent()
        {
            this.mCtrl_HWindow.ContextMenuStrip = this.hv_MenuStrip;
            // This attaches mCtrl_HWindow_HMouseUp, which InitializeComponent does not subscribe.
            // Its release handling starts after the first Shield and Reload pair.
            this.mCtrl_HWindow.HMouseUp += new HMouseEventHandler(mCtrl_HWindow_HMouseUp);
            this.mCtrl_HWindow.HMouseMove += new HMouseEventHandler(HWindowControl_HMouseMove);
            this.mCtrl_HWindow.HMouseWheel += new HMouseEventHandler(HWindowControl_HMouseWheel);
        }
        #endregion
        #endregion

        #region 伪色调整

        private void trackBar_limitDown_Scroll(object sender, EventArgs e)
        {
            // The bars are kept strictly ordered by pushing the other bar. With the upper bar at
            // 82000, dragging the lower one to 85000 moves the upper one to 85001. When 3D view is
            // on, only it is refreshed; otherwise the pseudo-colour view is refreshed if on.
            if (!(this.trackBar_limitUp.Value > this.trackBar_limitDown.Value))
            {
                this.trackBar_limitUp.Value = this.trackBar_limitDown.Value + 1;

            }
            if (this.view3D_strip.Checked)
            {
                view3D_CheckedChanged(sender, e);
            }
            else if (this.ImgToDepthColor.Checked)
            {
                ImgToDepthColor_CheckedChanged(sender, e);
            }
        }
        private void trackBar_limitUp_Scroll(object sender, EventArgs e)
        {
            // Mirrors the lower-bar handler: the lower bar is pushed to one below the upper bar
            // before the active view is refreshed.
            if (!(this.trackBar_limitDown.Value < this.trackBar_limitUp.Value))
            {
                this.trackBar_limitDown.Value = this.trackBar_limitUp.Value - 1;
            }
            if (this.view3D_strip.Checked)
            {
                view3D_CheckedChanged(sender, e);
            }
            else if (this.ImgToDepthColor.Checked)
            {
                ImgToDepthColor_CheckedChanged(sender, e);
            }
        }

        #endregion
        #region 事件


        /// <summary>
        /// 字符更改时正常应该通知，这个字符已经改变，因为他自己变成的第二种字符模式的波动，暂时不理.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event DTextStrChanged TextStrChanged;

        /// <summary>
        /// 对招牌匾的操作触发事件通知用户
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Imageid_TextChanged(object sender, EventArgs e)
        {
            // Label text is copied into TextStr unless it equals DefaultText or is already
            // TextStr. TextStrChanged is raised on every label change either way.
            if (this.Imageid.Text != DefaultText && this.Imageid.Text != TextStr)
                this.TextStr = this.Imageid.Text;
            if (TextStrChanged != null)
                TextStrChanged(TextStr);
        }
        private void Imageid_MouseDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// 属性字符，可以自定义客户当前显示的文字
        /// </summary>
        public String TextStr
        {
            get
            {
                return _text;
            }
            set
            {
                // An empty value shows DefaultText in the label but stores the empty string.
                // Setting the label text raises Imageid_TextChanged, which raises TextStrChanged.
                if (value == String.Empty)
                {
                    this.Imageid.Text = DefaultText;
                    _text = value;
                }
                else
                {
                    _text = value;
                    this.Imageid.Text = _text;
                }
            }
        }

        /// <summary>
        /// 鼠标双击触发事件  坐标点X，Y说明的是鼠标点击点的坐标X，Y ，绝对位置 X，Y 或者 X（Col）和 Y（Row）说明的是以中心为原点的坐标；
        /// 适合控件自定义坐标的情况；
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event clickDouble HDoubleclick;
        private void mCtrl_HWindow_HMouseDown_1(object sender, HMouseEventArgs e)
        {
            // Only a double click (two clicks) fires HDoubleclick.
            if (e.Clicks == 2)
            {

                try
                {
                    // The position is read here only while the status label is hidden. When it is
                    // visible, the mouse-move handler keeps positionRow and positionColumn up to
                    // date.
                    if (hv_image != null && hv_image.IsInitialized() && hv_window.IsInitialized() && !m_CtrlHStatusLabelCtrl.Visible)
                    {
                        hv_window.GetMpositionSubPix(out positionRow, out positionColumn, out button_state);
                    }
                    // Passes the absolute row and column, then offsets from the image centre. On a
                    // 480 by 640 image a click at row 100, column 400 gives offsets of -140 and
                    // 80. The centre uses integer halves, so 641 columns give 320.
                    if (HDoubleclick != null) HDoubleclick(positionRow, positionColumn, positionRow - this.hv_imageHeight / 2, positionColumn - this.hv_imageWidth / 2);


                }
                catch
                { }

            }
        }

        /// <summary>
        /// 属性字符，可以自定义显示到label的字符
        /// </summary>
        public String DefaultText
        {
            get
            {
                return _defaultText;
            }
            set
            {
                _defaultText = value;
            }
        }
        #endregion

        /// <summary>
        /// Raised after every wheel zoom and pan step, so subscribers can redraw overlays on the
        /// new part.
        /// </summary>
        public event DelegateRePaint RePaint;

        private void mCtrl_HWindow_HMouseUp_1(object sender, HMouseEventArgs e)
        {

        }
        /// <summary>
        /// 设置伪色调整控件的最大值，用于调整3D产生最大Z值时，匹配3D函数
        /// </summary>
        public int i3DMaxvalue
        {
            set
            {
                // Both bars get the new maximum and the upper bar moves to it, so the upper limit
                // starts at the top of the new range.
                trackBar_limitUp.Maximum = value;
                trackBar_limitDown.Maximum = value;
                trackBar_limitUp.Value = value;
            }
        }

        /// <summary>
        /// 设置伪色调整控件的最小值，
        /// 用于调整3D产生最大Z值时，匹配3D函数
        /// </summary>
        public int i3DMinvalue
        {
            set
            {
                // Both bars get the new minimum and the lower bar moves to it, so the lower limit
                // starts at the bottom of the new range.
                trackBar_limitUp.Minimum = value;
                trackBar_limitDown.Minimum = value;
                trackBar_limitDown.Value = value;
            }
        }

        private void HWindow_Final_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The inner HALCON control is sized to the whole user control, and its own
                // SizeChanged handler then refits the image.
                if (this != null && this.hWindowControl != null)
                {
                    this.hWindowControl.Height = this.Height;
                    this.hWindowControl.Width = this.Width;
                }
            }
            catch { }
        }

        #region 返回坐标
        private async Task<Tuple<double, double, int>> GetMpositionAsync()
        {
            try
            {
                // After a 100 ms delay the mouse is queried on a thread-pool thread. The query
                // runs only while an image is shown and the status label is visible, and a failed
                // query sets row, column and button to 0.
                await Task.Delay(100);
                await Task.Run(() =>
                {
                    if (hv_image != null && hv_image.IsInitialized() && hv_window.IsInitialized() && this.m_CtrlHStatusLabelCtrl.Visible)
                    {
                        try
                        {
                            hv_window.GetMpositionSubPix(out this.positionRow, out this.positionColumn, out button_state);
                        }
                        catch (Exception)
                        {
                            this.positionRow = this.positionColumn = this.button_state = 0;
                        }
                    }
                });


            }

            catch { };
            // The fields are returned as they stand, so a skipped query reports the previous
            // position.
            return Tuple.Create(positionRow, positionColumn, button_state);
        }
        #endregion

        #region 鼠标事件

        private void HWindowControl_HMouseWheel(object sender, HMouseEventArgs e)
        {
            int button = 0;
            // No zoom happens without an image or in 3D view.
            if (hv_image != null && hv_image.IsInitialized() && !b_3Dview)
            {
                try
                {
                    hv_window.GetMpositionSubPix(out mposition_row, out mposition_col, out button);
                    hv_window.GetPart(out current_beginRow, out current_beginCol, out current_endRow, out current_endCol);
                }
                catch (Exception)
                {
                }

                // Zooming in moves each edge of the part 10% of the way towards the mouse. Rows
                // 0..480 with the mouse at row 240 become 24..456.
                if (e.Delta > 0)
                {
                    //放大：以鼠标位置为中心缩小显示区域
                    zoom_beginRow = (int)(current_beginRow + (mposition_row - current_beginRow) * 0.1);
                    zoom_beginCol = (int)(current_beginCol + (mposition_col - current_beginCol) * 0.1);
                    zoom_endRow = (int)(current_endRow - (current_endRow - mposition_row) * 0.1);
                    zoom_endCol = (int)(current_endCol - (current_endCol - mposition_col) * 0.1);
                }
                else
                {
                    //缩小：以鼠标位置为中心扩大显示区域
                    bool tooSmall = false;
                    int winWidth = mCtrl_HWindow.WindowSize.Width;
                    int winHeight = mCtrl_HWindow.WindowSize.Height;
                    // Zooming out is refused when a previous zoom is set and was already too deep,
                    // off the image or too wide. A zero in any zoom field counts as not set, and
                    // then zooming out is always allowed.
                    bool zoomSet = zoom_endRow != 0 && zoom_beginRow != 0 && zoom_endCol != 0 && zoom_beginCol != 0;
                    if (zoomSet)
                    {
                        tooSmall = winHeight / (zoom_endRow - zoom_beginRow) > 500 || winWidth / (zoom_endCol - zoom_beginCol) > 500;
                    }
                    bool outOfImage = !(zoom_beginRow < hv_imageHeight && zoom_endRow > 0 && zoom_beginCol < hv_imageWidth) || zoom_endCol < 0;
                    bool tooLarge = zoom_endRow - zoom_beginRow > hv_imageHeight * 20 || zoom_endCol - zoom_beginCol > hv_imageWidth * 20;
                    if (!tooSmall && (!zoomSet || !(outOfImage || tooLarge)))
                    {
                        // Edges move away from the mouse by 1/0.9. Rows 24..456 with the mouse at
                        // 240 go back to 0..480, undoing one zoom-in step.
                        zoom_beginRow = (int)(mposition_row - (mposition_row - current_beginRow) / 0.9);
                        zoom_beginCol = (int)(mposition_col - (mposition_col - current_beginCol) / 0.9);
                        zoom_endRow = (int)(mposition_row + (current_endRow - mposition_row) / 0.9);
                        zoom_endCol = (int)(mposition_col + (current_endCol - mposition_col) / 0.9);
                    }
                }

                try
                {
                    int winWidth = mCtrl_HWindow.WindowSize.Width;
                    int winHeight = mCtrl_HWindow.WindowSize.Height;
                    // The new part is applied only if it overlaps the image, spans no more than 20
                    // times the image size and shows at most 500 window pixels per image pixel. A
                    // zero span makes the integer division throw, which lands in the catch and
                    // refits the image.
                    bool outOfImage = !(zoom_beginRow < hv_imageHeight && zoom_endRow > 0 && zoom_beginCol < hv_imageWidth) || zoom_endCol < 0;
                    bool tooLarge = zoom_endRow - zoom_beginRow > hv_imageHeight * 20 || zoom_endCol - zoom_beginCol > hv_imageWidth * 20;
                    bool tooSmall = winHeight / (zoom_endRow - zoom_beginRow) > 500 || winWidth / (zoom_endCol - zoom_beginCol) > 500;
                    if (!(outOfImage || tooLarge) && !tooSmall)
                    {
                        HSystem.SetSystem("flush_graphic", "false");
                        HSystem.SetSystem("flush_graphic", "true");
                        // The column span is worked out again from the row span and the window's
                        // aspect ratio, so pixels stay square. In a 395 by 304 window, a row span
                        // of 432 gives a column span of 561.
                        zoom_endCol = zoom_beginCol + (zoom_endRow - zoom_beginRow) * winWidth / winHeight;
                        hv_window.SetPart(zoom_beginRow, zoom_beginCol, zoom_endRow, zoom_endCol);
                    }
                    if (RePaint != null)
                    {
                        RePaint();
                    }
                }
                catch (Exception)
                {
                    DispImageFit(mCtrl_HWindow);
                }
            }
        }

        private async void HWindowControl_HMouseMove(object sender, HMouseEventArgs e)
        {
            #region 位置显示检索
            double mouseX = e.X, mouseY = e.Y;
            // e.X and e.Y are checked against the image size, and nothing happens outside the
            // image.
            bool outOfX = mouseX < 0 || mouseX >= this.hv_imageWidth;
            bool outOfY = mouseY < 0 || mouseY >= this.hv_imageHeight;


            if (outOfX || outOfY) return;
            //实时位置信息=========
            if (hv_image != null && hv_image.IsInitialized() && hv_window.IsInitialized() && this.m_CtrlHStatusLabelCtrl.Visible)
            {
                try
                {

                    int mouseButton = 0;
                    HTuple channels;

                    HOperatorSet.CountChannels(this.hv_image, out channels);

                    double mouseRow, mouseColumn;
                    try
                    {
                        // The position comes from GetMpositionAsync, so the status line lags the
                        // pointer by at least its 100 ms delay. The handler is async void, so this
                        // line returns control to the UI loop while it waits.
                        Tuple<double, double, int> position = await this.GetMpositionAsync();
                        mouseRow = position.Item1;
                        mouseColumn = position.Item2;
                        mouseButton = position.Item3;
                    }
                    catch (Exception)
                    {
                        mouseRow = mouseColumn = 0;
                    }
                    // Rows and columns are written with four integer digits and one decimal, for
                    // example "ROW: 0120.5, COLUMN: 0300.0".
                    str_position = String.Format("ROW: {0:0000.0}, COLUMN: {1:0000.0}",
                        mouseRow, mouseColumn);
                    //灰度值和RGB值
                    if (b_3Dview == false)
                    {
                        try
                        {
                            if ((int)channels == 1)
                            {
                                if (this.hv_image != null && this.hv_image.IsInitialized())
                                {
                                    // Grey values are read only strictly inside the image. Row 0
                                    // and column 0 leave the previous value text in place.
                                    if (mouseRow > 0 && mouseColumn > 0 && mouseRow < this.hv_imageHeight && mouseColumn < this.hv_imageWidth)
                                    {
                                        double gray = this.hv_image.GetGrayval((int)mouseRow, (int)mouseColumn);
                                        str_value = string.Format("Val: {0:000.000}", gray);
                                    }
                                }
                            }
                            else if ((int)channels == 3)
                            {
                                if (mouseRow > 0 && mouseColumn > 0 && mouseRow < this.hv_imageHeight && mouseColumn < this.hv_imageWidth)
                                {
                                    // Each of the three channels is pulled out and read at the
                                    // same pixel, giving one value per channel.
                                    HImage hv_ImageR = this.hv_image.AccessChannel(1);
                                    HImage hv_ImageG = this.hv_image.AccessChannel(2);
                                    HImage hv_ImageB = this.hv_image.AccessChannel(3);
                                    double red, green, blue;
                                    red = hv_ImageR.GetGrayval((int)mouseRow, (int)mouseColumn);
                                    green = hv_ImageG.GetGrayval((int)mouseRow, (int)mouseColumn);
                                    blue = hv_ImageB.GetGrayval((int)mouseRow, (int)mouseColumn);
                                    str_value = string.Format("Val: ({0:000.000}, {1:000.000}, {2:000.000})",
                                         red, green, blue);
                                }
                            }
                            else
                            {
                                str_value = "";
                            }
                            // The status line joins the image size, position and value text, for
                            // example "640*480 | ROW: ... | Val: 012.000".
                            m_CtrlHStatusLabelCtrl.Text = this.str_imgSize + " | " + str_position + " | " + str_value;
                        }

                        catch (Exception)
                        {
                        }
                    }
                    // The switch uses the button code from the HALCON mouse query. 1 turns or
                    // pans, 9 (1 plus the 8 bit) scales and 17 (1 plus the 16 bit) moves, the last
                    // two only in 3D view.
                    switch (mouseButton)
                    {
                        #region 无操作
                        case 0:
                            {
                                this.Cursor = Cursors.Default;
                                break;
                            }
                        #endregion
                        #region 单左键
                        case 1:
                            {
                                if (b_3Dview == true)
                                {
                                    this.hv_window.UpdateWindowPose(hv_lastCol, hv_lastRow, mouseColumn, mouseRow, "rotate");
                                    this.hv_window.DispObj(this.ImgView);
                                }
                                else if ((b_3Dview == false) && (b_leftButton == true))
                                {
                                    this.Cursor = Cursors.Hand;
                                    HSystem.SetSystem("flush_graphic", "false");
                                    hv_window.ClearWindow();
                                    HSystem.SetSystem("flush_graphic", "true");
                                    this.hv_window.SetPaint(new HTuple("default"));
                                    // Panning shifts all four part edges by the mouse offset from
                                    // start_position, so the part keeps its size.
                                    this.zoom_beginCol = zoom_beginCol - (int)(mouseColumn - this.start_positionColumn);
                                    this.zoom_beginRow = zoom_beginRow - (int)(mouseRow - this.start_positionRow);
                                    this.zoom_endCol = zoom_endCol - (int)(mouseColumn - this.start_positionColumn);
                                    this.zoom_endRow = zoom_endRow - (int)(mouseRow - this.start_positionRow);
                                    this.hv_window.SetPart(this.zoom_beginRow, this.zoom_beginCol, this.zoom_endRow, this.zoom_endCol);

                                    this.hv_window.DispObj(this.ImgView);
                                    if (RePaint != null)
                                    {
                                        RePaint();
                                    }
                                }
                                break;
                            }
                        #endregion
                        #region 单右键
                        case 2:
                            {
                                break;
                            }
                        #endregion
                        #region 0x8 CONTROL
                        case 9:
                            {
                                //0x8 CONTROL键
                                if (b_3Dview == true)
                                {
                                    this.hv_window.UpdateWindowPose(hv_lastCol, hv_lastRow, mouseColumn, mouseRow, "scale");
                                    this.hv_window.DispImage(this.ImgView);
                                }
                                break;
                            }
                        #endregion
                        #region 0x10 SHIFT键
                        case 17:
                            {
                                if (b_3Dview == true)
                                {
                                    //0x10 SHIFT键
                                    this.hv_window.UpdateWindowPose(hv_lastCol, hv_lastRow, mouseColumn, mouseRow, "move");
                                    this.hv_window.DispImage(this.ImgView);
                                }
                                break;
                            }
                            #endregion
                    }
                    // UpdateWindowPose receives column before row, for the last position as for
                    // the current one, so the next pose update gets a matching pair.
                    hv_lastRow = mouseRow; hv_lastCol = mouseColumn;
                }
                catch
                {
                }
            }
            #endregion
        }

        private void mCtrl_HWindow_HMouseDown(object sender, HMouseEventArgs e)
        {
        }

        private void mCtrl_HWindow_HMouseUp(object sender, HMouseEventArgs e)
        {
            try
            {
                switch (e.Button)
                {
                    #region 鼠标左键被松开：停止图像拖动！
                    // A left release resets the cursor and ends panning in the mouse-move handler.
                    case MouseButtons.Left:
                        {
                            this.Cursor = Cursors.Default;
                            b_leftButton = false;//鼠标左键拖动松开  False OR 0
                            break;
                        }
                    #endregion
                    #region 鼠标右键被松开
                    case MouseButtons.Right:
                        {
                            b_rightButton = false;
                            break;
                        }
                    #endregion
                    #region 鼠标中键被松开
                    case MouseButtons.Middle:

                        break;
                        #endregion
                }
            }
            catch (Exception ex)
            {
                m_CtrlHStatusLabelCtrl.Text = ex.Message;
            }
        }
        #endregion

        #region 背景颜色设置

        private void win_BackColorChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem strip = sender as ToolStripMenuItem;
            // The menu item's new checked state picks black or the same dark gray the constructor
            // sets. The window is then redrawn so the new background shows.
            if (strip.Checked)
            {
                this.mCtrl_HWindow.HalconWindow.SetWindowParam("background_color", "black");
            }
            else
            {
                this.mCtrl_HWindow.HalconWindow.SetWindowParam("background_color", "#282828");
            }
            this.refreshWindow();
        }
        /// <summary>
        /// 20240401 添加属性刷新的统一函数
        /// </summary>
        public void refreshWindow()
        {
            // The window is cleared with flushing off so the empty window is never shown. The raw
            // hv_image is then drawn straight to the window, without pseudo-colour, the view
            // helper or overlays.
            HSystem.SetSystem("flush_graphic", "false");
            this.hv_window.ClearWindow();
            HSystem.SetSystem("flush_graphic", "true");
            if (this.hv_image != null && this.hv_image.IsInitialized())
            {
                this.hv_window.DispObj(this.hv_image);
            }
        }
        #endregion

        private void mCtrl_HWindow_MouseLeave(object sender, EventArgs e)
        {
            // Lets the view helper react when the pointer leaves the HALCON control.
            viewWindow.mouseleave();
        }


        #region HALCON内置函数

        /// <summary>
        /// The image drawn in pseudo-colour and 3D modes and by panning. It goes back to the raw
        /// image only when both modes are off.
        /// </summary>
        private HImage ImgView;
        internal HImage DeepValueImage(HImage Himage)
        {
            try
            {
                // Working fields that Dispose or earlier errors may have left null are created
                // again, so the steps below always have objects to assign to.
                if (hRegion == null) hRegion = new HRegion();
                if (InputImageOri == null) InputImageOri = new HImage();
                if (hRegion2 == null) hRegion2 = new HRegion();
                if (h_imageR == null) h_imageR = new HImage();
                if (h_imageG == null) h_imageG = new HImage();
                if (h_imageB == null) h_imageB = new HImage();
                double mMinValue = 0.0, mMaxValue = 0.0, mRange = 0.0;
                hRegion = Himage.GetDomain();
                Himage.MinMaxGray(hRegion, 0, out mMinValue, out mMaxValue, out mRange);
                HTuple hv_R, hv_G, hv_B;
                this.GenMyLut(out hv_R, out hv_G, out hv_B);

                InputImageOri = Himage.Clone();
                #region 试
                // The depth band is cut to [S_min, S_max] the same way as in DepthTOPoint. If the
                // whole image lies below S_min, the maximum becomes S_min + 1, so the threshold
                // range runs from low to high.
                if (mMinValue < S_min)
                {
                    if (mMaxValue > S_max)
                    {
                        hRegion2 = InputImageOri.Threshold(S_min, S_max);
                        Himage.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                    }
                    else
                    {
                        if (mMaxValue < S_min)
                        {
                            mMaxValue = S_min + 1;
                        }
                        hRegion2 = InputImageOri.Threshold(S_min, mMaxValue);
                        Himage.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                    }
                }
                else
                {
                    if (mMaxValue > S_max)
                    {
                        hRegion2 = InputImageOri.Threshold(mMinValue, S_max);
                        Himage.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                    }
                }

                //Operation to Scale Image-3D depth data
                hRegion2 = InputImageOri.Threshold(mMinValue, mMaxValue);


                // Depth is multiplied by Scalez before stretching. If the band region is empty, it
                // is taken again on the scaled image so ReduceDomain gets a region.
                InputImageOri = InputImageOri.ScaleImage(Scalez, 0);
                InputImageOri.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                if (hRegion2.Area == 0)
                    hRegion2 = InputImageOri.Threshold(mMinValue, mMaxValue);
                InputImageOri = InputImageOri.ReduceDomain(hRegion2);

                InputImageOri.MinMaxGray(hRegion2, 0, out mMinValue, out mMaxValue, out mRange);
                // Stretches the scaled depth so the minimum becomes 0 and the maximum 255. With a
                // minimum of 2 and a maximum of 4, multiply is 127.5 and add is -255, so a value
                // of 3 maps to 127.5 before conversion to byte.
                double multiply = 255 / (mMaxValue - mMinValue);
                double add = -1 * multiply * mMinValue;
                InputImageOri = InputImageOri.ScaleImage(multiply, add);
                InputImageOri = InputImageOri.ConvertImageType("byte");
                #endregion
                // Each byte value is looked up in the three GenMyLut tables and the results are
                // joined into one RGB image. Low depth shows blue and high depth red.
                h_imageR = InputImageOri.LutTrans(hv_R);
                h_imageG = InputImageOri.LutTrans(hv_G);
                h_imageB = InputImageOri.LutTrans(hv_B);
                Himage = h_imageR.Compose3(h_imageG, h_imageB);

                return Himage;
            }
            catch (Exception)
            {
                // Any HALCON error returns the input unchanged, so the Image setter then shows the
                // raw image.
                return Himage;
            }
        }

        /// <summary>
        /// 生成伪色查找表
        /// </summary>
        /// <param name="hv_R"></param>
        /// <param name="hv_G"></param>
        /// <param name="hv_B"></param>
        internal void GenMyLut(out HTuple hv_R, out HTuple hv_G, out HTuple hv_B)
        {
            // Local control variables 
            HTuple hv_StartSegment = new HTuple(), hv_EndSegment = new HTuple();
            // Builds 256-entry red, green and blue tables in four linear segments of 64 entries.
            // They run blue to cyan, cyan to green, green to yellow, then yellow to red.
            HTuple hv_NumSegment = new HTuple(), hv_i = new HTuple();
            // Initialize local and output iconic variables 
            hv_R = new HTuple();
            hv_G = new HTuple();
            hv_B = new HTuple();
            try
            {
                //表格有256个颜色级别
                hv_StartSegment.Dispose();
                hv_StartSegment = 0;
                hv_EndSegment.Dispose();
                hv_EndSegment = 255;
                //线性插值，线段数分成四段，
                hv_NumSegment.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    // (255 + 1 - 0) / 4.0 gives 64, kept as a real so the ramp divisions below are
                    // not integer divisions.
                    hv_NumSegment = 1.0 * ((hv_EndSegment + 1 - hv_StartSegment) / 4.0).TupleInt();
                }

                hv_R.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    // Each table starts as the identity 0..255, and the loops then write every
                    // entry.
                    hv_R = HTuple.TupleGenSequence(0, 255, 1);
                }
                hv_G.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    hv_G = HTuple.TupleGenSequence(0, 255, 1);
                }
                hv_B.Dispose();
                using (HDevDisposeHelper dh = new HDevDisposeHelper())
                {
                    hv_B = HTuple.TupleGenSequence(0, 255, 1);
                }
                // Entries 0..63: red 0, blue 255, green rising. Entry 32 gives 32 / 64 * 255 =
                // 127.5, truncated to 127, and entry 63 gives 251.
                HTuple end_val91 = (hv_StartSegment - 1) + hv_NumSegment;
                HTuple step_val91 = 1;
                for (hv_i = hv_StartSegment; hv_i.Continue(end_val91, step_val91); hv_i = hv_i.TupleAdd(step_val91))
                {
                    if (hv_R == null)
                        hv_R = new HTuple();
                    hv_R[hv_i] = 0;
                    if (hv_G == null)
                        hv_G = new HTuple();
                    hv_G[hv_i] = ((hv_i - hv_StartSegment) / hv_NumSegment * 255).TupleInt()
                        ;
                    if (hv_B == null)
                        hv_B = new HTuple();
                    hv_B[hv_i] = 255;
                }
                // Entries 64..127: green 255, red 0, blue falling from 255 to 3 (63 / 64 of the
                // way).
                HTuple end_val95 = (hv_StartSegment - 1) + (2 * hv_NumSegment);
                HTuple step_val95 = 1;
                for (hv_i = hv_StartSegment + hv_NumSegment; hv_i.Continue(end_val95, step_val95); hv_i = hv_i.TupleAdd(step_val95))
                {
                    if (hv_R == null)
                        hv_R = new HTuple();
                    hv_R[hv_i] = 0;
                    if (hv_G == null)
                        hv_G = new HTuple();
                    hv_G[hv_i] = 255;
                    if (hv_B == null)
                        hv_B = new HTuple();
                    hv_B[hv_i] = (255 * (1 - ((hv_i - (hv_StartSegment + hv_NumSegment)) / hv_NumSegment))).TupleInt()
                        ;
                }
                // Entries 128..191: green 255, blue 0, red rising from 0 to 251.
                HTuple end_val99 = (hv_StartSegment - 1) + (3 * hv_NumSegment);
                HTuple step_val99 = 1;
                for (hv_i = hv_StartSegment + (2 * hv_NumSegment); hv_i.Continue(end_val99, step_val99); hv_i = hv_i.TupleAdd(step_val99))
                {
                    if (hv_R == null)
                        hv_R = new HTuple();
                    hv_R[hv_i] = ((hv_i - (hv_StartSegment + (2 * hv_NumSegment))) / hv_NumSegment * 255).TupleInt()
                        ;
                    if (hv_G == null)
                        hv_G = new HTuple();
                    hv_G[hv_i] = 255;
                    if (hv_B == null)
                        hv_B = new HTuple();
                    hv_B[hv_i] = 0;
                }
                // Entries 192..255: red 255, blue 0, green falling from 255 to 3. This loop ends
                // at EndSegment so the last entry is covered.
                HTuple end_val103 = hv_EndSegment;
                HTuple step_val103 = 1;
                for (hv_i = hv_StartSegment + (3 * hv_NumSegment); hv_i.Continue(end_val103, step_val103); hv_i = hv_i.TupleAdd(step_val103))
                {
                    if (hv_R == null)
                        hv_R = new HTuple();
                    hv_R[hv_i] = 255;
                    if (hv_G == null)
                        hv_G = new HTuple();
                    hv_G[hv_i] = (255 * (1 - ((hv_i - (hv_StartSegment + (3 * hv_NumSegment))) / hv_NumSegment))).TupleInt()
                        ;
                    if (hv_B == null)
                        hv_B = new HTuple();
                    hv_B[hv_i] = 0;
                }
                hv_StartSegment.Dispose();
                hv_EndSegment.Dispose();
                hv_NumSegment.Dispose();
                hv_i.Dispose();

                return;
            }
            catch (HalconException)
            {
                // On a HALCON error only the local tuples are released, and the output tables may
                // be left partly filled.
                hv_StartSegment.Dispose();
                hv_EndSegment.Dispose();
                hv_NumSegment.Dispose();
                hv_i.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// 释放方法的参数列表
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The child components and the menu strip are released first, and one mouse-move
            // subscription is removed. The native HALCON window is then disposed before the base
            // class.
            if (disposing && (components != null))
            {
                components.Dispose();
                this.hv_MenuStrip.Dispose();
                this.mCtrl_HWindow.HMouseMove -= new HMouseEventHandler(HWindowControl_HMouseMove);
            }
            if (disposing && (hv_window != null))
            {
                this.hv_window.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer setup of the child controls. The track bars share a minimum of 72000 and the
        /// upper bar allows up to 108000. The panel starts hidden, and the HALCON control is added
        /// last and is not docked, so HWindow_Final_SizeChanged sizes it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HWindow_Final));
            this.m_CtrlImageList = new System.Windows.Forms.ImageList(this.components);
            this.mCtrl_HWindow = new HalconDotNet.HWindowControl();
            this.label1 = new System.Windows.Forms.Label();
            this.Imageid = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.trackBar_limitDown = new System.Windows.Forms.TrackBar();
            this.trackBar_limitUp = new System.Windows.Forms.TrackBar();
            this.m_CtrlHStatusLabelCtrl = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_limitDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_limitUp)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CtrlImageList
            // 
            this.m_CtrlImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_CtrlImageList.ImageStream")));
            this.m_CtrlImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.m_CtrlImageList.Images.SetKeyName(0, "TableIcon.png");
            this.m_CtrlImageList.Images.SetKeyName(1, "PicturesIcon.png");
            // 
            // mCtrl_HWindow
            // 
            this.mCtrl_HWindow.BackColor = System.Drawing.Color.Black;
            this.mCtrl_HWindow.BorderColor = System.Drawing.Color.Black;
            this.mCtrl_HWindow.Cursor = System.Windows.Forms.Cursors.Default;
            this.mCtrl_HWindow.ImagePart = new System.Drawing.Rectangle(0, 0, 640, 480);
            this.mCtrl_HWindow.Location = new System.Drawing.Point(0, 0);
            this.mCtrl_HWindow.Margin = new System.Windows.Forms.Padding(0);
            this.mCtrl_HWindow.Name = "mCtrl_HWindow";
            this.mCtrl_HWindow.Size = new System.Drawing.Size(395, 304);
            this.mCtrl_HWindow.TabIndex = 0;
            this.mCtrl_HWindow.WindowSize = new System.Drawing.Size(395, 304);
            this.mCtrl_HWindow.HMouseMove += new HalconDotNet.HMouseEventHandler(this.HWindowControl_HMouseMove);
            this.mCtrl_HWindow.HMouseDown += new HalconDotNet.HMouseEventHandler(this.mCtrl_HWindow_HMouseDown_1);
            this.mCtrl_HWindow.HMouseUp += new HalconDotNet.HMouseEventHandler(this.mCtrl_HWindow_HMouseUp_1);
            this.mCtrl_HWindow.HMouseWheel += new HalconDotNet.HMouseEventHandler(this.HWindowControl_HMouseWheel);
            this.mCtrl_HWindow.MouseLeave += new System.EventHandler(this.mCtrl_HWindow_MouseLeave);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Black;
            this.label1.Dock = System.Windows.Forms.DockStyle.Right;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(353, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 17);
            this.label1.TabIndex = 4;
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Imageid
            // 
            this.Imageid.AutoSize = true;
            this.Imageid.BackColor = System.Drawing.Color.Transparent;
            this.Imageid.Dock = System.Windows.Forms.DockStyle.Left;
            this.Imageid.ForeColor = System.Drawing.Color.White;
            this.Imageid.Location = new System.Drawing.Point(0, 0);
            this.Imageid.Name = "Imageid";
            this.Imageid.Size = new System.Drawing.Size(0, 12);
            this.Imageid.TabIndex = 5;
            this.Imageid.TextChanged += new System.EventHandler(this.Imageid_TextChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.trackBar_limitDown);
            this.panel1.Controls.Add(this.trackBar_limitUp);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(353, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(42, 304);
            this.panel1.TabIndex = 3;
            this.panel1.Visible = false;
            // 
            // trackBar_limitDown
            // 
            this.trackBar_limitDown.AutoSize = false;
            this.trackBar_limitDown.Dock = System.Windows.Forms.DockStyle.Right;
            this.trackBar_limitDown.Location = new System.Drawing.Point(0, 0);
            this.trackBar_limitDown.Maximum = 100000;
            this.trackBar_limitDown.Minimum = 72000;
            this.trackBar_limitDown.Name = "trackBar_limitDown";
            this.trackBar_limitDown.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar_limitDown.Size = new System.Drawing.Size(21, 304);
            this.trackBar_limitDown.TabIndex = 3;
            this.trackBar_limitDown.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar_limitDown.Value = 92000;
            this.trackBar_limitDown.Scroll += new System.EventHandler(this.trackBar_limitDown_Scroll);
            // 
            // trackBar_limitUp
            // 
            this.trackBar_limitUp.AutoSize = false;
            this.trackBar_limitUp.Dock = System.Windows.Forms.DockStyle.Right;
            this.trackBar_limitUp.Location = new System.Drawing.Point(21, 0);
            this.trackBar_limitUp.Maximum = 108000;
            this.trackBar_limitUp.Minimum = 72000;
            this.trackBar_limitUp.Name = "trackBar_limitUp";
            this.trackBar_limitUp.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.trackBar_limitUp.Size = new System.Drawing.Size(21, 304);
            this.trackBar_limitUp.TabIndex = 2;
            this.trackBar_limitUp.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar_limitUp.Value = 82000;
            this.trackBar_limitUp.Scroll += new System.EventHandler(this.trackBar_limitUp_Scroll);
            // 
            // m_CtrlHStatusLabelCtrl
            // 
            this.m_CtrlHStatusLabelCtrl.AutoSize = true;
            this.m_CtrlHStatusLabelCtrl.BackColor = System.Drawing.Color.Black;
            this.m_CtrlHStatusLabelCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_CtrlHStatusLabelCtrl.ForeColor = System.Drawing.Color.White;
            this.m_CtrlHStatusLabelCtrl.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.m_CtrlHStatusLabelCtrl.Location = new System.Drawing.Point(0, 292);
            this.m_CtrlHStatusLabelCtrl.Name = "m_CtrlHStatusLabelCtrl";
            this.m_CtrlHStatusLabelCtrl.Size = new System.Drawing.Size(0, 12);
            this.m_CtrlHStatusLabelCtrl.TabIndex = 8;
            this.m_CtrlHStatusLabelCtrl.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // HWindow_Final
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.m_CtrlHStatusLabelCtrl);
            this.Controls.Add(this.Imageid);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.mCtrl_HWindow);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HWindow_Final";
            this.Size = new System.Drawing.Size(395, 304);
            this.SizeChanged += new System.EventHandler(this.HWindow_Final_SizeChanged);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_limitDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_limitUp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ImageList m_CtrlImageList;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The label that ControlVision shows or hides and that TextStr and DefaultText write to.
        /// </summary>
        public System.Windows.Forms.Label Imageid;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TrackBar trackBar_limitDown;
        private System.Windows.Forms.TrackBar trackBar_limitUp;
        private System.Windows.Forms.Label m_CtrlHStatusLabelCtrl;
        /// <summary>
        /// The HALCON control at the centre of the user control. The constructor, both mouse-event
        /// helpers and every display method work through it.
        /// </summary>
        public HalconDotNet.HWindowControl mCtrl_HWindow;
    }
}

using HalconDotNet;
using System.Windows.Forms;

namespace DraviNor.Halcon.Control
{
    #region 委托类型

    /// <summary>
    /// 鼠标按下并移动事件
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">鼠标事件参数</param>
    public delegate void clickMove(object sender, HMouseEventArgs e);

    /// <summary>
    /// 鼠标按下抬起事件
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">鼠标事件参数</param>
    public delegate void clickUP(object sender, HMouseEventArgs e);

    /// <summary>
    /// 鼠标滚轮事件
    /// </summary>
    /// <param name="sender">发送者</param>
    /// <param name="e">鼠标事件参数</param>
    public delegate void clickWheel(object sender, HMouseEventArgs e);

    /// <summary>
    /// 标签文字改变事件
    /// </summary>
    /// <param name="text">新的文字</param>
    public delegate void DTextStrChanged(string text);

    /// <summary>
    /// 鼠标双击事件
    /// </summary>
    /// <param name="row">图像行坐标</param>
    /// <param name="column">图像列坐标</param>
    /// <param name="centerRow">相对图像中心的行坐标</param>
    /// <param name="centerColumn">相对图像中心的列坐标</param>
    public delegate void clickDouble(double row, double column, double centerRow, double centerColumn);

    /// <summary>
    /// 窗口重绘事件
    /// </summary>
    public delegate void DelegateRePaint();

    /// <summary>
    /// 标签是否显示
    /// </summary>
    public enum IsVision
    {
        vision,
        unvision
    }

    #endregion
}

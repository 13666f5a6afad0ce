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

    #endregion
}

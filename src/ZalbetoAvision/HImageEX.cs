/*
 * An HImage that also carries its Format (bmp unless set), per-axis scale factors, and a value
 * range S_min..S_max, which the demo fills from MinMaxGray for depth data.
 */
using HalconDotNet;

namespace ZalbetoAvision
{
    /// <summary>
    /// 图像格式：bmp 为普通二维图像，tiff 为深度数据（显示为伪色）
    /// </summary>
    public enum Format
    {
        bmp,
        tiff
    }

    /// <summary>
    /// 带格式和比例信息的图像
    /// </summary>
    public class HImageEX : HImage
    {
        public Format Format = Format.bmp;
        public double ScaleX = 1;
        public double ScaleY = 1;
        public double ScaleZ = 1;
        public double S_min = -5;
        public double S_max = 5;
    }
}

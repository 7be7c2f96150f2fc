namespace JalleNia.CloudFamily.Utils
{
    /// <summary>
    /// 数值处理
    /// </summary>
    public class NumbericTools
    {
        /// <summary>
        ///  '毫米转换尺，0.0032808399尺为1毫米
        /// </summary>
        /// <param name="mm"></param>
        /// <returns></returns>
        public static double mmToFeet(double mm)//'毫米转换尺
        {
            // 0.0032808399 is 1/304.8 rounded, one foot being 304.8 mm; 1000 mm gives 3.2808399
            // feet.
            const double DECIMAL_SMALL = 0.0032808399;//'尺和毫米的转换系数
            return mm * DECIMAL_SMALL;

        }
        /// <summary>
        /// 尺 转 毫米
        /// </summary>
        /// <param name="feet"></param>
        /// <returns></returns>
        public static double feetTomm(double feet)
        {
            // Dividing by the same factor lets a round trip through mmToFeet return the input up
            // to rounding error.
            const double DECIMAL_SMALL = 0.0032808399;//'尺和毫米的转换系数
            return feet / DECIMAL_SMALL;
        }
    }
}

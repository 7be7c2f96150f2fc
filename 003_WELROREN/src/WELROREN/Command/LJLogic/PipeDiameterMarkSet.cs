/*
 * Holds pipe diameter mark settings, mostly as text, with tube length and diameter kept as
 * numbers. Text options such as TwoSides or DrawMarkSign can be read through the inherited
 * GetBoolValue, which returns the given default for text that is not "True" or "False".
 */
namespace WELROREN.Command.LJLogic
{
    public class PipeDiameterMarkSet : CommonOperater
    {
        //系统类型
        public string SystemType { get; set; }
        //厚度
        public string Thickness { get; set; }
        //分隔符
        public string Splite { get; set; }
        //偏移值
        public string PipeOffset { get; set; }
        //绘制标记符号
        public string DrawMarkSign { get; set; }
        //两侧同时标记
        public string TwoSides { get; set; }

        public string Reduce { get; set; }
        //管子长度
        public double TubeLength { get; set; }
        //管子直径
        public double TubeDiameter { get; set; }
        //管子的尺寸
        public string Diameter { get; set; }
        //符号来源
        public string SignSource { get; set; }
    }
}

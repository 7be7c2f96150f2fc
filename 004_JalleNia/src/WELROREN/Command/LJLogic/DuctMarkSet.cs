// Stand-in for the duct mark settings class that stands in no file: written from its callers
// (ManageDimensionMark.GetDuctMarkSetting here, and 003's DuctTag, DuctIndependent, CableTag).
namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// 风管标注设置
    /// </summary>
    public class DuctMarkSet
    {
        public string MarkContent { get; set; }
        public string OffsetPrefix { get; set; }
        public string OffsetSuffix { get; set; }
        public string Splite { get; set; }
        public double TubeLength { get; set; }
        public string DuctSuffix { get; set; }
        public string DuctPrefix { get; set; }
        public string UnitVisible { get; set; }
        public string PrefixSource { get; set; }
        public string SignSource { get; set; }
        public string SpliteSource { get; set; }
        public string DrawMarkSign { get; set; }
    }
}

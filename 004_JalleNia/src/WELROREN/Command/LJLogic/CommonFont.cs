// Moved down from 003's WELROREN/Command/LJLogic/TextTool.cs so that 004's ManageDimensionMark sees it.
namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// 写字风格
    /// </summary>
    public class CommonFont
    {
        public string Font { get; set; }
        public double FontHeight { get; set; }
        public double FontGWRotia { get; set; }
        public string Align { get; set; }
        public double LeadRotia { get; set; }
        public string Presice { get; set; }
        public double LeadDistance { get; set; }
        public double TubeDistance { get; set; }
    }
}

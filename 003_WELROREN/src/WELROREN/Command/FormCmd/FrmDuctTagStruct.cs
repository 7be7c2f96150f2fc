/*
 * Mutable holder of numeric values with no logic or validation; a new instance starts with every
 * member at zero, so callers must assign each value they rely on.
 */
namespace WELROREN.Command.FormCmd
{
    public class FrmDuctTagStruct
    {
        public int nSystem { get; set; }    

        public int nBlowingRate { get; set; }

        public int nSize { get; set; }

        public int nWindSpeed { get; set; }

        public int nLevel { get; set; }

        public int nLevelLocation {  get; set; }

        public int nLineUp { get; set; }

        public int nLineOn { get; set; }

        public int nLineDown { get; set; }

        public int nLineOptimize { get; set; }

        public int nWallDis { get; set; }

        public int nGridDis { get; set; }

        /// <summary>
        /// The only floating-point member; it starts at 0.0.
        /// </summary>
        public double dGridWindGapDis { get; set; }

        public int nCurrentView { get; set; }

        public int nFontSize { get; set; }
    }
}

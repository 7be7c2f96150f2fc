/*
 * Mutable holder of integer values with no logic or validation; every member starts at zero.
 */
namespace WELROREN.Command.FormCmd
{
    public class FrmCableTagStruct
    {
        /// <summary>
        /// Plain internal field rather than a property, so only code in the same assembly can read
        /// or set it.
        /// </summary>
        internal int nState;
        public int nSignLocation { get; set; }
        public int nSystem { get; set; }
        public int nSize { get; set; }
        public int nFontSize { get; set; }
        public int nLevel { get; set; }
        public int nLevelLocation { get; set; }
        public int nYc { get; set; }
        public int nCurrentView { get; set; }
        public int nSelectMode { get; set; }
    }
}

/*
 * Mutable holder of integer values plus one string, with no logic or validation.
 */
namespace WELROREN.Command.FormCmd
{
    public class FrmPipeTagStruct
    {
        public int nSignLocation { get; set; }

        public int nSignStyle { get; set; }

        public int nSignPre { get; set; }

        /// <summary>
        /// Starts as null rather than empty, so readers must handle an unassigned value.
        /// </summary>
        public string strSignTxt { get; set; }

        public int nSignPreStyle { get; set; }

        public int nLevelShow { get; set; }

        public int nCurrentView { get; set; }

        public int nFontSize { get; set; }

        public int nSystem { get; set; }
    }
}

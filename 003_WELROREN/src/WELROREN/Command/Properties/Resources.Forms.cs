// Stands in for the rest of the add-in's embedded resources (WELROREN.Command.Properties.Resources)
// that the forms call: the first commit ships no .resx, so each image is a blank placeholder and each
// text is the one its name gives.
using System.Drawing;

namespace WELROREN.Command.Properties
{
    internal static partial class Resources
    {
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        /// <summary>The pictures of the right and left of the two small buttons at the top of the tool windows (methods in the first commit's calls).</summary>
        internal static Image RightButtonImage() { return Blank(); }
        internal static Image LeftButtonImage() { return Blank(); }

        internal static Bitmap ButtonImage1 { get { return Blank(); } }
        internal static Bitmap ButtonImage2 { get { return Blank(); } }
        internal static Bitmap Close { get { return Blank(); } }
        internal static Bitmap Return { get { return Blank(); } }
        internal static Bitmap ImageUp { get { return Blank(); } }
        internal static Bitmap ImageDown { get { return Blank(); } }
        internal static Bitmap NoobCc { get { return Blank(); } }
        internal static Bitmap Refresh { get { return Blank(); } }
        internal static Bitmap btnExport { get { return Blank(); } }
        internal static Bitmap btnSetum { get { return Blank(); } }
        internal static Bitmap btnUpdata { get { return Blank(); } }
        internal static Bitmap 退出暗色_架空 { get { return Blank(); } }
        internal static Bitmap 自动开洞 { get { return Blank(); } }
        internal static Bitmap 差洞 { get { return Blank(); } }

        /// <summary>The round-beam window's header for the rectangular and the round shape.</summary>
        internal static string 圆主梁_矩形_圆_忙L1Y5M6 { get { return "圆主梁(矩形)"; } }
        internal static string FormWindowText { get { return "圆主梁(圆)"; } }
    }
}

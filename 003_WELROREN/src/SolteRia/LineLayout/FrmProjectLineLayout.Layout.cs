// Members of FrmProjectLineLayout that its pieces call but the first commit declares nowhere (neither
// here nor in the FrmProjectLineLayoutNew copy); written from their callers.
using System;
using System.Drawing;
using RenvoRa.Section.AIPathSection;

namespace SolteRia.LineLayout
{
    public partial class FrmProjectLineLayout
    {
        /// <summary>
        /// Centre height of a section of the given height and insulation that hangs on the support
        /// at supportY (the support is c thick).
        /// </summary>
        private double GetPercent(double supportY, double height, double c, double heatPreservation)
        {
            return supportY - c / 2 - height / 2 - heatPreservation;
        }

        /// <summary>
        /// Centre height of an uninsulated section (cable tray) hanging on the support at supportY.
        /// </summary>
        private double TopLocation(double supportY, double height, double c)
        {
            return GetPercent(supportY, height, c, 0);
        }

        /// <summary>
        /// A dimension line in the given colour between two points, labelled with its length.
        /// </summary>
        private TagSection GetTagSection(double x, double y, double xx, double yy, int argb)
        {
            double ab = Convert.ToInt32(Math.Sqrt(Math.Pow(x - xx, 2) + Math.Pow(y - yy, 2)));
            TagSection ttS = new TagSection(new PointF((float)x, (float)y), new PointF((float)xx, (float)yy), TdDrawingZoom,
                ab.ToString(), Convert.ToInt32(ab * TdDrawingZoom / 4), Color.FromArgb(argb));
            designPanel.InsertSection(ttS);
            return ttS;
        }
    }
}

using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TelviNex
{
    /// <summary>
    /// Circle jig: the user picks the centre, then a point on the circle, picked as the arc jig's
    /// start point; while that pick waits, the circle through the cursor is previewed too.
    /// </summary>
    public class XCircleJig : XArcJig
    {
        public XCircleJig(UIDocument uiDoc) : base(uiDoc)
        {
        }

        /// <summary>
        /// Returns the distance from ptCenter to the picked point, or 0 when the pick is cancelled.
        /// </summary>
        public double PickCircleRadius(XYZ ptCenter, string strPrompt = "请确定半径：")
        {
            XYZ ptOnCircle = PickStartPoint(ptCenter, strPrompt);
            return ptOnCircle == null ? 0 : ptOnCircle.DistanceTo(ptCenter);
        }

        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            if (JigStage == EStage.ePtStart && !m_ptCur.IsEmpty)
            {
                System.Drawing.Point ptCenter = Revit2Client(CenterPoint);
                XCircle2D circle = new XCircle2D(ptCenter, TwoPointDist(ptCenter, m_ptCur));
                circle.Draw(new XGraphics(paintEventArgs.Graphics, JigPen));
            }
        }
    }
}

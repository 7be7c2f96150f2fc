/*
 * Collects an arc in three picks (centre, start, end) and previews it on the overlay while each
 * pick waits. Each pick method sets JigStage, blocks in PickPointOrNull, then resets the stage to
 * eNoOper, so Draw knows which preview to paint during that pick. The points from earlier picks
 * are passed back in and stored, so Draw and CreateCurves can read them. Callers go centre, start,
 * end, passing each result into the next call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TelviNex
{
    /// <summary>
    /// Arc jig by centre, start and end: the arc runs counter-clockwise (seen in the view) from
    /// the start point to the direction of the end point, at the start point's radius.
    /// </summary>
    public class XArcJig : XUiJigBase
    {
        /// <summary>
        /// eNoOper, set between picks, leaves Draw with no preview of its own to paint.
        /// </summary>
        public enum EStage
        {
            eNoOper,
            ePtCenter,
            ePtStart,
            ePtEnd
        }

        public XArcJig(UIDocument uiDoc) : base(uiDoc)
        {
        }

        public EStage JigStage { get; set; }

        public XYZ CenterPoint { get; set; }

        public XYZ StartPoint { get; set; }

        public XYZ EndPoint { get; set; }

        public XYZ PickCenterPoint(string strPrompt = "请确定圆弧圆心：")
        {
            // The stage has to be set before the pick, because the overlay repaints while
            // PickPoint waits.
            JigStage = EStage.ePtCenter;
            CenterPoint = PickPointOrNull(strPrompt);
            // This reset also runs on a cancelled pick, because PickPointOrNull returns null there
            // instead of throwing.
            JigStage = EStage.eNoOper;
            return CenterPoint;
        }

        public XYZ PickStartPoint(XYZ ptCenter, string strPrompt = "请确定圆弧起点：")
        {
            JigStage = EStage.ePtStart;
            CenterPoint = ptCenter;
            StartPoint = PickPointOrNull(strPrompt);
            JigStage = EStage.eNoOper;
            return StartPoint;
        }

        public XYZ PickEndPoint(XYZ ptCenter, XYZ ptStart, string strPrompt = "请确定圆弧终点：")
        {
            JigStage = EStage.ePtEnd;
            CenterPoint = ptCenter;
            StartPoint = ptStart;
            EndPoint = PickPointOrNull(strPrompt);
            JigStage = EStage.eNoOper;
            return EndPoint;
        }

        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            // An empty m_ptCur means no cursor position has been seen yet, so there is nothing to
            // preview.
            if (m_ptCur.IsEmpty)
            {
                return;
            }
            XGraphics g = new XGraphics(paintEventArgs.Graphics, JigPen);
            System.Drawing.Point ptCenter = Revit2Client(CenterPoint);
            if (JigStage == EStage.ePtStart)
            {
                // While the start is picked, the preview is the radius line from the centre to the
                // cursor.
                new XLine2D(ptCenter, m_ptCur).Draw(g);
            }
            else if (JigStage == EStage.ePtEnd)
            {
                // Screen angles count counter-clockwise, so the mid point halves the sweep from
                // the start to the cursor's direction.
                System.Drawing.Point ptStart = Revit2Client(StartPoint);
                // The radius comes from the start point; the cursor only gives a direction, so the
                // end lands on the start point's circle.
                int nRadius = TwoPointDist(ptCenter, ptStart);
                double dStart = TwoPointAngle(ptCenter, ptStart);
                double dSweep = GetStandardAngle(TwoPointAngle(ptCenter, m_ptCur) - dStart);
                System.Drawing.Point ptEnd = OffsetPoint(ptCenter, dStart + dSweep, nRadius);
                // For example, a sweep of a quarter turn puts the mid point an eighth of a turn
                // past the start.
                System.Drawing.Point ptMid = OffsetPoint(ptCenter, dStart + dSweep / 2, nRadius);
                new XArc2D(ptCenter, ptStart, ptEnd, ptMid, nRadius).Draw(g);
            }
        }

        /// <summary>
        /// The arc in the view plane, or an empty list while a point is missing.
        /// </summary>
        public override List<Curve> CreateCurves()
        {
            List<Curve> curves = new List<Curve>();
            if (CenterPoint == null || StartPoint == null || EndPoint == null)
            {
                // The list is empty after any cancelled pick, because that pick leaves its point
                // null.
                return curves;
            }
            XYZ xAxis = (StartPoint - CenterPoint).Normalize();
            // The angle is measured from xAxis, so the start point sits at angle 0; yAxis, the
            // view direction crossed with xAxis, lies in the view plane.
            XYZ yAxis = ViewActive.ViewDirection.CrossProduct(xAxis);
            XYZ vtEnd = EndPoint - CenterPoint;
            // For example, an end point in the yAxis direction gives Atan2(1, 0) = π/2, which
            // makes a quarter-turn arc.
            double dEnd = GetStandardAngle(Math.Atan2(vtEnd.DotProduct(yAxis), vtEnd.DotProduct(xAxis)));
            curves.Add(Arc.Create(CenterPoint, StartPoint.DistanceTo(CenterPoint), 0, dEnd, xAxis, yAxis));
            return curves;
        }
    }
}

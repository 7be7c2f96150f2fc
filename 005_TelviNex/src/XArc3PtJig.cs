/*
 * Takes a three-point arc from the user on top of XUiJigBase. The start, end and on-arc points are
 * picked in that order through Selection.PickPoint, and CreateCurves turns them into a Revit Arc.
 * Each pick method sets JigStage before picking and resets it to eNoOper afterwards. Draw reads
 * that stage to paint either a rubber-band line snapped by JigFuncs.GetAxisPoint or a preview arc
 * through the cursor. The later pick methods take the earlier points as arguments and store them
 * for the preview and the curve.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using View = Autodesk.Revit.DB.View;
using Form = System.Windows.Forms.Form;
using System.Windows.Forms;

namespace TelviNex
{
    public class XArc3PtJig : XUiJigBase
    {
        /// <summary>
        /// Names which point is being picked; only eEndPt and eOnCurvePt add a preview beyond the
        /// base drawing.
        /// </summary>
        public enum EStage
        {
            eNoOper,
            eStartPt,
            eEndPt,
            eOnCurvePt,
        }

        private XYZ m_ptStart;
        private XYZ m_ptEnd;
        private XYZ m_ptCurve;
        private EStage m_eStage;

        public XArc3PtJig(UIDocument uiDoc) : base(uiDoc)
        {
            JigStage = EStage.eNoOper;
        }

        /// <summary>
        /// Any exception from PickPoint, such as the user cancelling, leaves StartPoint null. The
        /// stage is reset on both paths so Draw stops previewing.
        /// </summary>
        public XYZ PickStartPoint(string strPrompt = "请确定圆弧起点：")
        {
            try
            {
                JigStage = EStage.eStartPt;
                StartPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                StartPoint = null;
            }

            JigStage = EStage.eNoOper;
            return StartPoint;
        }

        /// <summary>
        /// Stores ptStart first because Draw reads StartPoint during the pick. The picked point is
        /// snapped with the same GetAxisPoint test as the preview, so the stored end matches the
        /// drawn line.
        /// </summary>
        public XYZ PickEndPoint(XYZ ptStart, string strPrompt = "请确定圆弧终点：")
        {
            try
            {
                JigStage = EStage.eEndPt;
                StartPoint = ptStart;
                EndPoint = UiDoc.Selection.PickPoint(strPrompt);
                XYZ axisPoint = JigFuncs.GetAxisPoint(UiDoc, EndPoint, StartPoint);
                if (axisPoint != null) EndPoint = axisPoint;
            }
            catch
            {
                EndPoint = null;
            }

            JigStage = EStage.eNoOper;
            return EndPoint;
        }

        /// <summary>
        /// The on-curve point is not snapped. Start and end are stored first so Draw can preview
        /// the arc through the cursor.
        /// </summary>
        public XYZ PickOnCurvePoint(XYZ ptStart, XYZ ptEnd, string strPrompt = "请确定圆弧上的点：")
        {
            try
            {
                JigStage = EStage.eOnCurvePt;
                StartPoint = ptStart;
                EndPoint = ptEnd;
                OnCurvePoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                OnCurvePoint = null;
            }

            JigStage = EStage.eNoOper;
            return OnCurvePoint;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            if (JigStage == EStage.eEndPt)
            {
                System.Drawing.Point ptStart = Revit2Client(StartPoint);
                Graphics gs = paintEventArgs.Graphics;
                // The client-space cursor is converted to model space, snapped against the start
                // and written back into m_ptCur, so the rubber-band line ends at the snapped
                // position.
                XYZ pt = Client2Revit(m_ptCur);
                XYZ axisPoint = JigFuncs.GetAxisPoint(UiDoc, pt, StartPoint);
                if (axisPoint != null)
                {
                    m_ptCur = Revit2Client(axisPoint);
                    DrawAxisLine(gs, StartPoint, axisPoint);
                }
                XLine2D line = new XLine2D(ptStart, m_ptCur);
                XGraphics g = new XGraphics(gs, JigPen);
                line.Draw(g);
            }
            else if (JigStage == EStage.eOnCurvePt)
            {
                System.Drawing.Point ptStart = Revit2Client(StartPoint);
                System.Drawing.Point ptEnd = Revit2Client(EndPoint);
                System.Drawing.Point ptOnCurve = m_ptCur;
                Graphics gs = paintEventArgs.Graphics;

                // Draws the preview arc through the start, the end and the unsnapped cursor, all
                // in client pixels.
                XArc2D arc = new XArc2D(ptStart, ptEnd, ptOnCurve);
                XGraphics g = new XGraphics(gs, JigPen);
                arc.Draw(g);
            }
        }

        /// <summary>
        /// Returns an empty list when any of the three points is null or when Arc.Create throws for
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<Curve> CreateCurves()
        {
            List<Curve> curves = new List<Curve>();
            try
            {
                if (StartPoint != null && EndPoint != null && OnCurvePoint != null)
                {
                    Arc arc = Arc.Create(StartPoint, EndPoint, OnCurvePoint);

                    curves.Add(arc);
                }
            }
            catch
            {
            }
            return curves;
        }

        public XYZ StartPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ptStart;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ptStart = value;
            }
        }

        public XYZ EndPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ptEnd;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ptEnd = value;
            }
        }
        public XYZ OnCurvePoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_ptCurve;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_ptCurve = value;
            }
        }

        /// <summary>
        /// Set by the pick methods and read by Draw on every repaint.
        /// </summary>
        public EStage JigStage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return m_eStage;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                m_eStage = value;
            }
        }

    }
}

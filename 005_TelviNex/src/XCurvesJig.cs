using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TelviNex
{
    /// <summary>
    /// Drags copies of curves: while the pick waits, the curves are previewed moved by the vector
    /// from the base point to the cursor.
    /// </summary>
    public class XCurvesJig : XUiJigBase
    {
        /// <summary>
        /// bAxisSnap snaps the picked point onto the polar axes through the base point.
        /// </summary>
        public XCurvesJig(UIDocument uiDoc, bool bAxisSnap) : base(uiDoc)
        {
            AxisSnap = bAxisSnap;
        }

        public bool AxisSnap { get; set; }

        public XYZ BasePoint { get; set; }

        public List<Curve> Curves { get; set; }

        /// <summary>
        /// Returns the picked insertion point, or null when the pick is cancelled.
        /// </summary>
        public XYZ DragCurves(List<Curve> curves, XYZ ptBase, string strPrompt = "请确定插入点：")
        {
            Curves = curves;
            BasePoint = ptBase;
            XYZ ptPicked = PickPointOrNull(strPrompt);
            Curves = null;
            return ptPicked == null ? null : SnapPoint(ptPicked);
        }

        private XYZ SnapPoint(XYZ ptUser)
        {
            XYZ ptAxis = AxisSnap ? JigFuncs.GetAxisPoint(UiDoc, ptUser, BasePoint) : null;
            return ptAxis ?? ptUser;
        }

        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            if (Curves == null || m_ptCur.IsEmpty)
            {
                return;
            }
            XGraphics g = new XGraphics(paintEventArgs.Graphics, JigPen);
            Transform move = Transform.CreateTranslation(SnapPoint(Client2Revit(m_ptCur)) - BasePoint);
            foreach (Curve curve in Curves)
            {
                // Arcs and other curves are drawn as the polyline of their tessellation.
                IList<XYZ> points = curve.Tessellate();
                for (int i = 1; i < points.Count; i++)
                {
                    new XLine2D(Revit2Client(move.OfPoint(points[i - 1])), Revit2Client(move.OfPoint(points[i]))).Draw(g);
                }
            }
        }
    }
}

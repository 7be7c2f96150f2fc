/*
 * Previews a rectangle during Revit point picks and turns the finished pick into four model lines.
 * A rectangle is set by a first corner (StartPoint), a direction for one pair of sides (RectAngle)
 * and an opposite corner (EndPoint). The three Pick methods collect these in that order. Each one
 * sets JigStage before its PickPoint call, so that Draw, which the base class's paint handler
 * calls, knows what to preview. Each resets the stage to eNoOper afterwards. CreateCurves builds
 * the closed outline from the same three values, using the same projection that Draw uses.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using Pen = System.Drawing.Pen;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;
using Graphics = System.Drawing.Graphics;

namespace TelviNex
{
    public class XRectJig : XUiJigBase
    {
        /// <summary>
        /// Marks which value the current pick supplies. Draw previews only in eAnglePt and eEndPt,
        /// and eNoOper means nothing is drawn.
        /// </summary>
        public enum EStage
        {
            eNoOper,
            eStartPt,
            eAnglePt,
            eEndPt
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XRectJig(UIDocument uiDoc)
            : base(uiDoc)
        {
            // The jig starts idle, so nothing is drawn until a Pick method sets a stage.
            JigStage = XRectJig.EStage.eNoOper;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ PickStartPoint(string strPrompt = "请确定矩形第一个角点：")
        {
            // A cancelled pick throws out of PickPoint, and the catch turns that into a null
            // StartPoint and a null return.
            try
            {
                JigStage = EStage.eStartPt;
                StartPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                this.StartPoint = null;
            }
            // The stage is reset in both outcomes, so the preview stops once the pick ends.
            JigStage = EStage.eNoOper;
            return this.StartPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ PickRectAngle(XYZ ptStart, string strPrompt = "请确定矩形方向：")
        {
            try
            {
                JigStage = EStage.eAnglePt;
                this.StartPoint = ptStart;
                XYZ ptEnd = UiDoc.Selection.PickPoint(strPrompt);
                // The unit vector from the first corner to the clicked point becomes the direction
                // of one pair of sides. If the pick is cancelled, the catch leaves RectAngle at
                // its earlier value, and that value is still returned.
                RectAngle = (ptEnd - StartPoint).Normalize();
            }
            catch
            {
            }
            JigStage = EStage.eNoOper;
            return RectAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ PickEndPoint(XYZ ptStart, XYZ vtAngle, string strPrompt = "请确定矩形另一对角点：")
        {
            try
            {
                // StartPoint and RectAngle come from the arguments, so this method can follow the
                // other two picks or be called alone with a known direction.
                JigStage = EStage.eEndPt;
                StartPoint = ptStart;
                RectAngle = vtAngle;
                this.EndPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                this.EndPoint = null;
            }
            JigStage = EStage.eNoOper;
            return this.EndPoint;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(System.Windows.Forms.PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            // In the angle stage, only a line from the first corner to the cursor is shown.
            if (this.JigStage == XRectJig.EStage.eAnglePt)
            {
                Point StartPoint1 = this.Revit2Client(this.StartPoint);
                Graphics graphics = paintEventArgs.Graphics;
                XLine2D xLine2D = new XLine2D(StartPoint1, this.m_ptCur);
                XGraphics xGraphic = new XGraphics(graphics, this.JigPen);
                xLine2D.Draw(xGraphic);
            }
            else if (this.JigStage == XRectJig.EStage.eEndPt)
            {
                // Any failure here skips this frame's preview instead of throwing from the paint
                // handler. Examples are a null RectAngle, or a cursor that Client2Revit cannot map
                // and returns as null.
                try
                {
                    XYZ ptCur1 = this.Client2Revit(this.m_ptCur);
                    // The cursor is projected onto the unbounded line through the first corner
                    // along RectAngle. That foot is the second corner and the cursor is the third.
                    // Adding StartPoint minus the foot to the cursor gives the fourth corner.
                    // Example: StartPoint (0,0,0), RectAngle (1,0,0) and cursor (4,3,0) give the
                    // foot (4,0,0) and the fourth corner (0,3,0).
                    Autodesk.Revit.DB.Line unbound = Autodesk.Revit.DB.Line.CreateUnbound(this.StartPoint, this.RectAngle);
                    XYZ xyz = unbound.Project(ptCur1).XYZPoint;
                    XYZ vector = ptCur1 + (this.StartPoint - xyz);
                    Point StartPoint1 = this.Revit2Client(this.StartPoint);
                    Point ProjectPoint = this.Revit2Client(xyz);
                    Point NewEndPoint = this.Revit2Client(vector);
                    Graphics graphics = paintEventArgs.Graphics;
                    XGraphics xGraphic = new XGraphics(graphics, this.JigPen);
                    // The sides are drawn in corner order: start, foot, cursor, fourth corner,
                    // then back to the start.
                    XLine2D xLine2D1 = new XLine2D(StartPoint1, ProjectPoint);
                    XLine2D xLine2D2 = new XLine2D(ProjectPoint, this.m_ptCur);
                    XLine2D xLine2D3 = new XLine2D(this.m_ptCur, NewEndPoint);
                    XLine2D xLine2D4 = new XLine2D(NewEndPoint, StartPoint1);
                    xLine2D1.Draw(xGraphic);
                    xLine2D2.Draw(xGraphic);
                    xLine2D3.Draw(xGraphic);
                    xLine2D4.Draw(xGraphic);
                }
                catch
                {
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<Autodesk.Revit.DB.Curve> CreateCurves()
        {
            List<Autodesk.Revit.DB.Curve> curveList = new List<Autodesk.Revit.DB.Curve>();
            try
            {
                // Uses the same corner construction as the eEndPt preview in Draw, but from the
                // picked EndPoint instead of the cursor.
                Autodesk.Revit.DB.Line unbound = Autodesk.Revit.DB.Line.CreateUnbound(this.StartPoint, this.RectAngle);
                XYZ xyz = unbound.Project(this.EndPoint).XYZPoint;
                XYZ newEndPoint = this.EndPoint + (this.StartPoint - xyz);
                // Lines are added in the order start, foot, end, fourth corner, so consecutive
                // curves share endpoints and the loop closes at StartPoint.
                Autodesk.Revit.DB.Line line1 = Autodesk.Revit.DB.Line.CreateBound(this.StartPoint, xyz);
                curveList.Add(line1);
                Autodesk.Revit.DB.Line line2 = Autodesk.Revit.DB.Line.CreateBound(xyz, this.EndPoint);
                curveList.Add(line2);
                Autodesk.Revit.DB.Line line3 = Autodesk.Revit.DB.Line.CreateBound(this.EndPoint, newEndPoint);
                curveList.Add(line3);
                Autodesk.Revit.DB.Line line4 = Autodesk.Revit.DB.Line.CreateBound(newEndPoint, this.StartPoint);
                curveList.Add(line4);
            }
            catch
            {
            }
            // A CreateBound call can throw, for instance when the end point lies on the direction
            // line and two corners coincide. In that case the list holds only the lines added
            // before the throw. The result is empty at worst, never null.
            return curveList;
        }
        #region Public Properties
        public XYZ StartPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                this.startPoint = value;
            }
        }
        /// <summary>
        /// Holds a direction vector, not an angle. PickRectAngle stores it normalized, and
        /// RevitExtensionAPI sets it to the view's RightDirection.
        /// </summary>
        public XYZ RectAngle
        {
            get
            {
                return this.rectAngle;
            }
            set
            {
                this.rectAngle = value;
            }
        }
        public XYZ EndPoint
        {
            get
            {
                return this.endPoint;
            }
            set
            {
                this.endPoint = value;
            }
        }
        /// <summary>
        /// Draw reads this on every repaint, so changing it switches the preview at the next paint.
        /// </summary>
        public XRectJig.EStage JigStage
        {
            get
            {
                return this.jigStage;
            }
            set
            {
                this.jigStage = value;
            }
        }
        #endregion
        #region Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XYZ startPoint;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XYZ rectAngle;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XYZ endPoint;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private XRectJig.EStage jigStage;

        #endregion
    }
}

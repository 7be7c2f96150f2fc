/*
 * Previews and measures a stretch drag over a set of line segments in a Revit view. PickEndPoint
 * records the start point and waits for a picked point, which is snapped and turned into a
 * distance; if the pick throws while the prompt dialog reports typed input, the typed millimetre
 * value becomes the distance instead. While the cursor moves, Draw snaps the drag point, stores
 * the offset in MovingVector and redraws every line in OutSideLines and InSideLines shifted by it.
 * Call GetHoriAndVertLines first to snap along the set's own two directions; otherwise Draw snaps
 * to the view axes and their diagonals.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using TelviNex;
using JalleNia.CloudFamily.Utils.MepCurveHelp;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lj.ExtendElementSet
{
    /// <summary>
    /// 拉伸系统类
    /// </summary>
    public class StretchElementsJig : XLineJig, IDisposable
    {
        /// <summary>
        ///拉伸方向垂直的线集
        /// </summary>
        public List<LineExtend> OutSideLines { get; set; }

        /// <summary>
        ///拉伸方向平行的线集
        /// </summary>
        public List<LineExtend> InSideLines { get; set; }
        /// <summary>
        /// Recomputed on every Draw as the snapped drag point minus StartPoint; it keeps its last
        /// value after dragging stops.
        /// </summary>
        public XYZ MovingVector { get; set; } //拉伸向量
        public UIDocument UIDoc { get; set; }
        /// <summary>
        /// Reference directions filled by GetHoriAndVertLines; while both stay null, Draw snaps
        /// with GetAxisPoint instead of GetHoriOrVertPoint.
        /// </summary>
        protected LineExtend HorizontalLine;
        protected LineExtend VerticalLine;

        public StretchElementsJig(UIDocument uiDoc) : base(uiDoc)
        {
            HorizontalLine = null;
            VerticalLine = null;
            UIDoc = uiDoc;
        }
        /// <summary>
        /// 拾取动点坐标，拖动过程中拉伸构件
        /// </summary>
        /// <param name="ptStart"></param>
        /// <param name="strPrompt"></param>
        /// <returns></returns>
        public double PickEndPoint(XYZ ptStart, string strPrompt = "请选择拉伸（拖动）终点：")
        {
            double d = 0.0;
            try
            {
                StartPoint = ptStart;
                // The axis reset mode is set before the pick so the base class's GetResetPoint on
                // the next lines snaps the picked point.
                ResetPoint = EResetPoint.eByAxis;
                EndPoint = UiDoc.Selection.PickPoint(strPrompt);
                
                EndPoint = GetResetPoint(StartPoint, EndPoint);
                // The result is the straight distance between the snapped end point and the start
                // point.
                d = EndPoint.DistanceTo(StartPoint);
            }
            catch
            {
                // A thrown pick with typed input ends the command normally and uses the typed
                // number. Any other failure clears EndPoint and the method returns 0.
                if (m_prompDlg != null && CmdEndType == ECmdEndType.InputValue)
                {
                    CmdEndType = ECmdEndType.Normal;
                    XYZ ptCamer = Client2Revit(m_ptCur);
                    ptCamer = GetResetPoint(StartPoint, ptCamer);
                    string strValue = m_prompDlg.GetInputValue();
                    // The typed value is in millimetres and is divided by 304.8, the millimetres
                    // in a foot. For example, typing 1000 returns about 3.281.
                    d = Convert.ToDouble(strValue) / 304.8;
                }
                else
                {
                    EndPoint = null;
                }
            }
            return d;
        }
        public override void Draw(PaintEventArgs paintEventArgs)
        {            
            base.Draw(paintEventArgs);

            // The preview is skipped until the cursor has a position and a start point exists.
            if (!m_ptCur.IsEmpty && paintEventArgs != null && StartPoint!=null)
            {
                try
                {
                    // If the outside lines are neither all parallel nor all perpendicular to the
                    // first one, nothing is drawn beyond the base jig.
                    if (ElementSetIsMovable(OutSideLines))
                    {
                        XYZ ptCurCamer = Client2Revit(m_ptCur);
                        // The drag point is kept at the start point's elevation.
                        XYZ ptDrag = new XYZ(ptCurCamer.X, ptCurCamer.Y, StartPoint.Z);

                        XYZ ptUserAdjust = null;
                        MovingDirection direction = MovingDirection.undefined;
                        if (HorizontalLine == null && VerticalLine == null)
                        {
                            ptUserAdjust = GetAxisPoint(UIDoc, ptDrag, StartPoint);
                        }
                        else
                        {
                            ptUserAdjust = GetHoriOrVertPoint(UIDoc, ptDrag, StartPoint, ref direction);

                        }

                        // A null result means no snap applied, so the raw cursor point is used.
                        if (ptUserAdjust != null)
                        {
                            ptDrag = ptUserAdjust;
                        }

                        MovingVector = ptDrag - StartPoint;


                        // For each outside line the end point always moves. The start point moves
                        // only when the snap direction matches a reference line that is
                        // perpendicular to that line; otherwise the start stays fixed and the
                        // segment is stretched. With axis snapping, direction stays undefined, so
                        // every start stays put.
                        XYZ sPt = null;
                        XYZ ePt = null;

                        XGraphics xGraphics = new XGraphics(paintEventArgs.Graphics, JigPen);
                        XLine2D line2D = null;

                        if (OutSideLines != null)
                        {
                            foreach (LineExtend item in OutSideLines)
                            {
                                sPt = item.StartPoint;
                                if (direction == MovingDirection.Horizontal)
                                {
                                    if (HorizontalLine != null)
                                    {
                                        if (HorizontalLine.IsVertical(item.Line))
                                        {
                                            sPt = item.StartPoint.Add(MovingVector);
                                        }
                                    }
                                }
                                if (direction == MovingDirection.Vertical)
                                {
                                    if (VerticalLine != null)
                                    {
                                        if (VerticalLine.IsVertical(item.Line))
                                        {
                                            sPt = item.StartPoint.Add(MovingVector);
                                        }
                                    }
                                }
                                
                                ePt = item.EndPoint.Add(MovingVector);

                               
                                line2D = new XLine2D(Revit2Client(sPt), Revit2Client(ePt));
                                line2D.Draw(xGraphics);
                            }

                        }

                        // Inside lines are translated whole: both ends move by MovingVector.
                        if (InSideLines != null)
                        {
                            foreach (LineExtend item in InSideLines)
                            {
                                sPt = item.StartPoint.Add(MovingVector);
                                ePt = item.EndPoint.Add(MovingVector);
                                line2D = new XLine2D(Revit2Client(sPt), Revit2Client(ePt));
                                line2D.Draw(xGraphics);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }
        /// <summary>
        /// 获取水平、垂直直线
        /// </summary>
        public void GetHoriAndVertLines()
        {
            try
            {
                // The first outside line becomes the horizontal reference. The vertical reference
                // is the first line perpendicular to it, or a normal built through its midpoint
                // when none exists. An empty or null list leaves both references null.
                if (OutSideLines != null && OutSideLines.Count > 0)
                {
                    HorizontalLine = OutSideLines[0];

                    foreach (var item in OutSideLines)
                    {
                        if (HorizontalLine.IsVertical(item.Line))
                        {
                            VerticalLine = item;
                            break;
                        }
                    }
                    if (VerticalLine == null)
                    {
                        VerticalLine = GetNormalVecLine(HorizontalLine);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        ///系统构件行列是否可以整体移动(仅支持在同一平面内平行或垂直)
        /// </summary>
        /// <param name="lineSet"></param>
        /// <returns></returns>
        protected bool ElementSetIsMovable(List<LineExtend> lineSet)
        {
            // A null or empty set counts as movable. Every line must be parallel to the first line
            // (tolerance 0.0001) or perpendicular to it.
            bool bMovable = true;
            if (lineSet != null && lineSet.Count > 0)
            {
                LineExtend first = lineSet[0];
                foreach (LineExtend item in lineSet)
                {
                    bMovable &= (first.IsParallel(item.Line, 0.0001) || first.IsVertical(item.Line));
                }
            }
            return bMovable;
        }
        /// <summary>
        /// 调整鼠标当前点为水平或垂直点 输出方向
        /// </summary>
        protected XYZ GetHoriOrVertPoint(UIDocument uiDoc, XYZ ptUser, XYZ ptOrigin, ref MovingDirection directron)
        {
            // Cursors within 1 mm (1/304.8 ft) of the origin get no snap.
            if (ptUser.DistanceTo(ptOrigin) < 1 / 304.8)
                return null;

            Autodesk.Revit.DB.Line projectLine = null;

            XYZ pt = null;
            // The cursor is projected onto an infinite line through the origin along the
            // horizontal reference. It snaps when the projection lies more than 0.1 ft from the
            // origin and the cursor is within 45° of it. For example, a cursor at (3,1) from the
            // origin against an X-axis reference projects to (3,0) at about 18.4°, so it snaps
            // Horizontal. The horizontal check runs first, so it wins whenever both would match.
            if (HorizontalLine != null)
            {
                projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, HorizontalLine.EndPoint - HorizontalLine.StartPoint);
                pt = projectLine.Project(ptUser).XYZPoint;

                if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 4))
                {
                    directron = MovingDirection.Horizontal;
                    return pt;
                }
            }

            if (VerticalLine != null)
            {
                projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, VerticalLine.EndPoint - VerticalLine.StartPoint);
                pt = projectLine.Project(ptUser).XYZPoint;

                if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 4))
                {
                    directron = MovingDirection.Vertical;
                    return pt;
                }
            }


            return null;
        }
        /// <summary>
        /// 调整鼠标当前点为最短轴线方向
        /// </summary>
        protected XYZ GetAxisPoint(UIDocument uiDoc, XYZ ptUser, XYZ ptOrigin)
        {
            if (ptUser.DistanceTo(ptOrigin) < 1 / 304.8)
                return null;

            // Candidate directions are tried in order: view right, view up, then each of those
            // rotated 45° about the view direction. Each must be within π/60 (3°) of the cursor.
            // For example, a cursor at (10,0.3) is about 1.7° off right and snaps to (10,0); a
            // cursor at (10,1) is about 5.7° off, matches nothing and returns null.
            Autodesk.Revit.DB.View view = uiDoc.ActiveView;
            Autodesk.Revit.DB.Line projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, view.RightDirection);
            XYZ pt = projectLine.Project(ptUser).XYZPoint;

            if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 60))
            {
                return pt;
            }
            else
            {
                projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, view.UpDirection);
                pt = projectLine.Project(ptUser).XYZPoint;

                if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 60))
                {
                    return pt;
                }
                else
                {
                    Transform trans = Transform.CreateRotation(view.ViewDirection, Math.PI / 4);
                    XYZ webDir = trans.OfVector(view.RightDirection);
                    projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, webDir);
                    pt = projectLine.Project(ptUser).XYZPoint;

                    if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 60))
                    {
                        return pt;
                    }
                    else
                    {
                        webDir = trans.OfVector(view.UpDirection);
                        projectLine = Autodesk.Revit.DB.Line.CreateUnbound(ptOrigin, webDir);
                        pt = projectLine.Project(ptUser).XYZPoint;

                        if (pt.DistanceTo(ptOrigin) > 1e-1 && Get3PtAngle(pt, ptOrigin, ptUser) < (Math.PI / 60))
                        {
                            return pt;
                        }
                        else
                            return null;
                    }
                }
            }
        }
        /// <summary>
        /// 获取一条垂直方向穿过原始线段中点的线
        /// </summary>
        /// <param name="originalLine"></param>
        /// <returns></returns>
        public LineExtend GetNormalVecLine(LineExtend originalLine)
        {
            // The normal comes from (0,0,1) × vec, which turns the segment's horizontal part 90°
            // counterclockwise with the same length. For example, (0,0,0)–(4,0,0) gives midpoint
            // (2,0,0) and the line (2,0,0)–(2,4,0). A segment along Z gives a zero vector, so both
            // points coincide.
            XYZ vec = originalLine.EndPoint - originalLine.StartPoint;
            XYZ midPoint = originalLine.StartPoint.Add(vec / 2);
            XYZ vecNormal = new XYZ(0, 0, 1);
            XYZ vecReal = vecNormal.CrossProduct(vec);

            XYZ pt2 = midPoint.Add(vecReal);
            return new LineExtend(midPoint, pt2);
        }


        protected double Get3PtAngle(XYZ pt1, XYZ ptOrigin, XYZ pt2)
        {
            // Returns the angle at ptOrigin between the rays to pt1 and pt2, in radians from 0 to
            // π.
            XYZ sPt1 = pt1 - ptOrigin;
            XYZ sPt2 = pt2 - ptOrigin;
            return sPt1.AngleTo(sPt2);
        }



    }
}

/*
 * Provides a Revit line jig for placing a passage between two parallel walls. While the end point
 * is being picked, Draw gathers host and linked walls near the cursor and looks for two walls on
 * opposite sides of it. It offsets their centre lines by half a wall thickness toward the start
 * point, then draws the resulting rectangle with its diagonals. The offset pair and the
 * rectangle's far edge stay in fields between paints. PickEndPoint, which sets the end-point stage
 * that Draw checks, uses them to move the picked end point off that edge and to recentre the start
 * point between the pair.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelviNex;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Linq;
using JalleNia.CloudFamily.Utils;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;

namespace WELROREN.Common
{
    /// <summary>
    /// Shares base-class state (StartPoint, EndPoint, m_ptCur, curves, JigStage, ResetPoint)
    /// between the paint-driven Draw and the blocking PickEndPoint.
    /// </summary>
    public class PassageJigPolarAxis : PELineJig
    {
        /// <summary>
        /// Document of the UI document passed in, searched for host walls in Draw.
        /// </summary>
        private Document doc;
        //墙体图元的中心线
        MepCurveHelp.LineExtend LineE1D = null;
        /// <summary>
        /// Together with LineE1D, holds the accepted pair of unbounded lines shifted from the wall
        /// centre lines toward the start point; Draw sets or clears them on each paint and
        /// PickEndPoint reads them to centre the start and end points.
        /// </summary>
        MepCurveHelp.LineExtend LineE2D = null;
        //门洞投影线
        List<Line> pillarLines = new List<Line>();
        //门洞顶线
        Line doodLine = null;
        //危险尺寸标注线
        MepCurveHelp.LineExtend LineF1D = null;
        /// <summary>
        /// Together with LineF1D, holds the rectangle's two side edges, each running from the start
        /// point's projection to the cursor's projection on one line of the pair.
        /// </summary>
        MepCurveHelp.LineExtend LineF2D = null;

        /// <summary>
        /// Starts idle with axis snapping, the only ResetPoint mode in Draw whose snapped point
        /// feeds the wall search; polar and ortho modes only move the on-screen cursor.
        /// </summary>
        public PassageJigPolarAxis(Autodesk.Revit.UI.UIDocument uiDoc) : base(uiDoc)
        {
            JigStage = PELineJig.EStage.eNoOper;
            ResetPoint = EResetPoint.eResetAxis;
            doc = uiDoc.Document;
            // Detaches the two handlers below from the base-class events for the cursor leaving or
            // entering the form client area.
            OnMouseLeaveFormClientEvent -= OnMouseLeaveFormClient;
            OnMouseMoveIntoFormClientEvent -= OnMouseMovedFormClient;
        }
        void OnMouseLeaveFormClient(object sender, EventArgs e)
        {
            if (m_UserForm != null)
            {
            }
        }

        void OnMouseMovedFormClient(object sender, EventArgs e)
        {
            if (m_UserForm != null)
            {

            }
        }

        /// <summary>
        /// ptStart is passed by ref so the caller gets back the start point recentred between the
        /// walls; when the last Draw left a pair and far edge, EndPoint is replaced by a point
        /// derived from that edge, so the pick itself only feeds the direction test.
        /// </summary>
        public override XYZ PickEndPoint(ref XYZ ptStart, String strPrompt = "请确定直线终点：")
        {
            try
            {
                // Setting eEndPt before the blocking PickPoint lets Draw preview the passage while
                // the mouse moves; the stage returns to eNoOper at the end whatever the outcome.
                JigStage = PELineJig.EStage.eEndPt;
                StartPoint = ptStart;
                EndPoint = UiDoc.Selection.PickPoint(strPrompt);

                //捕捉点纠正
                EndPoint = GetResetPoint(StartPoint, EndPoint);
                if (doodLine != null && LineE1D != null&& LineE2D != null)
                {
                    if (!getPassageDirection(StartPoint, EndPoint, LineE1D).IsAlmostEqualTo(new XYZ(0, 0, 0)))
                    {
                        XYZ polarDirection = getPassageDirection(StartPoint, EndPoint, LineE1D);
                        EndPoint = (doodLine.GetEndPoint(0) + doodLine.GetEndPoint(1)) / 2;
                        // With offset lines at y=1 and y=9 and a far edge from (20,9) to (20,1),
                        // the midpoint is (20,5) and len2 is 4 + 4 = 8, the clear width between
                        // the lines, so the next step moves EndPoint 4 back along polarDirection.
                        double len2 = LineE1D.GetDistance(EndPoint) + LineE2D.GetDistance(EndPoint);
                        /*
                         * PickEndPoint这个函数，是根据实际图元的2个控制点而区分对齐方式的，
                         * 图元的GetEndPoint(0)在图元(0)方向的右边，GetEndPoint(1)在图元(0)方向的左边，
                         * 如果按照左下角对齐，那么应该先将EndPoint的值向polarDirection的负方向移动Length的一半
                         * 如果按照居中对齐，那么应该先将EndPoint的值向polarDirection的负方向移动Length的长度
                         */
                        EndPoint = -polarDirection * len2 / 2 + EndPoint;

                        // ptStart is recentred only when it projects onto both lines; the midpoint
                        // of the two projections lies halfway between the offset lines.
                        if (LineE1D.GetProject(ptStart) != null && LineE2D.GetProject(ptStart) != null)
                        {
                            ptStart = (LineE1D.GetProject(ptStart) + LineE2D.GetProject(ptStart)) / 2;
                        }
                    }
                    else
                    {
                        // A zero result from getPassageDirection still snaps the end to the far
                        // edge's midpoint, but without the back-shift or start recentring.
                        EndPoint = (doodLine.GetEndPoint(0) + doodLine.GetEndPoint(1)) / 2;
                    }
                }
            }
            catch (Exception)
            {
                // Reached when PickPoint throws, as it does when the pick is cancelled; if the
                // prompt dialog is active, its typed value becomes the line length instead.
                if (m_prompDlg != null && CmdEndType == ECmdEndType.ePrompt)
                {
                    CmdEndType = XUiJigBase.ECmdEndType.eContinue;
                    XYZ pt1 = Client2Revit(m_ptCur);
                    pt1 = GetResetPoint(StartPoint, pt1);
                    String strInputVal = m_prompDlg.GetInputValue();
                    // The typed value is read as millimetres and divided by 304.8 into Revit's
                    // internal feet, e.g. 3048 gives 10 ft; the direction runs from the start
                    // point toward the snapped current cursor position.
                    double dLen = Convert.ToDouble(strInputVal) / 304.8;
                    XYZ vec = (pt1 - StartPoint).Normalize();
                    EndPoint = StartPoint + vec * dLen;
                }
                else
                {
                    // A null EndPoint tells the caller that no end point was chosen.
                    EndPoint = null;
                }
            }
            JigStage = PELineJig.EStage.eNoOper;
            return EndPoint;
        }
        /// <summary>
        /// Runs on each paint; in the end-point stage it rebuilds the wall pair and passage
        /// rectangle around the cursor and draws them over the base jig graphics. Any exception
        /// ends the paint silently, leaving the fields with whatever values they held when it was
        /// thrown.
        /// </summary>
        public override void Draw(System.Windows.Forms.PaintEventArgs paintEventArgs)
        {
            try
            {
                base.Draw(paintEventArgs);
                if (!m_ptCur.IsEmpty && paintEventArgs != null)
                {
                    if (JigStage == PELineJig.EStage.eEndPt)
                    {
                        #region 防止终点不能居中对齐门洞构件
                        // leftPt is the model point used for the wall search; only axis snapping
                        // replaces it, while polar and ortho snapping change only m_ptCur.
                        XYZ openingPt = Client2Revit(m_ptCur);
                        XYZ leftPt = openingPt;
                        #region define pt
                        if (ResetPoint == EResetPoint.eResetPolar)
                        {
                            XYZ ptNew_RevitUcs = JigFuncs.GetProjectPoint(base.UiDoc, openingPt, StartPoint, LineAngle);
                            m_ptCur = this.Revit2Client(ptNew_RevitUcs);
                        }
                        else if (ResetPoint == EResetPoint.eResetOrtho)
                        {
                            XYZ pt1 = JigFuncs.GetOrthoPoint(base.UiDoc, openingPt, StartPoint);
                            m_ptCur = Revit2Client(pt1);
                        }
                        else if (ResetPoint == EResetPoint.eResetAxis)
                        {
                            // Passes one degree (Math.PI / 180 radians) to GetAxisPoint; a null
                            // result keeps the raw cursor point.
                            XYZ pt1 = JigFuncs.GetAxisPoint(base.UiDoc, openingPt, StartPoint, Math.PI / 180);
                            if (pt1 != null)
                            {
                                leftPt = pt1;
                            }
                        }
                        #endregion

                        //找出当前正在移动的点pt附近的赋予危险尺寸属性的构建，并添加到集合中
                        double dbr = 13500 / 304.8;
                        // dbr is 13500 mm in feet, so the box spans 13.5 m each way in plan; in
                        // height it runs from 0.1 ft to 3.2 ft above the cursor point, because
                        // subtracting a negative z raises the minimum.
                        Outline range = new Outline(leftPt - new XYZ(dbr, dbr, -0.1), leftPt + new XYZ(dbr, dbr, 3.2));
                        BoundingBoxIntersectsFilter boundFilter = new BoundingBoxIntersectsFilter(range);
                        ElementCategoryFilter eleCatetory = new ElementCategoryFilter(BuiltInCategory.OST_Walls);
                        FilteredElementCollector eleCollector = new FilteredElementCollector(doc);
                        LogicalAndFilter filter = new LogicalAndFilter(eleCatetory, boundFilter);
                        // Walls from linked models that meet the same box are added to the host
                        // walls, so linked walls can bound a passage too.
                        List<Element> linkList = RevitToolsHelp.GetLinkIntersectsElemet(doc, boundFilter);
                        List<Wall> wList = eleCollector.WherePasses(filter).OfType<Wall>().ToList();
                        if (linkList != null)
                        {
                            foreach (Element e in linkList)
                            {
                                if (e is Wall)
                                {
                                    wList.Add(e as Wall);
                                }
                            }
                        }


                        //下面是避免门洞构建放置到门框上，并找出鼠标所放置的墙体
                        Dictionary<XYZ, Wall> dic1 = new Dictionary<XYZ, Wall>();
                        Dictionary<XYZ, Wall> dic2 = new Dictionary<XYZ, Wall>();
                        foreach (Wall w in wList)
                        {
                            // Curve.Project clamps to a bounded curve's ends, so a projection
                            // equal to either end means the cursor lies beyond that wall's extent
                            // and the wall is skipped.
                            if (((w.Location) as LocationCurve).Curve.Project(leftPt) != null)
                            {
                                XYZ intersetPt = ((w.Location) as LocationCurve).Curve.Project(leftPt).XYZPoint;
                                if (!intersetPt.IsAlmostEqualTo((w.Location as LocationCurve).Curve.GetEndPoint(0))
                                    && !intersetPt.IsAlmostEqualTo((w.Location as LocationCurve).Curve.GetEndPoint(1)))
                                {
                                    // Walls are split by the angle at the cursor between the
                                    // direction to the start point and the direction to the wall:
                                    // under 135 degrees goes to dic1 (side walls), otherwise to
                                    // dic2 (walls beyond the cursor, away from the start).
                                    XYZ projectDir = StartPoint - leftPt;
                                    XYZ mouthDir = intersetPt - leftPt;
                                    if (mouthDir.AngleTo(projectDir) < 3 * Math.PI / 4)
                                    {
                                        dic1.Add(intersetPt, w);
                                    }
                                    else
                                    {
                                        dic2.Add(intersetPt, w);
                                    }
                                }
                            }
                        }
                        #region 侦测即将放置的门洞的两边墙体的边缘，取墙体中线的绘制上一个参考
                        bool pairFound = false;
                        List<Wall> ws = new List<Wall>();
                        //按照鼠标放置点，对排序后的门洞与墙体的两个交点点集排序，获取离当前鼠标位置最近的墙体集合的第一个元素
                        if (dic1.Count > 1)
                        {
                            // At least two candidates are needed; the nearest becomes the left
                            // wall, and its direction from the cursor sets wallDir.
                            dic1 = dic1.OrderBy(s => s.Key.DistanceTo(leftPt)).ToDictionary(s => s.Key, w => w.Value);
                            ws.Add(dic1.ElementAt(0).Value);

                            #region 判断墙体中心线与门洞投影线的关系
                            MepCurveHelp.LineExtend leftWall = new MepCurveHelp.LineExtend(((ws[0].Location) as LocationCurve).Curve as Line);
                            double hWidth0 = ws[0].Width /2.0;
                            double hWidth1 = 0;
                            MepCurveHelp.LineExtend rightWall = null;
                            XYZ wallDir = getLineDirection(leftWall, leftPt);
                            // The right wall is the first candidate, in distance order, whose
                            // projection lies in the opposite direction from the cursor within
                            // 0.001, so the cursor sits between the two walls.
                            foreach (var item in dic1)
                            {
                                if (((item.Value.Location as LocationCurve).Curve.Project(leftPt).XYZPoint - leftPt).Normalize().IsAlmostEqualTo(-wallDir, 0.001))
                                {
                                    rightWall = new MepCurveHelp.LineExtend((item.Value.Location as LocationCurve).Curve as Line);
                                    hWidth1 = item.Value.Width /2.0;
                                    break;
                                }
                            }
                            if (rightWall != null && leftWall != null)
                            {
                                /*
                                 * mouthPt、ptStart始终是墙体的中心线上的点，
                                 * 门洞宽度的一半必须考虑门洞墙体：即先把wall2d向中线方向移动，移动距离为门洞构件宽度的一半，
                                 * 然后再求出实际绘制时pillar与对应projectLine的交点
                                 */ 

                                //首先把墙体中心线移动以下
                                leftWall.MakeUnBound();rightWall.MakeUnBound();
                                // The directions point from StartPoint toward each centre line,
                                // and shifting by minus that times half the width moves each line
                                // to the face nearer the start; centre lines at y=0 and y=10, both
                                // 2 thick, with the start at y=5 give lines at y=1 and y=9.
                                XYZ wLeftDir = getLineDirection(leftWall, StartPoint);
                                XYZ wRightDir = getLineDirection(rightWall, StartPoint);
                                leftWall = duplicateLineE(leftWall, -wLeftDir * hWidth0);
                                rightWall = duplicateLineE(rightWall, -wRightDir * hWidth1);

                                //如果是平行线，说明计算正确
                                if (wLeftDir.IsAlmostEqualTo(-wRightDir, 0.0001))
                                {
                                    // Opposite directions from StartPoint mean the start lies
                                    // between the same two walls, so the pair is accepted.
                                    pairFound = true;
                                    if (LineE1D != null && LineE2D != null)
                                    {
                                        if (getLineDirection(leftWall, leftPt).IsAlmostEqualTo(getLineDirection(LineE1D, leftPt))
                                                || getLineDirection(leftWall, leftPt).IsAlmostEqualTo(-getLineDirection(LineE1D, leftPt)))
                                          {
                                            // The stored pair persists between Draw calls while a
                                            // pair is found. A new
                                            // parallel pair replaces it only if it encloses the
                                            // cursor more tightly, judged by the smaller sum of
                                            // distances. A pair with a different orientation
                                            // replaces it unconditionally.
                                            if (leftWall.GetDistance(leftPt) + rightWall.GetDistance(leftPt) < LineE1D.GetDistance(leftPt) + LineE2D.GetDistance(leftPt))
                                            {
                                                LineE1D = leftWall;
                                                LineE2D = rightWall;
                                            }
                                        }
                                        else
                                        {
                                            LineE1D = leftWall;
                                            LineE2D = rightWall;
                                        }
                                    }
                                    else
                                    {//门洞朝左侧的墙体的中心线墙体中心线
                                        LineE1D = leftWall;
                                        LineE2D = rightWall;
                                    }
                                }
                            }
                            #endregion
                        }
                        #endregion
                        // A paint without an accepted pair drops the stored pair, which clears the
                        // rectangle fields below and makes PickEndPoint keep the snapped pick.
                        if (!pairFound)
                        {
                            LineE1D = null; LineE2D = null;
                        }
                        if (LineE1D != null && LineE2D != null)
                        {
                            #region 侦测即将放置的门洞的门框，取门框外边缘的绘制上的另外一个参考
                            if (dic2.Count > 0)
                            {
                                dic2 = dic2.OrderBy(s => s.Key.DistanceTo(leftPt)).ToDictionary(s => s.Key, w => w.Value);
                                // The nearest wall beyond the cursor pulls leftPt onto its centre
                                // line, so the rectangle's far edge stops at that wall.
                                leftPt = ((dic2.First().Value.Location as LocationCurve).Curve).Project(leftPt).XYZPoint;
                            }
                            //备注：经过上面的处理，leftPt已经发生变化，需要根据最新的leftPt对这些参考点重新赋值
                            XYZ r_ptStart = LineE1D.GetProject(StartPoint);
                            XYZ r_ptEnd = LineE2D.GetProject(StartPoint);
                            XYZ r_pt1 = LineE1D.GetProject(leftPt);
                            XYZ r_pt2 = LineE2D.GetProject(leftPt);
                            curves.Clear();
                            pillarLines.Clear();
                            // The edges run r_ptStart to r_ptEnd to r_pt2 to r_pt1 and back; if
                            // StartPoint and leftPt project to nearly the same spot,
                            // Line.CreateBound throws for a too-short side and the catch ends this
                            // paint before drawing.
                            pillarLines.Add(Line.CreateBound(r_ptStart, r_ptEnd));
                            pillarLines.Add(Line.CreateBound(r_ptEnd, r_pt2));
                            pillarLines.Add(Line.CreateBound(r_pt2, r_pt1));
                            pillarLines.Add(Line.CreateBound(r_pt1, r_ptStart));
                            LineF1D = new MepCurveHelp.LineExtend(r_ptStart, r_pt1);
                            LineF2D = new MepCurveHelp.LineExtend(r_ptEnd, r_pt2);
                            // doodLine is the far edge at the cursor end, from the right line to
                            // the left; PickEndPoint uses its midpoint.
                            doodLine = Line.CreateBound(r_pt2, r_pt1);
                            // curves, shared with the base jig, receives only the four rectangle
                            // edges; the two diagonals are added to pillarLines afterwards, so
                            // they are drawn but not stored in curves.
                            curves.AddRange(pillarLines);
                            pillarLines.Add(Line.CreateBound(r_ptStart, r_pt2));
                            pillarLines.Add(Line.CreateBound(r_ptEnd, r_pt1));
                            // The preview is drawn in client coordinates with the jig pen, with
                            // Revit2Client mapping each model end point to the screen.
                            TelviNex.XGraphics tempG = new TelviNex.XGraphics(paintEventArgs.Graphics, JigPen);
                            foreach(Line wLine in pillarLines)
                            {
                                XLine2D pillarLine = new XLine2D(Revit2Client(wLine.GetEndPoint(0)), Revit2Client(wLine.GetEndPoint(1)));
                                pillarLine.Draw(tempG);
                            }
                            #endregion
                        }
                        else
                        {
                            // Clears the far edge as well, so PickEndPoint will not reuse a
                            // rectangle from an earlier paint.
                            doodLine = null; LineF1D = null; LineF2D = null;
                        }
                        #endregion
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #region 根据两条墙的直线信息，提取出门洞所在墙体的方向向量
        /// <summary>
        /// Returns an unbounded copy of the line translated by leftv, built from new end points so
        /// the input line object is not modified here.
        /// </summary>
        private MepCurveHelp.LineExtend duplicateLineE(MepCurveHelp.LineExtend wall, XYZ leftv)
        {
            //反正不管怎么取，最后都是延长线，所以直接复制等距离移动的那条直线的信息就可以
            MepCurveHelp.LineExtend leftWall = new MepCurveHelp.LineExtend(wall.StartPoint + leftv, wall.EndPoint + leftv);
            leftWall.MakeUnBound();
            return leftWall;
        }
        /// <summary>
        /// Gives the unit vector from the point to its projection on the line; Draw uses it both
        /// for which side of the cursor a wall lies on and for which side of the start point.
        /// </summary>
        private XYZ getLineDirection(MepCurveHelp.LineExtend wall, XYZ leftPt)
        {
            return (wall.GetProject(leftPt) - leftPt).Normalize();
        }
        #endregion
    }
}

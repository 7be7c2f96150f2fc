/*
 * Drives an interactive rectangle pick in Revit: the caller picks a start corner, optionally a
 * side direction, then the opposite corner. Each pick method sets JigStage only while its
 * PickPoint call runs and resets it to eNoOper afterwards. During the end-corner pick (eEndPt),
 * Draw previews the rectangle from StartPoint, RectAngle and the cursor position. CreateCurves
 * later turns the same three properties into four model lines. The pick methods, Draw and
 * CreateCurves share state only through these properties, so the start corner has to be set before
 * the end pick for the preview and curves to appear.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using Point = System.Drawing.Point;

namespace TelviNex
{
    /// <summary>
    /// 通过两个对角点动态勾画一个矩形。
    /// </summary>

    public class XRectJigPtP : XUiJigBase
    {
        /// <summary>
        /// Draw acts only on eEndPt; the other values just mark which pick is in progress.
        /// </summary>
        public enum EStage
        {
            eNoOper,
            eStartPt,
            eAnglePt,
            eEndPt
        }
        public XRectJigPtP(UIDocument uiDoc) : base(uiDoc)
        {
            JigStage = EStage.eNoOper;
        }

        #region 属性
        /// <summary>
        /// 矩形的起始点
        /// </summary>
        public XYZ StartPoint { get; set; } = default(XYZ);

        /// <summary>
        /// 矩形方向矢量
        /// </summary>
        public XYZ RectAngle { get; set; } = default(XYZ);

        /// <summary>
        /// 另一端点
        /// </summary>
        public XYZ EndPoint { get; set; } = default(XYZ);

        /// <summary>
        /// 识别当前操作的状态
        /// </summary>
        public EStage JigStage { get; set; } = EStage.eNoOper;
        #endregion

        #region 方法
        /// <summary>
        /// 拾取矩形的第一个角点。 如果当前操作被取消，则返回null。
        /// </summary>
        /// <param name="strPrompt">操作提示</param>
        /// <returns>拾取到的点</returns>
        public XYZ PickStartPoint(string strPrompt = "请确定矩形第一个角点：")
        {
            try
            {
                JigStage = EStage.eStartPt;
                StartPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                // A cancelled or failed pick sets StartPoint to null, so a stale corner from an
                // earlier pick is never returned.
                StartPoint = null;
            }
            JigStage = EStage.eNoOper;
            return StartPoint;
        }
        /// <summary>
        /// 拾取起始点
        /// </summary>
        /// <param name="strPrompt">拾取点的提示</param>
        /// <returns>拾取到的点</returns>
        public XYZ PickStartPointN(string strPrompt = "请确定矩形第一个角点：")
        {
            // Unlike PickStartPoint, a failed pick here leaves StartPoint unchanged, so the
            // earlier value, or null on first use, is returned.
            try
            {
                JigStage = EStage.eStartPt;
                StartPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
            }
            JigStage = EStage.eNoOper;
            return StartPoint;
        }
        /// <summary>
        /// 拾取矩形侧边方向矢量。
        /// </summary>
        /// <param name="ptStart">起始点</param>
        /// <param name="strPrompt">操作提示</param>
        /// <returns></returns>
        public XYZ PickRectAngle(XYZ ptStart,string strPrompt = "请确定矩形方向：")
        {
            try
            {
                JigStage = EStage.eAnglePt;
                // StartPoint is stored before the pick, so it is kept even if the user cancels.
                StartPoint = ptStart;
                XYZ ptTemp = UiDoc.Selection.PickPoint(strPrompt);
                // The direction is a unit vector from the start toward the picked point: start
                // (0,0,0) and pick (3,4,0) give (0.6,0.8,0). On cancel, RectAngle keeps its
                // previous value.
                RectAngle = (ptTemp - StartPoint).Normalize();
            }
            catch
            {
            }
            JigStage = EStage.eNoOper;
            return RectAngle;
        }
        /// <summary>
        /// 拾取矩形的另一对角点。 如果当前操作被取消，则返回null。
        /// </summary>
        /// <param name="ptStart">起始点</param>
        /// <param name="vtAngle">角度方向</param>
        /// <param name="strPrompt">操作提示</param>
        /// <returns>拾取到的点</returns>
        public XYZ PickEndPoint(XYZ ptStart, XYZ vtAngle, 
            string strPrompt = "请确定矩形另一对角点：")
        {
            try
            {
                JigStage = EStage.eEndPt;
                StartPoint = ptStart;
                // Passing null for vtAngle makes Draw and CreateCurves fall back to the active
                // view's right direction.
                RectAngle = vtAngle;
                EndPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                EndPoint = null;
            }
            JigStage = EStage.eNoOper;
            return EndPoint;
        }
        /// <summary>
        /// 拾取矩形的另一对角点。
        /// </summary>
        /// <param name="ptStart">起始点</param>
        /// <param name="strPrompt">操作提示</param>
        /// <returns>拾取到的点</returns>
        public XYZ PickEndPoint(XYZ ptStart,
            string strPrompt = "请确定矩形另一对角点：")
        {
            try
            {
                JigStage = EStage.eEndPt;
                StartPoint = ptStart;
                // This overload does not touch RectAngle, so a direction from an earlier pick
                // still applies; a failed pick keeps the old EndPoint.
                EndPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
            }
            JigStage = EStage.eNoOper;
            return EndPoint;
        }
        /// <summary>
        /// 画Jig时的响应函数。 在拾取另一对角点时，以起始点和当前光标位置绘制矩形。
        /// </summary>
        /// <param name="paintEventArgs">Windows绘制环境</param>
        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);

            // No outline is drawn while the cursor position is still Point.Empty.
            if (m_ptCur != Point.Empty && paintEventArgs != null)
            {
                if (JigStage == EStage.eEndPt)
                {
                    // Any exception while building the preview only skips this frame's outline.
                    try
                    {
                        XYZ ptEnd = Client2Revit(m_ptCur);
                        // The first side runs along RectAngle, or along the view's right
                        // direction when none was picked. Start (0,0), direction (1,0) and
                        // cursor (4,3) give (4,0) and (0,3).
                        XYZ ptTRight = Line.CreateUnbound(StartPoint, RectAngle ?? UiDoc.ActiveView.RightDirection).Project(ptEnd).XYZPoint;
                        // The fourth corner is the cursor shifted back by the first side: (4,3) +
                        // ((0,0) − (4,0)) = (0,3).
                        XYZ ptBLeft = ptEnd + (StartPoint - ptTRight);

                        // Only the three computed corners are mapped back to client pixels; the
                        // cursor corner uses m_ptCur directly.
                        Point pt1 = Revit2Client(StartPoint);
                        Point pt2 = Revit2Client(ptTRight);
                        Point pt3 = Revit2Client(ptBLeft);

                        Graphics g = paintEventArgs.Graphics;

                        // The outline runs start → projected corner → cursor → fourth corner →
                        // start.
                        XGraphics xg = new XGraphics(g, JigPen);
                        XLine2D line1 = new XLine2D(pt1, pt2);
                        line1.Draw(xg);

                        XLine2D line2 = new XLine2D(pt2, m_ptCur);
                        line2.Draw(xg);

                        XLine2D line3 = new XLine2D(m_ptCur, pt3);
                        line3.Draw(xg);

                        XLine2D line4 = new XLine2D(pt3, pt1);
                        line4.Draw(xg);
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// 在完成Jig操作后，由主函数调用，根据拾取到的参数建立矩形线条。
        /// </summary>
        /// <returns>矩形线条列表</returns>
        public override List<Curve> CreateCurves()
        {
            // If a step fails, the list holds only the lines added before the failure, and it may
            // be empty.
            List<Curve> listCurves = new List<Curve>();

            try
            {
                // As the preview: the first side along RectAngle, or the view's right direction.
                XYZ ptTRight = Line.CreateUnbound(StartPoint, RectAngle ?? UiDoc.ActiveView.RightDirection).Project(EndPoint).XYZPoint;
                // Same corner construction as the preview in Draw, with EndPoint in place of the
                // cursor.
                XYZ ptBLeft = EndPoint + (StartPoint - ptTRight);

                // If EndPoint lies on the first side's line, ptTRight equals EndPoint, so line2
                // has zero length; Revit's CreateBound rejects such a line and only line1 is
                // returned.
                Line line1 = Line.CreateBound(StartPoint, ptTRight);
                listCurves.Add(line1);

                Line line2 = Line.CreateBound(ptTRight, EndPoint);
                listCurves.Add(line2);

                Line line3 = Line.CreateBound(EndPoint, ptBLeft);
                listCurves.Add(line3);

                Line line4 = Line.CreateBound(ptBLeft, StartPoint);
                listCurves.Add(line4);
            }
            catch
            { }

            return listCurves;
        }
        #endregion // 方法
    }
}

/*
 * Previews and then builds either a rectangle centred on a picked point or a circle around it.
 * PickStartPoint stores the size, sets JigStage to eEndPt for the duration of Revit's PickPoint
 * and resets it afterwards; Draw paints only in that stage, converting the cursor to model
 * coordinates and drawing with JigPen. CreateCurves then turns StartPoint and the stored size into
 * Revit curves, four bounded lines or one unbound arc.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;
using JalleNia.CloudFamily.RevitAPI2016;

namespace TelviNex
{
    /// <summary>
    /// 以拾取点为中心，按给定的宽度和高度动态勾画一个矩形；
    /// 高度为0时以宽度为半径勾画一个圆。
    /// </summary>

    public class XJigHelp : XUiJigBase
    {
        /// <summary>
        /// Full rectangle width, or the circle radius when height is 0; both are in model units,
        /// not pixels.
        /// </summary>
        public double width = 0;
        /// <summary>
        /// Compared exactly with 0: any non-zero value, even a negative one, selects the rectangle
        /// in both Draw and CreateCurves.
        /// </summary>
        public double height = 0;
        public XJigHelp(UIDocument uiDoc) : base(uiDoc)
        {
            JigStage = EStage.eNoOper;
        }
        public enum EStage
        {
            eNoOper,
            eStartPt,
            eAnglePt,
            eEndPt
        }
        #region 属性
        /// <summary>
        /// 中心点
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
        /// 拾取中心点。 如果当前操作被取消，则返回null。
        /// </summary>
        /// <param name="width1">宽度（画圆时为半径）</param>
        /// <param name="height1">高度，为0时画圆</param>
        /// <param name="strPrompt">操作提示</param>
        /// <returns>拾取到的点</returns>
        public XYZ PickStartPoint(double width1, double height1,string strPrompt = "请确定中心点：")
        {
            try
            {
                width = width1;
                height = height1;
                // Set before PickPoint so that repaints during the pick draw the preview; eEndPt
                // is the only stage Draw reacts to.
                JigStage = EStage.eEndPt;
                StartPoint = UiDoc.Selection.PickPoint(strPrompt);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Only cancellation is turned into a null result; any other exception from
                // PickPoint leaves this method.
                StartPoint = null;
            }
            // Back to eNoOper so that later repaints draw nothing.
            JigStage = EStage.eNoOper;
            return StartPoint;
        }
        /// <summary>
        /// 画Jig时的响应函数。 以当前光标位置为中心绘制矩形或圆。
        /// </summary>
        /// <param name="paintEventArgs">Windows绘制环境</param>
        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);

            // Point.Empty is (0,0), so a cursor lying exactly on the client origin is also
            // skipped.
            if (m_ptCur != Point.Empty && paintEventArgs != null)
            {
                if (JigStage == EStage.eEndPt)
                {
                    try
                    {
                        Graphics g = paintEventArgs.Graphics;
                        XYZ ptCur = Client2Revit(m_ptCur);
                        // Each repaint overwrites StartPoint with the cursor position;
                        // PickStartPoint then replaces it with the picked point, or with null on
                        // cancel.
                        StartPoint = ptCur;
                       
                        #region 生成矩形
                        // Corners are built in model space around the cursor and then mapped to
                        // client pixels; for centre (10,5), width 4 and height 2 they are (8,6),
                        // (8,4), (12,4) and (12,6).
                        if (height != 0)
                        {
                            var pt1 = Revit2Client(new XYZ(ptCur.X - width / 2, ptCur.Y + height / 2, 0));
                            var pt2 = Revit2Client(new XYZ(ptCur.X - width / 2, ptCur.Y - height / 2, 0));
                            var pt3 = Revit2Client(new XYZ(ptCur.X + width / 2, ptCur.Y - height / 2, 0));
                            var pt4 = Revit2Client(new XYZ(ptCur.X + width / 2, ptCur.Y + height / 2, 0));
                            XGraphics xg = new XGraphics(g, JigPen);
                            XLine2D line1 = new XLine2D(pt1, pt2);
                            line1.Draw(xg);
                            XLine2D line2 = new XLine2D(pt2, pt3);
                            line2.Draw(xg);
                            XLine2D line3 = new XLine2D(pt3, pt4);
                            line3.Draw(xg);
                            XLine2D line4 = new XLine2D(pt4, pt1);
                            line4.Draw(xg);
                        }
                        #endregion
                        #region 生成圆
                        else
                        {
                            // The model point one radius to the right is projected to the client,
                            // and its pixel distance from the cursor becomes the screen radius, so
                            // the preview follows the view's current scale.
                            Point ptOnCircle = Revit2Client(new XYZ(ptCur.X + width, ptCur.Y, 0));
                            int iRadius = XDrawable2D.GetDistance(ptOnCircle, m_ptCur);

                            XCircle2D circle = new XCircle2D(m_ptCur, iRadius);

                            XGraphics xg = new XGraphics(g, JigPen);
                            circle.Draw(xg);
                        }
                        #endregion
                        // Any failure in conversion or drawing is swallowed, so a bad frame simply
                        // draws nothing.
                        EndPoint = ptCur;
                    }
                    catch
                    { }
                }
            }
        }
        /// <summary>
        /// 在完成Jig操作后，由主函数调用，根据拾取到的参数建立矩形线条或圆。
        /// </summary>
        /// <returns>线条列表</returns>
        public override List<Curve> CreateCurves()
        {
            // On a null StartPoint or any Revit error the catch below returns whatever curves were
            // added before the failure, possibly none.
            List<Curve> listCurves = new List<Curve>();

            try
            {
                if (height != 0)
                {
                    // Same corner order as the preview, with Z fixed at 0, so the four lines form
                    // a closed loop on the XY plane.
                    XYZ pts1 = new XYZ(StartPoint.X - width / 2, StartPoint.Y + height / 2, 0);
                    XYZ pts2 = new XYZ(StartPoint.X - width / 2, StartPoint.Y - height / 2, 0);
                    XYZ pts3 = new XYZ(StartPoint.X + width / 2, StartPoint.Y - height / 2, 0);
                    XYZ pts4 = new XYZ(StartPoint.X + width / 2, StartPoint.Y + height / 2, 0);

                    Line line1 = Line.CreateBound(pts1, pts2);
                    listCurves.Add(line1);

                    Line line2 = Line.CreateBound(pts2, pts3);
                    listCurves.Add(line2);

                    Line line3 = Line.CreateBound(pts3, pts4);
                    listCurves.Add(line3);

                    Line line4 = Line.CreateBound(pts4, pts1);
                    listCurves.Add(line4);
                }
                else
                {
                    // The plane takes its normal from the sketch plane and its origin from the
                    // picked centre.
                    double dRadius = width;//这里传进来的为半径
                    Plane HorisontalPlane = RevitVersionExtension.CreatePlanByNormalAndOrigin(SketchPlane.GetPlane().Normal, this.StartPoint);

                    // The arc runs from 0 to π, and MakeUnbound then removes its bounds so the
                    // single curve stands for the full circle of that radius.
                    Arc crvArc = Arc.Create(HorisontalPlane, dRadius, 0, Math.PI);
                    crvArc.MakeUnbound();

                    listCurves.Add(crvArc);
                }

            }
            catch
            { }

            return listCurves;
        }
        #endregion // 方法
    }
}

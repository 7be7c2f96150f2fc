/*
 * An interactive rubber-band line tool for Revit. The caller picks a start point, then an end
 * point, and Draw repaints a preview from the start point to the cursor. The preview is a single
 * line or a band of parallel offset lines, and can carry a dimension label. The picked end point
 * and the preview both pass through the snapping rule chosen by ResetPoint, so what is drawn
 * matches what is returned. Once both points are set, CreateCurves builds bound model lines using
 * the same offset layout as DrawMutilLine. The label's font, format, brush and sizes are static,
 * so all instances share whatever the last constructor created.
 */
using Autodesk.Revit.DB;
using WELROREN.Common;
using Autodesk.Revit.UI;
using TelviNex;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System;
using JalleNia.CloudFamily.Utils;
using MepCurveHelp = JalleNia.CloudFamily.Utils.MepCurveHelp;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Form = System.Windows.Forms.Form;
namespace WELROREN.Common
{
    /// <summary>
    /// Builds on the base jig's cursor point (m_ptCur), its client/model coordinate conversions,
    /// its pen and its document, and adds the two-stage line pick, snapping and previews.
    /// </summary>
    public class PELineJig : TelviNex.XUiJigBase, System.IDisposable
    {
        #region 属性
        public List<Curve> curves = new List<Curve>();
        /// <summary>
        /// Angle passed to JigFuncs.GetProjectPoint; it is read only when ResetPoint is
        /// eProjectPoint.
        /// </summary>
        public double LineAngle { get; set; }
        public XYZ StartPoint { get; set; }
        public XYZ EndPoint { get; set; }
        /// <summary>
        /// Draw shows a preview only while this is eEndPt, which PickEndPoint sets for the duration
        /// of the pick.
        /// </summary>
        public EStage JigStage { get; set; } = EStage.eNoOper;
        public EResetPoint ResetPoint { get; set; } = EResetPoint.eNOReset;
        public Color DragLineColor { get; set; } = Color.FromArgb(175, 222, 239);
        public AlignType PointAlignType { get; set; } = AlignType.eMiddle;
        /// <summary>
        /// Model-unit spacing between consecutive parallel lines, and their sum is the band width.
        /// Empty means a single line; N entries give N+1 lines.
        /// </summary>
        public List<double> MutilLineDist { get; set; } = new List<double>();
        /// <summary>
        /// When true, the band also gets a cap line across each end, spanning the full band width.
        /// </summary>
        public bool DrawEndLine { get; set; } = false;
        public bool DrawSize { get; set; } = false;
        /// <summary>
        /// SizeOffset and BorderLength are pixel sizes taken from the primary screen height. For
        /// 1080 px: SizeOffset = (int)6.48 = 6, BorderLength = (int)43.2 = 43, and the label font
        /// is 2.5 × 6 = 15 px.
        /// </summary>
        public static int SizeOffset { get; set; }
        public static int BorderLength { get; set; }
        public static Font SizeFont { get; set; }
        public static System.Drawing.StringFormat TextFormat { get; set; }
        public static SolidBrush SizeTextBrush { get; set; }
        public static Color SizeLineColor { get; set; }

        /// <summary>
        /// Pick stage. eStartPt and eNoOper draw no preview, and eEndPt enables it.
        /// </summary>
        public enum EStage
        {
            eNoOper = 0,
            eStartPt = 1,
            eEndPt = 2
        };
        /// <summary>
        /// Where the picked line sits in the band. eLeft keeps it as the first line (shift 0),
        /// eRight makes it the last (shift = band width), and eMiddle centres the band on it (shift
        /// = half width).
        /// </summary>
        public enum AlignType
        {
            eMiddle,
            eLeft,
            eRight
        }

        #endregion
        #region 构造与析构
        /// <summary>
        /// Recomputes every static label resource from the screen height, replacing any set by an
        /// earlier instance. The brush copies the jig pen's colour at this moment, because Color is
        /// a value type, so later pen colour changes do not alter label text.
        /// </summary>
        public PELineJig(UIDocument uiDoc) : base(uiDoc)
        {
            int scrnHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            PELineJig.SizeOffset = (int)(0.006 * scrnHeight);
            PELineJig.BorderLength = (int)(0.04 * scrnHeight);
            PELineJig.SizeFont = new Font("微软雅黑", 2.5f * PELineJig.SizeOffset, GraphicsUnit.Pixel);
            PELineJig.TextFormat = new System.Drawing.StringFormat
                (
                System.Drawing.StringFormatFlags.NoClip
                );
            PELineJig.TextFormat.Alignment = System.Drawing.StringAlignment.Center;
            PELineJig.TextFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            PELineJig.SizeLineColor = Color.FromArgb(126, 163, 255);
            PELineJig.SizeTextBrush = new System.Drawing.SolidBrush(this.JigPen.Color);
            this.OnMouseLeaveFormClientEvent += this.PECurveJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent += this.PECurveJig_OnMouseMoveIntoFormClientEvent;
        }
        /// <summary>
        /// Same setup as the other constructor, and also keeps the user form so the mouse
        /// enter/leave handlers can test for it.
        /// </summary>
        public PELineJig(UIDocument uiDoc,Form userForm) : base(uiDoc)
        {
            int scrnHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            PELineJig.SizeOffset = (int)(0.006 * scrnHeight);
            PELineJig.BorderLength = (int)(0.04 * scrnHeight);
            PELineJig.SizeFont = new Font("微软雅黑", 2.5f * PELineJig.SizeOffset, GraphicsUnit.Pixel);
            PELineJig.TextFormat = new System.Drawing.StringFormat
                (
                System.Drawing.StringFormatFlags.NoClip
                );
            PELineJig.TextFormat.Alignment = System.Drawing.StringAlignment.Center;
            PELineJig.TextFormat.LineAlignment = System.Drawing.StringAlignment.Center;
            PELineJig.SizeLineColor = Color.FromArgb(126, 163, 255);
            PELineJig.SizeTextBrush = new System.Drawing.SolidBrush(this.JigPen.Color);
            this.OnMouseLeaveFormClientEvent += this.PECurveJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent += this.PECurveJig_OnMouseMoveIntoFormClientEvent;
            this.m_UserForm = userForm;
        }
        /// <summary>
        /// Releases the static font, format and brush shared by every instance, so a new PELineJig
        /// must be constructed before DrawLineSize or DrawLinesSize is used again. It also detaches
        /// the two mouse handlers.
        /// </summary>
        public void Dispose()
        {
            base.Dispose();
            PELineJig.SizeFont.Dispose();
            PELineJig.TextFormat.Dispose();
            PELineJig.SizeTextBrush.Dispose();
            this.OnMouseLeaveFormClientEvent -= this.PECurveJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent -= this.PECurveJig_OnMouseMoveIntoFormClientEvent;
        }

        private void PECurveJig_OnMouseLeaveFormClientEvent(object sender, System.EventArgs e)
        {
            if (this.m_UserForm != null)
            {
            }
        }
        private void PECurveJig_OnMouseMoveIntoFormClientEvent(object sender, System.EventArgs e)
        {
            if (this.m_UserForm != null)
            {
            }
        }
        #endregion
        #region 公开方法
        /// <summary>
        /// Any exception from PickPoint, such as the cancellation Revit raises when the user
        /// presses Esc, leaves StartPoint null, so callers must test the result. The stage is
        /// returned to eNoOper whichever way the pick ends.
        /// </summary>
        public XYZ PickStartPoint(string strPrompt = "请确定直线起点：")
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
        /// Returns the stored EndPoint without picking; derived classes may override it.
        /// </summary>
        public virtual XYZ PickEndPoint(ref XYZ ptStart, string strPrompt = "请确定直线终点：")
        {
            return EndPoint;
        }
        /// <summary>
        /// Sets ptStart as StartPoint and enters eEndPt so Draw previews while PickPoint waits. A
        /// clicked point is snapped by GetResetPoint. If the pick throws while a prompt dialog
        /// exists and CmdEndType is eJigUserForm, the typed length is used along the cursor's
        /// snapped direction instead. Otherwise EndPoint becomes null.
        /// </summary>
        public XYZ PickEndPoint(XYZ ptStart, string strPrompt = "请确定直线终点：")
        {
            try
            {
                JigStage = EStage.eEndPt;
                this.StartPoint = ptStart;
                //选择终点
                EndPoint = this.UiDoc.Selection.PickPoint(strPrompt);
                //获取重定点
                EndPoint = GetResetPoint(this.StartPoint, EndPoint);
            }
            catch 
            {
                //鼠标右键
                if (this.m_prompDlg != null && this.CmdEndType == ECmdEndType.eJigUserForm)
                {
                    // Cleared first so a later pick is not treated as a typed-length entry.
                    CmdEndType = ECmdEndType.eNoEndState;
                    //客户机坐标
                    XYZ ptReal = Client2Revit(m_ptCur);
                    //二维投影到激活视图点
                    Line currLine = Line.CreateUnbound(ptReal, UiDoc.ActiveView.ViewDirection);
                    // Moves the cursor point along the view direction until it is level with
                    // StartPoint's depth, so the direction below lies in the view plane.
                    ptReal = currLine.Project(this.StartPoint).XYZPoint;
                    //重定位点
                    ptReal = GetResetPoint(this.StartPoint, ptReal);
                    string strInputValue = this.m_prompDlg.GetInputValue();
                    double dLen = Convert.ToDouble(strInputValue);
                    // Example: start (0,0,0), snapped cursor (10,0,0) and typed "5" give direction
                    // (1,0,0) and EndPoint (5,0,0), in model units.
                    XYZ direction = (ptReal - StartPoint).Normalize();
                    EndPoint = StartPoint + (direction * dLen);
                }
                else
                {
                    EndPoint = null;
                }
            }
            JigStage = EStage.eNoOper;
            return EndPoint;
        }

        //获取重置的变换点
        public XYZ GetResetPoint(XYZ ptBase, XYZ ptUser)
        {
            XYZ retPt = ptUser;
            if (ResetPoint == EResetPoint.eProjectPoint)
            {
                retPt = JigFuncs.GetProjectPoint(UiDoc, ptUser, ptBase, this.LineAngle);
            }
            else if (ResetPoint == EResetPoint.eOrthoPoint)
            {
                retPt = JigFuncs.GetOrthoPoint(UiDoc, ptUser, ptBase);
            }
            else if (ResetPoint == EResetPoint.eAxisPoint)
            {
                XYZ ptNew = JigFuncs.GetAxisPoint(UiDoc, ptUser, ptBase, Math.PI / 180);
                if (ptNew != null)
                    retPt = ptNew;
            }
            return retPt;
        }

        #endregion

        #region 公开方法
        /// <summary>
        /// Repeats the GetResetPoint rules inline because, besides the snapped model point, it must
        /// also write the snapped position back into m_ptCur so the preview ends where the pick
        /// will land. The axis guide line is drawn only when axis snapping succeeds.
        /// </summary>
        public override void Draw(PaintEventArgs paintEventArgs)
        {
            //基类完成点的变换
            base.Draw(paintEventArgs);
            // Returns before any conversion when there is no cursor position, or outside the
            // end-point stage.
            if (m_ptCur.IsEmpty || JigStage != EStage.eEndPt)
            {
                return;
            }
            //变换点坐标到实际模型坐标,直线重置点
            XYZ ptRealCur = Client2Revit(m_ptCur);
            if (ptRealCur == null)
            {
                return;
            }
            if (ResetPoint == EResetPoint.eProjectPoint)
            {
                ptRealCur = JigFuncs.GetProjectPoint(UiDoc, ptRealCur, this.StartPoint, this.LineAngle);
                m_ptCur = Revit2Client(ptRealCur);
            }
            else if (ResetPoint == EResetPoint.eOrthoPoint)
            {
                ptRealCur = JigFuncs.GetOrthoPoint(UiDoc, ptRealCur, this.StartPoint);
                m_ptCur = Revit2Client(ptRealCur);
            }
            else if (ResetPoint == EResetPoint.eAxisPoint)
            {
                XYZ ptNew = JigFuncs.GetAxisPoint(UiDoc, ptRealCur, this.StartPoint, Math.PI / 180);
                if (ptNew != null)
                {
                    ptRealCur = ptNew;
                    m_ptCur = Revit2Client(ptRealCur);
                    DrawAxisLine(paintEventArgs.Graphics, this.StartPoint, ptRealCur);
                }
            }
            XGraphics graphics = new XGraphics(paintEventArgs.Graphics, this.JigPen);
            // The drag colour is applied only for this preview and restored at the end, because
            // the pen belongs to the base jig.
            Color oldColor = graphics.m_pen.Color;
            graphics.m_pen.Color = this.DragLineColor;
            if(MutilLineDist.Count < 1)
            {
                XLine2D ln = new XLine2D(this.Revit2Client(this.StartPoint), m_ptCur);
                ln.Draw(graphics);
                if (this.DrawSize == true)
                {
                    // Revit's internal length unit is the foot, so the ×304.8 below yields
                    // millimetres; 10 ft shows as 3048.
                    double dDist = this.StartPoint.DistanceTo(ptRealCur);
                    // The displayed value is the model distance multiplied by 304.8, with default
                    // formatting and no rounding.
                    string strText = string.Format("{0}", dDist * 304.8);
                    PELineJig.DrawLineSize
                        (
                        this.Revit2Client(this.StartPoint),
                        this.Revit2Client(ptRealCur),
                        strText,
                        graphics
                        );
                }
            }
            else
            {
                DrawMutilLine(this.StartPoint, ptRealCur, graphics);
            }
            graphics.m_pen.Color = oldColor;

        }

        /// <summary>
        /// Uses StartPoint and EndPoint as set by the pick methods. It returns an empty list if
        /// either is null or if any curve creation throws, for example when the points coincide.
        /// Band output order is the two end caps (if DrawEndLine), then the shifted base line, then
        /// one line per distance. Example: distances {2,3} with eMiddle give width 5 and shift 2.5,
        /// so the lines lie at offsets −2.5, −0.5 and 2.5 along newdir; with caps there are 5
        /// curves.
        /// </summary>
        public override List<Curve> CreateCurves()
        {
            List<Curve> ret = new List<Curve>();
            try
            {
                if (StartPoint != null && EndPoint != null)
                {
                    if (MutilLineDist.Count < 1)
                    {
                        ret.Add(Line.CreateBound(StartPoint, EndPoint));
                    }
                    else
                    {
                        XYZ ptStart = this.StartPoint;
                        XYZ ptEnd = this.EndPoint;
                        XYZ dir = (ptEnd - ptStart).Normalize();
                        // Rotating the line direction by −90° about the view direction gives the
                        // in-view perpendicular used as the offset direction.
                        Transform matrix = Transform.CreateRotation(
                            this.UiDoc.ActiveView.ViewDirection, -Math.PI / 2);
                        XYZ newdir = matrix.OfVector(dir);
                        double dist = 0.0;
                        foreach (double d in MutilLineDist)
                            dist += d;
                        double delt =0.0;
                        if (PointAlignType == AlignType.eRight)
                            delt = dist;
                        else if (PointAlignType == AlignType.eMiddle)
                            delt = dist / 2;
                        // Shifting both ends back by delt places the band according to
                        // PointAlignType before the lines are stepped out.
                        ptStart -= newdir * delt;
                        ptEnd -= newdir * delt;
                        if (DrawEndLine == true)
                        {
                            XYZ ptS2 = ptStart + newdir * dist;
                            XYZ ptE2 = ptEnd + newdir * dist;
                            ret.Add(Line.CreateBound(ptStart, ptS2));
                            ret.Add(Line.CreateBound(ptEnd, ptE2));
                        }
                        ret.Add(Line.CreateBound(ptStart, ptEnd));
                        foreach (double d in MutilLineDist)
                        {
                            ptStart += newdir * d;
                            ptEnd += newdir * d;
                            Line l = Line.CreateBound(ptStart, ptEnd);
                            ret.Add(l);
                        }
                    }
                }
            }
            catch { }
            return ret;
        }

        /// <summary>
        /// Returns the unit direction from the projection of startXYZ to the projection of endXYZ
        /// on passageLine. If either projection is null it returns the zero vector.
        /// </summary>
        protected XYZ getPassageDirection(XYZ startXYZ,XYZ endXYZ,MepCurveHelp.LineExtend passageLine)
        {
            XYZ direction = new XYZ();
            if (passageLine.GetProject(startXYZ) != null && passageLine.GetProject(endXYZ) != null)
            {
                direction = (passageLine.GetProject(endXYZ) - passageLine.GetProject(startXYZ)).Normalize();
            }
            return direction;
        }

        /// <summary>
        /// Same geometry as the band branch of CreateCurves, but each model point is converted to
        /// client pixels and drawn. The two must stay in step so the preview matches the created
        /// curves.
        /// </summary>
        public void DrawMutilLine(XYZ ptBaseS, XYZ ptBaseE, XGraphics graphics)
        {
            Transform matrix = Transform.CreateRotation(this.UiDoc.ActiveView.ViewDirection, -Math.PI / 2);
            XYZ dir = (ptBaseE - ptBaseS).Normalize();
            XYZ newdir = matrix.OfVector(dir);
            double dist = 0.0;
            foreach (double d in MutilLineDist)
                dist += d;
            double delt = 0.0;
            if (PointAlignType == AlignType.eRight)
                delt = dist;
            else if (PointAlignType == AlignType.eMiddle)
                delt = dist / 2;
            ptBaseS -= newdir * delt;
            ptBaseE -= newdir * delt;
            if (DrawEndLine == true)
            {
                XYZ ptS2 = ptBaseS + newdir * dist;
                XYZ ptE2 = ptBaseE + newdir * dist;
                XLine2D ln1 = new XLine2D(Revit2Client(ptBaseS), Revit2Client(ptS2));
                XLine2D ln2 = new XLine2D(Revit2Client(ptBaseE), Revit2Client(ptE2));
                ln1.Draw(graphics);
                ln2.Draw(graphics);
            }
            XLine2D ln = new XLine2D(Revit2Client(ptBaseS), Revit2Client(ptBaseE));
            ln.Draw(graphics);
            foreach(double d in MutilLineDist)
            {
                ptBaseS += newdir * d;
                ptBaseE += newdir * d;
                ln = new XLine2D(Revit2Client(ptBaseS), Revit2Client(ptBaseE));
                ln.Draw(graphics);
            }
        }
        /// <summary>
        /// Dimension-style label beside a screen-space segment; it does nothing when TwoPointDist
        /// is under 10 pixels. The baseline is offset SizeOffset off the segment. The dimension
        /// line sits BorderLength from the segment and is extended SizeOffset past each end, with a
        /// tick at each end. The text is centred BorderLength plus half the font height out and
        /// rotated to the segment angle. With 1080 px the line sits 6 + 37 = 43 px out.
        /// </summary>
        public static void DrawLineSize(Point ptStart, Point ptEnd, string strSizeText, XGraphics graphics)
        {
            SortTwoPoint(ref ptStart, ref ptEnd);
            if (TwoPointDist(ptStart, ptEnd) < 10)
            {
                return;
            }
            double dAngle = TwoPointAngle(ptStart, ptEnd);
            double dLineAngle = dAngle + Math.PI / 2;
            //保留图形设备原有颜色
            Color oldColor = graphics.m_pen.Color;
            //设置新该图形设备起始点颜色及文本颜色
            graphics.m_pen.Color = PELineJig.SizeLineColor;
            Font txtFont = PELineJig.SizeFont;

            Point ptBaseS = OffsetPoint(ptStart, dLineAngle, PELineJig.SizeOffset);
            Point ptBaseE = OffsetPoint(ptEnd, dLineAngle, PELineJig.SizeOffset);
            Point ptMidS = OffsetPoint(ptBaseS, dLineAngle, PELineJig.BorderLength
                - PELineJig.SizeOffset);
            Point ptMidE = OffsetPoint(ptBaseE, dLineAngle, PELineJig.BorderLength
                - PELineJig.SizeOffset);
            XLine2D mainLine = new XLine2D(OffsetPoint(ptMidS, dAngle, -PELineJig.SizeOffset),
                OffsetPoint(ptMidE, dAngle, PELineJig.SizeOffset));
            mainLine.Draw(graphics);

            XLine2D sLine = new XLine2D(OffsetPoint(ptMidS, dAngle + 45, PELineJig.SizeOffset),
                OffsetPoint(ptMidS, dAngle + 45, -PELineJig.SizeOffset));
            sLine.Draw(graphics);
            XLine2D eLine = new XLine2D(OffsetPoint(ptMidE, dAngle + 45, PELineJig.SizeOffset),
                OffsetPoint(ptMidE, dAngle + 45, -PELineJig.SizeOffset));
            eLine.Draw(graphics);
            Point ptCenter = OffsetPoint(ptBaseS, dAngle,
                TwoPointDist(ptStart, ptEnd) / 2);
            Point ptTextCenter = OffsetPoint(ptCenter, dLineAngle,
                (int)(PELineJig.BorderLength + txtFont.Height / 2));
            PointF ptTxt = new PointF(ptTextCenter.X, ptTextCenter.Y);
            // Radians are converted to degrees and the sign negated for RotateAt.
            float angle = -(float)(dAngle / Math.PI * 180);
            graphics.m_graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
            // Graphics.Transform returns a copy, so rotating deltMatrix changes nothing until it
            // is assigned back. initMatrix is restored afterwards so later drawing is not rotated.
            Matrix initMatrix = graphics.m_graphics.Transform;
            Matrix deltMatrix = graphics.m_graphics.Transform;
            deltMatrix.RotateAt(angle, ptTxt);
            graphics.m_graphics.Transform = deltMatrix;
            graphics.m_graphics.DrawString(strSizeText, txtFont,
                PELineJig.SizeTextBrush, ptTxt, PELineJig.TextFormat);
            graphics.m_graphics.Transform = initMatrix;
            //恢复图形设备图形颜色
            graphics.m_pen.Color = oldColor;
        }
        /// <summary>
        /// Same label as DrawLineSize, plus two extension lines from the offset base points out to
        /// BorderLength. The dimension line at BorderLength − SizeOffset therefore crosses them
        /// SizeOffset short of their outer ends.
        /// </summary>
        public static void DrawLinesSize(Point ptStart, Point ptEnd, string strSizeText, XGraphics graphics)
        {
            SortTwoPoint(ref ptStart, ref ptEnd);
            if (TwoPointDist(ptStart, ptEnd) < 10)
            {
                return;
            }
            double dAngle = TwoPointAngle(ptStart, ptEnd);
            double dLineAngle = dAngle + Math.PI / 2;
            //保留图形设备原有颜色
            Color oldColor = graphics.m_pen.Color;
            //设置新该图形设备起始点颜色及文本颜色
            graphics.m_pen.Color = PELineJig.SizeLineColor;
            Font txtFont = PELineJig.SizeFont;

            Point ptBaseS = OffsetPoint(ptStart, dLineAngle, PELineJig.SizeOffset);
            Point ptBaseE = OffsetPoint(ptEnd, dLineAngle, PELineJig.SizeOffset);
            Point ptMidS = OffsetPoint(ptBaseS, dLineAngle, PELineJig.BorderLength);
            XLine2D ln1 = new XLine2D(ptBaseS, ptMidS);
            ln1.Draw(graphics);
            Point ptMidE = OffsetPoint(ptBaseE, dLineAngle, PELineJig.BorderLength);
            XLine2D ln2 = new XLine2D(ptBaseE, ptMidE);
            ln2.Draw(graphics);


            Point ptSSE = OffsetPoint(ptBaseS, dLineAngle, PELineJig.BorderLength
                - PELineJig.SizeOffset);
            Point ptSEE = OffsetPoint(ptBaseE, dLineAngle, PELineJig.BorderLength
                - PELineJig.SizeOffset);
            XLine2D mainLine = new XLine2D(OffsetPoint(ptSSE, dAngle, -PELineJig.SizeOffset),
                OffsetPoint(ptSEE, dAngle, PELineJig.SizeOffset));
            mainLine.Draw(graphics);

            XLine2D sLine = new XLine2D(OffsetPoint(ptSSE, dAngle + 45, PELineJig.SizeOffset),
                OffsetPoint(ptSSE, dAngle + 45, -PELineJig.SizeOffset));
            sLine.Draw(graphics);
            XLine2D eLine = new XLine2D(OffsetPoint(ptSEE, dAngle + 45, PELineJig.SizeOffset),
                OffsetPoint(ptSEE, dAngle + 45, -PELineJig.SizeOffset));
            eLine.Draw(graphics);
            Point ptCenter = OffsetPoint(ptBaseS, dAngle,
                TwoPointDist(ptStart, ptEnd) / 2);
            Point ptTextCenter = OffsetPoint(ptCenter, dLineAngle,
                (int)(PELineJig.BorderLength + txtFont.Height / 2));
            PointF ptTxt = new PointF(ptTextCenter.X, ptTextCenter.Y);
            float angle = -(float)(dAngle / Math.PI * 180);
            graphics.m_graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixel;
            Matrix initMatrix = graphics.m_graphics.Transform;
            Matrix deltMatrix = graphics.m_graphics.Transform;
            deltMatrix.RotateAt(angle, ptTxt);
            graphics.m_graphics.Transform = deltMatrix;
            graphics.m_graphics.DrawString(strSizeText, txtFont,
                PELineJig.SizeTextBrush, ptTxt, PELineJig.TextFormat);
            graphics.m_graphics.Transform = initMatrix;
            //恢复图形设备图形颜色
            graphics.m_pen.Color = oldColor;
        }
        #endregion
    }
}

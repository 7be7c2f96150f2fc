/*
 * Runs an interactive line pick in Revit in up to three stages: a start point, an end point and a
 * dimension location point, each taken with Selection.PickPoint. While a pick is running, JigStage
 * tells Draw which preview to paint over the view. During the end-point stage it shows the snapped
 * line, or a stack of parallel lines built from MutilLineDist, with a millimetre dimension. During
 * the location stage it shows the line shifted through the cursor. StartPoint and EndPoint are
 * shared state, so the normal order is PickStartPoint, then PickEndPoint, then optionally
 * PickLocationPoint. CreateCurves turns the final points and offsets into Revit Line objects.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelviNex;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;


namespace TelviNex
{
    /// <summary>
    /// 用于距离标注的鼠标跟随类。本类可以绘制一条带标注的线段，用于距离标注
    /// </summary>
    public class XLineJig : XUiJigBase, IDisposable
    {
        #region 公共类型

        /// <summary>
        /// 直线绘制阶段的枚举
        /// </summary>
        public enum EStage
        {
            /// <summary>
            /// Draw paints only what the base class draws in this stage, and each Pick method
            /// returns JigStage to it when it ends.
            /// </summary>
            eNoOper = 0,        ///< 无用户交互状态（对应MouseMove中的鼠标指针）
            eStartPt = 1,       ///< 输入起点（对应鼠标的第1次屏幕定点）
            eEndPt = 2,         ///< 输入终点（对应鼠标的第2次屏幕定点）
            eLocationPt = 3,    ///< 输入标注线位置点
            /// <summary>
            /// Alias with the same value (1) as eStartPt, so the two compare equal.
            /// </summary>
            eStartOper = eStartPt, ///< 开始操作（即输入起点阶段）
        }

        /// <summary>
        /// Sets where the base line sits in the stack of parallel lines: eLeft keeps it as the
        /// first line, eRight makes it the last, and eMiddle centres the stack on it.
        /// </summary>
        public enum AlignType//设置引线对其方式
        {
            eMiddle = 0,//中对其
            eLeft = 1,//左对其
            eRight = 2,//右对其
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uiDoc">用户图形界面类，与Application.ActiveUIDocument是相同引用</param>
        public XLineJig(UIDocument uiDoc)
            : base(uiDoc)
        {
            // With ResetPoint starting at eNoOper, the first Shift press saves eNoOper and
            // switches to eByAxis, and the next press restores eNoOper.
            m_SavedResetPoint = EResetPoint.eByAxis;
            JigStage = EStage.eNoOper;
            ResetPoint = EResetPoint.eNoOper;

            // DragLineColor is only assigned in this file; the preview lines are drawn with
            // JigPen.
            DragLineColor = Color.FromArgb(175, 222, 239);    // 鼠标跟随时引导线的颜色
            PointAlignType = AlignType.eMiddle;
            MutilLineDist = new List<double>();

            DrawEndLine = false;
            DrawSize = false;

            // Sizes scale with the primary screen height. For example, 1080 px gives SizeOffset
            // (int)6.48 = 6, BorderLength (int)43.2 = 43 and a 15 px font. These are static, so
            // every constructor call overwrites the values all instances share.
            int scrHeight = Screen.PrimaryScreen.Bounds.Height;
            SizeOffset = (int)(scrHeight * 0.006);                          // 标注线端部偏移量
            BorderLength = (int)(scrHeight * 0.04);                         // 标注文字边框长度
            SizeFont = new Font(XLabel.EN_ARIAL, 2.5f * SizeOffset, GraphicsUnit.Pixel);    // 标注文字字体
            TextFormat = new StringFormat(StringFormatFlags.NoClip);
            TextFormat.Alignment = StringAlignment.Center;
            TextFormat.LineAlignment = StringAlignment.Center;

            SizeLineColor = Color.FromArgb(126, 163, 255);
            // The text brush takes JigPen's colour, not SizeLineColor, so the dimension text and
            // the dimension lines can differ in colour.
            SizeTextBrush = new SolidBrush(JigPen.Color);


            // These subscriptions are removed again in Dispose.
            this.OnKeyDownEvent += XSizeLineJig_OnKeyDownEvent;
            this.OnMouseLeaveFormClientEvent += XSizeLineJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent += XSizeLineJig_OnMouseMoveIntoFormClientEvent;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="uiDoc">用户图形界面类，与Application.ActiveUIDocument是相同引用</param>
        /// <param name="userForm">用户图层，一般是一个WinForm窗体的实例</param>
        public XLineJig(UIDocument uiDoc, System.Windows.Forms.Form userForm)
            : base(uiDoc)
        {
            m_SavedResetPoint = EResetPoint.eByAxis;
            JigStage = EStage.eNoOper;
            // Here both the current and the saved mode start as eByAxis, so a Shift press restores
            // eByAxis.
            ResetPoint = EResetPoint.eByAxis;

            DragLineColor = Color.FromArgb(175, 222, 239);    // 鼠标跟随时引导线的颜色
            PointAlignType = AlignType.eMiddle;
            MutilLineDist = new List<double>();

            DrawEndLine = false;
            DrawSize = false;

            int scrHeight = Screen.PrimaryScreen.Bounds.Height;
            SizeOffset = (int)(scrHeight * 0.006);                          // 标注线端部偏移量
            BorderLength = (int)(scrHeight * 0.04);                         // 标注文字边框长度
            SizeFont = new Font(XLabel.EN_ARIAL, 2.5f * SizeOffset, GraphicsUnit.Pixel);    // 标注文字字体
            TextFormat = new StringFormat(StringFormatFlags.NoClip);
            TextFormat.Alignment = StringAlignment.Center;
            TextFormat.LineAlignment = StringAlignment.Center;

            SizeLineColor = Color.FromArgb(126, 163, 255);
            SizeTextBrush = new SolidBrush(JigPen.Color);


            this.OnKeyDownEvent += XSizeLineJig_OnKeyDownEvent;
            this.OnMouseLeaveFormClientEvent += XSizeLineJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent += XSizeLineJig_OnMouseMoveIntoFormClientEvent;

            // Only this constructor assigns m_UserForm; the mouse enter and leave handlers test it
            // for null.
            m_UserForm = userForm;
        }

        /// <summary>
        /// IDispose接口方法（本函数不可被显示调用）
        /// </summary>
        public new void Dispose()
        {
            // SizeFont, TextFormat and SizeTextBrush are static, so these calls dispose the
            // objects that the most recent constructor call created.
            base.Dispose();   // 先做基类的指针释放
            SizeFont.Dispose();
            TextFormat.Dispose();
            SizeTextBrush.Dispose();

            // Detaches the handlers attached in the constructor, so the base class no longer calls
            // into this instance.
            this.OnKeyDownEvent -= XSizeLineJig_OnKeyDownEvent;
            this.OnMouseLeaveFormClientEvent -= XSizeLineJig_OnMouseLeaveFormClientEvent;
            this.OnMouseMoveIntoFormClientEvent -= XSizeLineJig_OnMouseMoveIntoFormClientEvent;
        }
        #endregion

        #region 鼠标事件绑定
        /// <summary>
        /// 当鼠标移动到窗体控件外部的处理
        /// </summary>
        /// <param name="e"></param>
        /// <param name="g"></param>
        private void XSizeLineJig_OnMouseLeaveFormClientEvent(object e, EventArgs g)
        {
            if (m_UserForm != null)
            {
            }
        }

        /// <summary>
        /// 当鼠标从窗体控件外部移动到窗体控件内部的处理
        /// </summary>
        /// <param name="e"></param>
        /// <param name="g"></param>
        private void XSizeLineJig_OnMouseMoveIntoFormClientEvent(object e, EventArgs g)
        {
            if (m_UserForm != null)
            {
            }
        }

        #endregion

        #region 接口成员实现


        /// <summary>
        /// 确定直线起点（本函数包含UiDoc.Selection.PickPoint交互的全过程，因此仅在鼠标静止时运行）
        /// </summary>
        /// <param name="strPrompt">提示字符串</param>
        /// <returns>起点位置（可能返回NULL，当用户点击ESC时）</returns>
        public XYZ PickStartPoint(string strPrompt = "请确定直线起点：")
        {
            // PickPoint throws when the user cancels, for example with Esc. The catch turns any
            // exception into a null result.
            try
            {
                // Set before PickPoint blocks, so the repaints that happen during the pick see the
                // current stage.
                JigStage = EStage.eStartPt;
                StartPoint = this.UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                StartPoint = null;
            }

            // Reached on both the success path and the cancel path, so the preview stops after the
            // pick.
            JigStage = EStage.eNoOper;
            return StartPoint;
        }

        /// <summary>
        /// 确定直线终点（本函数包含UiDoc.Selection.PickPoint交互的全过程，因此仅在鼠标静止时运行） 
        /// </summary>
        /// <param name="strPrompt">提示字符串</param>
        /// <param name="ptStart">(输入的) 直线的起点位置，本函数需要该数据来进行“极轴”计算</param>
        /// <returns>终点位置（可能返回NULL，当用户点击ESC时）</returns>
        public XYZ PickEndPoint(XYZ ptStart, string strPrompt = "请确定直线终点：")
        {
            try
            {
                // Axis snapping is forced on at the start of every end-point pick, whatever mode
                // Shift left behind.
                JigStage = EStage.eEndPt;
                ResetPoint = EResetPoint.eByAxis;
                // Draw reads StartPoint during the pick, so it must be set before PickPoint.
                this.StartPoint = ptStart;
                EndPoint = this.UiDoc.Selection.PickPoint(strPrompt);
                // The picked point is snapped by the current mode; GetResetPoint in eByAxis uses
                // the angle argument π/8.
                EndPoint = GetResetPoint(StartPoint, EndPoint);

                // Snaps again with the π/180 argument that DrawLine uses, so the result matches
                // the preview whenever GetAxisPoint returns a point.
                XYZ ptTemp = JigFuncs.GetAxisPoint(UiDoc, EndPoint, StartPoint, Math.PI / 180);
                if (ptTemp != null)
                {
                    this.EndPoint = ptTemp;
                }
            }
            catch
            {
                // A pick ended with Enter while the prompt dialog exists means the user typed a
                // length instead of clicking; any other exception is treated as a cancel.
                if (m_prompDlg != null && CmdEndType == ECmdEndType.eEnter)
                {
                    // Reset so that a later exception is not read as another Enter.
                    CmdEndType = ECmdEndType.eOther;
                    // m_ptCur holds the cursor as DrawLine last snapped it, so the typed length
                    // follows the previewed direction.
                    XYZ ptCur = Client2Revit(m_ptCur);
                        // The unbound line runs through the cursor along the view direction.
                        // Projecting StartPoint onto it moves the cursor point to StartPoint's
                        // depth, so the direction below lies in the view plane.
                        Line lTempLine = Line.CreateUnbound(ptCur, UiDoc.ActiveView.ViewDirection);
                        ptCur = lTempLine.Project(StartPoint).XYZPoint;

                    ptCur = GetResetPoint(StartPoint, ptCur);

                    string str1 = m_prompDlg.GetInputValue();
                    // Clears the dialog so the next pick starts with no typed value.
                    m_prompDlg.SetInputValue(null);
                    // A null string converts to 0, which gives EndPoint equal to StartPoint. Text
                    // that is not a number throws here, and that exception leaves this catch block
                    // before JigStage is reset.
                    double myInputHeight = System.Convert.ToDouble(str1);
                    XYZ vDir = (ptCur - StartPoint).Normalize();

                    // The typed value is in millimetres and Revit works in feet (304.8 mm each).
                    // For example, "1000" moves 1000 / 304.8 ≈ 3.281 ft along vDir.
                    EndPoint = (StartPoint + vDir * myInputHeight / 304.8);
                }
                else
                {
                    // Cancel: the caller receives null.
                    this.EndPoint = null;
                }
            }
            JigStage = EStage.eNoOper;
            return EndPoint;
        }

        public XYZ PickLocationPoint(string strPrompt = "请确定标注位置点：")
        {
            try
            {
                // Draw's preview in this stage reads StartPoint and EndPoint, so both must already
                // be set.
                JigStage = EStage.eLocationPt;
                DimLocationPoint = this.UiDoc.Selection.PickPoint(strPrompt);
            }
            catch
            {
                // Any exception, including a user cancel, gives a null location.
                DimLocationPoint = null;
            }

            JigStage = EStage.eNoOper;
            return DimLocationPoint;
        }


        #endregion

        #region 其他功能

        /// <summary>
        /// 键盘按下事件处理函数（Shift键切换极轴模式）
        /// </summary>
        /// <param name="e"></param>
        /// <param name="g"></param>
        private void XSizeLineJig_OnKeyDownEvent(object e, KeyEventArgs g)
        {
            // Toggle example: in eByOrtho, Shift saves eByOrtho and switches to eByAxis, and a
            // second Shift restores eByOrtho.
            if (g.KeyCode == Keys.ShiftKey)
            {
                if (ResetPoint == EResetPoint.eByAxis)//如果是极轴就切换为之前保存的复位方式
                {
                    ResetPoint = m_SavedResetPoint;
                }
                else//如果不是极轴就切换为极轴模式
                {
                    m_SavedResetPoint = ResetPoint;
                    ResetPoint = EResetPoint.eByAxis;
                }
            }
        }

        /// <summary>
        /// 根据极轴方式获取一个点
        /// </summary>
        /// <param name="ptBase">基础点(例如线的起始点)</param>
        /// <param name="ptUser">用户点</param>
        /// <returns></returns>
        public XYZ GetResetPoint(XYZ ptBase, XYZ ptUser)
        {
            // Each mode pulls the user point toward ptBase in its own way; modes with no case
            // return the point unchanged.
            switch (ResetPoint)
            {
                case EResetPoint.eByAngle://主角度优先
                    // Uses LineAngle, which must already be set in radians by the caller.
                    ptUser = JigFuncs.GetProjectPoint(UiDoc, ptUser, ptBase, LineAngle);
                    break;
                case EResetPoint.eByOrtho:
                    ptUser = JigFuncs.GetOrthoPoint(UiDoc, ptUser, ptBase);
                    break;
                case EResetPoint.eByAxis:
                    // GetAxisPoint may return null, for example when no axis applies; the
                    // unsnapped point is kept then.
                    XYZ vAxis = JigFuncs.GetAxisPoint(UiDoc, ptUser, ptBase, Math.PI / 8);
                    if (vAxis != null) ptUser = vAxis;
                    break;
                default:
                    break;
            }
            return ptUser;
        }
        #endregion

        #region 绘制处理
        /// <summary>
        /// 标准的框架绘制函数
        /// </summary>
        public override void Draw(PaintEventArgs paintEventArgs)
        {
            // 调用基类的绘图，用于绘制十字星
            base.Draw(paintEventArgs);

            // Point.IsEmpty is true for (0,0), so the preview is skipped until a cursor position
            // has been recorded.
            if (m_ptCur.IsEmpty)
            {
                return;
            }

            //绘制直线
            if (JigStage == EStage.eEndPt)
            {
                // Only the end-point stage previews the rubber-band line from StartPoint.
                DrawLine(paintEventArgs);
            }

            if (JigStage == EStage.eLocationPt)
            {
                // Only the location stage previews the finished line moved to the cursor.
                DrawSizeLine(paintEventArgs);
            }
        }
        private void DrawSizeLine(PaintEventArgs e)
        {
            XYZ ptCur = Client2Revit(m_ptCur);
            // The line keeps its direction and length and is translated so that it passes through
            // the cursor; StartPoint and EndPoint must be non-null here.
            Line movedLine = GetAMoveLine(Line.CreateBound(StartPoint, EndPoint), ptCur);
            XYZ s = movedLine.GetEndPoint(0);
            XYZ ee = movedLine.GetEndPoint(1);
            XGraphics graphics = new XGraphics(e.Graphics, JigPen);
            XLine2D drawLine = new XLine2D(Revit2Client(s), Revit2Client(ee));
            drawLine.Draw(graphics);

            // The translation keeps the length, so the label shows the picked line's length in
            // millimetres.
            double dist = s.DistanceTo(ee);
            string strSizeText = string.Format(XLabel.CN_MilliMeter, dist * 304.8);
            DrawLineSize(Revit2Client(s), Revit2Client(ee), strSizeText, graphics);
        }

        /// <summary>
        /// 绘制直线
        /// </summary>
        /// <param name="e"></param>
        private void DrawLine(PaintEventArgs e)
        {
            // Each branch writes the snapped point back to m_ptCur. PickEndPoint's Enter path
            // reads m_ptCur, so it uses the same snapped direction.
            XYZ ptCur = Client2Revit(m_ptCur);
            if (ResetPoint == EResetPoint.eByAngle)
            {
                ptCur = JigFuncs.GetProjectPoint(UiDoc, ptCur, StartPoint, LineAngle);
                m_ptCur = Revit2Client(ptCur);
            }
            else if (ResetPoint == EResetPoint.eByOrtho)
            {
                ptCur = JigFuncs.GetOrthoPoint(UiDoc, ptCur, StartPoint);
                m_ptCur = Revit2Client(ptCur);
            }
            else if (ResetPoint == EResetPoint.eByAxis)
            {
                // 绘制极轴方式绘图
                XYZ ptAxis = JigFuncs.GetAxisPoint(UiDoc, ptCur, StartPoint, Math.PI / 180);
                if (ptAxis != null)
                {
                    ptCur = ptAxis;
                    m_ptCur = Revit2Client(ptCur);
                    // The axis guide is drawn only when an axis point was found.
                    DrawAxisLine(e.Graphics, StartPoint, ptCur);
                }
            }

            XGraphics graphics = new XGraphics(e.Graphics, JigPen);
            double dist = 0;
            string strSizeText = null;
            //绘制平行线
            if (MutilLineDist.Count < 1)
            {
                //绘制直线
                XLine2D drawLine = new XLine2D(Revit2Client(StartPoint), Revit2Client(ptCur));
                // With no offsets, a single line from StartPoint to the snapped cursor is drawn.
                drawLine.Draw(graphics);
            }
            else
            {
                //绘制平行线
                DrawMutilLine(StartPoint, ptCur, graphics);
            }

            // Measured from StartPoint to the snapped cursor and converted from feet to
            // millimetres for the label.
            dist = StartPoint.DistanceTo(ptCur);
            strSizeText = string.Format(XLabel.CN_MilliMeter, dist * 304.8);
            DrawLineSize(Revit2Client(StartPoint), Revit2Client(ptCur), strSizeText, graphics);
        }

        /// <summary>
        /// Moves the line by the vector from the foot of ptNew on the line to ptNew. Example: line
        /// (0,0,0)-(10,0,0) and ptNew (3,4,0) give foot (3,0,0), offset (0,4,0) and result
        /// (0,4,0)-(10,4,0).
        /// </summary>
        public Line GetAMoveLine(Line oldLine, XYZ ptNew)
        {
            XYZ sP = oldLine.GetEndPoint(0);
            XYZ eP = oldLine.GetEndPoint(1);
            XYZ footPoint = CalculateFootPoint(sP, eP, ptNew);
            XYZ offset = ptNew - footPoint;
            return Line.CreateBound(sP + offset, eP + offset);
        }

        public XYZ CalculateFootPoint(XYZ ptStart, XYZ ptEnd, XYZ point)
        {
            // Endpoints closer than 0.1 internal units give no usable direction, so ptStart is
            // returned.
            if (ptStart.DistanceTo(ptEnd) < 0.1)
            {
                return ptStart;
            }
            XYZ sonFootPoint = null;
            //求直线AB的长度
            double lineLength = Math.Sqrt((ptEnd.X - ptStart.X) * (ptEnd.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (ptEnd.Y - ptStart.Y) + (ptEnd.Z - ptStart.Z) * (ptEnd.Z - ptStart.Z));//求直线AB的长度
            //计算直线的比例系数
            double recRatio = (ptEnd.X - ptStart.X) * (point.X - ptStart.X) + (ptEnd.Y - ptStart.Y) * (point.Y - ptStart.Y) + (ptEnd.Z - ptStart.Z) * (point.Z - ptStart.Z);
            // recRatio = (AB·AP)/|AB|², with no clamping, so the foot can lie beyond the segment.
            // Example: A(0,0,0), B(10,0,0), P(12,5,0) give 120/100 = 1.2 and foot (12,0,0).
            recRatio = recRatio / (lineLength * lineLength);
            //求垂足坐标
            double pX = ptStart.X + (ptEnd.X - ptStart.X) * recRatio;
            double pY = ptStart.Y + (ptEnd.Y - ptStart.Y) * recRatio;
            double pZ = ptStart.Z + (ptEnd.Z - ptStart.Z) * recRatio;
            sonFootPoint = new XYZ(pX, pY, pZ);
            return sonFootPoint;
        }

        /// <summary>
        /// 返回一个直线集合
        /// </summary>
        /// <returns></returns>
        public override List<Curve> CreateCurves()
        {
            // Stays empty if either point is null. The catch below swallows any exception and
            // returns whatever lines were added before it.
            List<Curve> lines = new List<Curve>();
            try
            {
                if (StartPoint != null && EndPoint != null)
                {
                    if (MutilLineDist.Count < 1)
                    {
                        lines.Add(Line.CreateBound(StartPoint, EndPoint));
                    }
                    else
                    {
                        XYZ baseptS = StartPoint;
                        XYZ baseptE = EndPoint;
                        //方向
                        XYZ baseDir = (baseptE - baseptS).Normalize();
                        // Rotating the line direction by -90° about the view direction gives the
                        // perpendicular in the view plane, along which the parallel lines are
                        // spaced.
                        Transform aXform = Transform.CreateRotation(UiDoc.ActiveView.ViewDirection, -Math.PI / 2);//底部的直线方向
                        XYZ aDir = aXform.OfVector(baseDir);

                        double dist = 0;
                        // dist is the total stack width. The offsets are added to model
                        // coordinates without unit conversion.
                        foreach (double item in MutilLineDist)
                        {
                            dist += item;
                        }

                        double loctionPara = 0;
                        // Example with offsets {100, 200} and dist 300: eLeft puts lines at 0,
                        // 100, 300 from the base line, eMiddle at -150, -50, 150, and eRight at
                        // -300, -200, 0.
                        if (PointAlignType == AlignType.eRight)
                        {
                            loctionPara = dist;
                        }
                        else if (PointAlignType == AlignType.eMiddle)
                        {
                            loctionPara = dist / 2;
                        }

                        baseptS = baseptS - aDir * loctionPara;
                        baseptE = baseptE - aDir * loctionPara;

                        // Two end lines join the stack's outer lines at the start and at the end,
                        // spanning the full width dist.
                        if (DrawEndLine)
                        {
                            XYZ tempPtS = baseptS + aDir * dist;
                            XYZ tempPtE = baseptE + aDir * dist;
                            lines.Add(Line.CreateBound(baseptS, tempPtS));
                            lines.Add(Line.CreateBound(baseptE, tempPtE));
                        }

                        // The first parallel line, then one per offset, so the list holds
                        // MutilLineDist.Count + 1 lines, plus 2 when DrawEndLine is set.
                        lines.Add(Line.CreateBound(baseptS, baseptE));
                        foreach (double item in MutilLineDist)
                        {
                            baseptS = baseptS + aDir * item;
                            baseptE = baseptE + aDir * item;
                            lines.Add(Line.CreateBound(baseptS, baseptE));
                        }
                    }
                }
            }
            catch { }
            return lines;
        }
        #endregion

        #region 成员变量

        /// <summary> 直线绘制阶段值 </summary>
        public EStage JigStage { get; set; }

        /// <summary> 拾取过程中，切换为极轴前保存的复位方式 </summary>
        private EResetPoint m_SavedResetPoint;

        /// <summary> 极轴复位方式下，极轴的角度(单位为弧度) </summary>
        public double LineAngle { get; set; }

        /// <summary> 最后绘制的直线的起点 </summary>
        public XYZ StartPoint { get; set; }

        /// <summary> 最后绘制的直线的终点 </summary>
        public XYZ EndPoint { get; set; }

        /// <summary>标注线的位置点</summary>
        public XYZ DimLocationPoint { get; set; }

        /// <summary> 鼠标跟随时，直线内核的绘制点位类型 </summary>
        public EResetPoint ResetPoint { get; set; }

        /// <summary> 鼠标跟随时，直线内核的颜色 </summary>
        public Color DragLineColor { get; set; }

        /// <summary>确定标注线引线基于基础直线的对其方式</summary>
        public AlignType PointAlignType { get; set; }

        /// <summary>确定标注线平行引线相对与基础直线的偏移距离，实际上就是一个double集合来记录需要平行绘制的基础线的个数,比如需要4跟线就写3个偏移距离</summary>
        public List<double> MutilLineDist { get; set; }
        /// <summary>
        /// Builds the same stack as CreateCurves but draws it in client coordinates, so layout
        /// changes must be made in both.
        /// </summary>
        public void DrawMutilLine(XYZ ptBaseS, XYZ ptBaseE, XGraphics graphics)
        {
            // Rotation about the view direction by -90° gives the perpendicular, as in
            // CreateCurves.
            Transform aXform = Transform.CreateRotation(UiDoc.ActiveView.ViewDirection, -Math.PI / 2);//底部的直线方向

            //方向
            XYZ baseDir = (ptBaseE - ptBaseS).Normalize();
            XYZ aDir = aXform.OfVector(baseDir);
            double dist = 0;
            foreach (double item in MutilLineDist)
            {
                dist += item;
            }

            double loctionPara = 0;
            if (PointAlignType == AlignType.eRight)
            {
                loctionPara = dist;
            }
            else if (PointAlignType == AlignType.eMiddle)
            {
                loctionPara = dist / 2;
            }

            // Shifts the start by the alignment amount, so the stack is placed per PointAlignType
            // before the lines are drawn.
            ptBaseS = ptBaseS - aDir * loctionPara;
            ptBaseE = ptBaseE - aDir * loctionPara;

            // End lines are drawn before the parallel lines and span the full stack width.
            if (DrawEndLine)
            {
                XYZ tempPtS = ptBaseS + aDir * dist;
                XYZ tempPtE = ptBaseE + aDir * dist;
                XLine2D baseLineStart = new XLine2D(Revit2Client(ptBaseS), Revit2Client(tempPtS));
                XLine2D baseLineEnd = new XLine2D(Revit2Client(ptBaseE), Revit2Client(tempPtE));
                baseLineStart.Draw(graphics);
                baseLineEnd.Draw(graphics);
            }

            XLine2D baseLine2 = new XLine2D(Revit2Client(ptBaseS), Revit2Client(ptBaseE));
            baseLine2.Draw(graphics);

            // Each offset is relative to the previous line, not to the base line.
            foreach (double item in MutilLineDist)
            {
                ptBaseS = ptBaseS + aDir * item;
                ptBaseE = ptBaseE + aDir * item;
                baseLine2 = new XLine2D(Revit2Client(ptBaseS), Revit2Client(ptBaseE));
                baseLine2.Draw(graphics);
            }
        }

        /// <summary>确定标注线是否绘制与终边线成直角的基础线</summary>
        public bool DrawEndLine { get; set; }

        /// <summary>确定标注线是否绘制距离标注</summary>
        public bool DrawSize { get; set; }

        /// <summary> 字节长整型：代表标注文字短轴长度单位为像素 </summary>
        public static int SizeOffset { get; set; }

        /// <summary> 字节长整型：代表标注文字延长线长度单位为像素 </summary>
        public static int BorderLength { get; set; }

        /// <summary> 标注文字字体 </summary>
        public static Font SizeFont { get; set; }

        /// <summary> 标注文字位置 </summary>
        public static StringFormat TextFormat { get; set; }

        /// <summary> 标注文字颜色 </summary>
        public static SolidBrush SizeTextBrush { get; set; }

        /// <summary> 标注线的颜色 </summary>
        public static Color SizeLineColor { get; set; }
        #endregion

        #region 静态函数

        /// <summary>
        /// 绘制标注线
        /// </summary>
        /// <param name="ptStart">标注线起点</param>
        /// <param name="ptEnd">标注线终点</param>
        /// <param name="strSizeText">标注文字</param>
        /// <param name="graphics">用于绘制的GDI图形对象</param>
        public static void DrawLineSize(Point ptStart, Point ptEnd, string strSizeText, XGraphics graphics)
        {
            // SortTwoPoint orders the endpoints, so the perpendicular offsets below fall on a side
            // fixed by that order and not by the pick order.
            XUiJigBase.SortTwoPoint(ref ptStart, ref ptEnd);
            int itDist = TwoPointDist(ptStart, ptEnd);
            // Segments under 10 px get no dimension.
            if (itDist < 10)
            {
                return;
            }

            double bitRadian = TwoPointAngle(ptStart, ptEnd);
            // The dimension graphics are offset along this perpendicular.
            double bitPlus = bitRadian + System.Math.PI * 0.5;       // 垂线方向

            // 保存之前的画笔颜色
            Color oldColor = graphics.m_pen.Color;
            // The pen is shared with the caller, so its colour is restored at the end.
            graphics.m_pen.Color = SizeLineColor;

            // 计算标注线起始点与终止点
            Point ptStart_1 = XUiJigBase.OffsetPoint(ptStart, bitPlus, SizeOffset);
            Point ptEnd_1 = XUiJigBase.OffsetPoint(ptEnd, bitPlus, SizeOffset);

            // 绘制起点旁的标注端部
            Point ptStart_2 = XUiJigBase.OffsetPoint(ptStart_1, bitPlus, BorderLength);
            XLine2D line2D = new XLine2D(ptStart_1, ptStart_2);
            line2D.Draw(graphics);
            // 绘制终点旁的标注端部
            Point ptEnd_2 = XUiJigBase.OffsetPoint(ptEnd_1, bitPlus, BorderLength);
            XLine2D line2D1 = new XLine2D(ptEnd_1, ptEnd_2);
            line2D1.Draw(graphics);

            // 绘制对角标注线
            Point ptStart2 = XUiJigBase.OffsetPoint(ptStart_1, bitPlus, BorderLength - SizeOffset);
            Point ptEnd2 = XUiJigBase.OffsetPoint(ptEnd_1, bitPlus, BorderLength - SizeOffset);
            XLine2D line2D2 = new XLine2D(XUiJigBase.OffsetPoint(ptStart2, bitRadian, -SizeOffset), XUiJigBase.OffsetPoint(ptEnd2, bitRadian, SizeOffset));
            line2D2.Draw(graphics);
            // 绘制起点旁的短横线
            XLine2D line2D3 = new XLine2D(XUiJigBase.OffsetPoint(ptStart2, bitRadian + 45, SizeOffset), XUiJigBase.OffsetPoint(ptStart2, bitRadian + 45, -SizeOffset));
            line2D3.Draw(graphics);
            // 绘制终点旁的短横线
            XLine2D line2D4 = new XLine2D(XUiJigBase.OffsetPoint(ptEnd2, bitRadian + 45, SizeOffset), XUiJigBase.OffsetPoint(ptEnd2, bitRadian + 45, -SizeOffset));
            line2D4.Draw(graphics);


            // Text is centred half the pixel length along the offset line and pushed BorderLength
            // plus half the font height outward.
            Point ptMiddle = XUiJigBase.OffsetPoint(ptStart_1, bitRadian, itDist / 2);
            Point ptStrOrigin = XUiJigBase.OffsetPoint(ptMiddle, bitPlus, (int)(BorderLength + SizeFont.Height / 2.0));
            PointF ptStrOrigin2 = new PointF(ptStrOrigin.X, ptStrOrigin.Y);
            // The line angle in degrees, negated, is the rotation applied to the text around its
            // own origin.
            float yValue = -(float)(bitRadian / System.Math.PI * 180);

            // 绘制文字（旋转）
            graphics.m_graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
            // Graphics.Transform returns a copy, so changing mxNew has no effect until it is
            // assigned. Assigning mxOld afterwards removes the rotation.
            Matrix mxOld = graphics.m_graphics.Transform;
            Matrix mxNew = graphics.m_graphics.Transform;
            mxNew.RotateAt(yValue, ptStrOrigin2);
            graphics.m_graphics.Transform = mxNew;
            graphics.m_graphics.DrawString(strSizeText, SizeFont, SizeTextBrush, ptStrOrigin2, TextFormat);
            graphics.m_graphics.Transform = mxOld;
            graphics.m_pen.Color = oldColor;
        }


        /// <summary>
        /// 绘制标注线
        /// </summary>
        /// <param name="ptStart">标注线起点</param>
        /// <param name="ptEnd">标注线终点</param>
        /// <param name="strSizeText">标注文字</param>
        /// <param name="graphics">用于绘制的GDI图形对象</param>
        /// <param name="pt">Revit的直线起点</param>
        /// <param name="ptCur">Revit的直线终点</param>
        public static void DrawLinesSize(Point ptStart, Point ptEnd, string strSizeText, XGraphics graphics, XYZ pt, XYZ ptCur)
        {
            // Repeats DrawLineSize step for step, so edits to the dimension layout must be made in
            // both.
            XUiJigBase.SortTwoPoint(ref ptStart, ref ptEnd);
            int itDist = TwoPointDist(ptStart, ptEnd);
            if (itDist < 10)
            {
                return;
            }

            // Angle and perpendicular are computed as in DrawLineSize.
            double bitRadian = TwoPointAngle(ptStart, ptEnd);
            double bitPlus = bitRadian + System.Math.PI * 0.5;       // 垂线方向


            // 保存之前的画笔颜色
            Color oldColor = graphics.m_pen.Color;
            // The pen colour is switched for the dimension lines and restored at the end.
            graphics.m_pen.Color = SizeLineColor;

            // 计算标注线起始点与终止点
            Point ptStart_1 = XUiJigBase.OffsetPoint(ptStart, bitPlus, SizeOffset);
            Point ptEnd_1 = XUiJigBase.OffsetPoint(ptEnd, bitPlus, SizeOffset);

            // 绘制起点旁的标注端部
            Point ptStart_2 = XUiJigBase.OffsetPoint(ptStart_1, bitPlus, BorderLength);
            XLine2D line2D = new XLine2D(ptStart_1, ptStart_2);
            line2D.Draw(graphics);
            // 绘制终点旁的标注端部
            Point ptEnd_2 = XUiJigBase.OffsetPoint(ptEnd_1, bitPlus, BorderLength);
            XLine2D line2D1 = new XLine2D(ptEnd_1, ptEnd_2);
            line2D1.Draw(graphics);

            // 绘制对角标注线
            Point ptStart2 = XUiJigBase.OffsetPoint(ptStart_1, bitPlus, BorderLength - SizeOffset);
            Point ptEnd2 = XUiJigBase.OffsetPoint(ptEnd_1, bitPlus, BorderLength - SizeOffset);
            XLine2D line2D2 = new XLine2D(XUiJigBase.OffsetPoint(ptStart2, bitRadian, -SizeOffset), XUiJigBase.OffsetPoint(ptEnd2, bitRadian, SizeOffset));
            line2D2.Draw(graphics);
            // 绘制起点旁的短横线
            XLine2D line2D3 = new XLine2D(XUiJigBase.OffsetPoint(ptStart2, bitRadian + 45, SizeOffset), XUiJigBase.OffsetPoint(ptStart2, bitRadian + 45, -SizeOffset));
            line2D3.Draw(graphics);
            // 绘制终点旁的短横线
            XLine2D line2D4 = new XLine2D(XUiJigBase.OffsetPoint(ptEnd2, bitRadian + 45, SizeOffset), XUiJigBase.OffsetPoint(ptEnd2, bitRadian + 45, -SizeOffset));
            line2D4.Draw(graphics);


            Point ptMiddle = XUiJigBase.OffsetPoint(ptStart_1, bitRadian, itDist / 2);
            Point ptStrOrigin = XUiJigBase.OffsetPoint(ptMiddle, bitPlus, (int)(BorderLength + SizeFont.Height / 2.0));
            PointF ptStrOrigin2 = new PointF(ptStrOrigin.X, ptStrOrigin.Y);
            float yValue = -(float)(bitRadian / System.Math.PI * 180);

            // 绘制文字（旋转）
            graphics.m_graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixel;
            // As in DrawLineSize, Transform returns copies, and mxOld restores the drawing surface
            // after the rotated text.
            Matrix mxOld = graphics.m_graphics.Transform;
            Matrix mxNew = graphics.m_graphics.Transform;
            mxNew.RotateAt(yValue, ptStrOrigin2);
            graphics.m_graphics.Transform = mxNew;
            graphics.m_graphics.DrawString(strSizeText, SizeFont, SizeTextBrush, ptStrOrigin2, TextFormat);
            graphics.m_graphics.Transform = mxOld;
            graphics.m_pen.Color = oldColor;
        }

        #endregion
    }
}

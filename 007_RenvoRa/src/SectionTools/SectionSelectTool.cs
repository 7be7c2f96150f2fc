/*
 * Turns mouse and keyboard input on a design panel into selecting, moving and deleting sections,
 * dragging the endpoints of line and arrow sections, and panning the view. Every handler first
 * maps the mouse position into design coordinates with ScreenToDesign. A left press records the
 * press point, the section and the drag mode in shared fields. OnMouseMove then applies the drag
 * incrementally. OnMouseUp applies the final step and clears the drag state, so the three handlers
 * must run in press, move, release order.
 */
using RenvoRa;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using ToolBase;
using ArrowSections;
using RenvoRa.Types;
using RenvoRa.Section;

namespace SectionTools
{
    internal class SectionSelectTool : DesignToolBase
    {
        /// <summary>
        /// Set only by a left press and cleared by a left release; OnMouseMove uses it to decide
        /// whether to drag or only hover-select.
        /// </summary>
        protected bool IsDragging = false;
        protected DragMode ActiveMode;
        protected BaseSection TargetSection;

        /// <summary>
        /// 鼠标上一次按下的坐标
        /// </summary>
        protected Point DragStart;
        /// <summary>
        /// 鼠标当前位置坐标
        /// </summary>
        protected Point CurrentPosition;
        /// <summary>
        /// Holds the grabbed endpoint's current position in design coordinates; it is advanced
        /// after each move so the next delta is measured from where the endpoint now is.
        /// </summary>
        protected PointF GrabbedEndpoint = PointF.Empty;
        /// <summary>
        /// The optional section only seeds TargetSection; the next left press overwrites it.
        /// </summary>
        public SectionSelectTool(DesignPanel panel, BaseSection section = null)
            : base(panel)
        {
            TargetSection = section;
        }
        /// <summary>
        /// Builds the forward map design → screen as p·Scale + Offset, because the translation by
        /// Offset/Scale is applied before scaling, then inverts it. For example, with OffsetX 100
        /// and Scale 2, screen X 300 maps to design X 100. Integer points are rounded by
        /// TransformPoints.
        /// </summary>
        protected Point ScreenToDesign(Point location)
        {
            Point[] points = new Point[] { location };
            try
            {
                Matrix matrix = new Matrix();
                matrix.Translate(OffsetX / Scale, OffsetY / Scale, MatrixOrder.Append);
                matrix.Scale(Scale, Scale, MatrixOrder.Append);

                matrix.Invert();
                matrix.TransformPoints(points);
                matrix.Dispose();
            }
            catch (Exception e)
            {
                throw e;
            }

            return points[0];
        }

        #region 鼠标处理
        public override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Point point = ScreenToDesign(e.Location);

            // The same hit test drives all three left-press modes, with endpoint grabbing checked
            // before whole-section moving.
            BaseSection section = Panel.HitClickChecked(point);

            if (e.Button == MouseButtons.Left && section != null)
            {
                if (section.CurrentType == SectionType.Line || section.CurrentType == SectionType.Arrow)
                {
                    PointF endpoint = Panel.GetEndpointInLine(section, point);

                    // A non-empty point means the press landed on an endpoint of a line or arrow,
                    // so the endpoint is dragged instead of the whole section.
                    if (endpoint != PointF.Empty)
                    {
                        Panel.Cursor = Cursors.Default;
                        TargetSection = section;
                        GrabbedEndpoint = endpoint;
                        IsDragging = true;
                        CurrentPosition = DragStart = point;
                        ActiveMode = DragMode.LineEndpoint;

                        return;
                    }
                }

                TargetSection = section;
                ActiveMode = DragMode.OnSection;
                CurrentPosition = DragStart = point;
                IsDragging = true;
                Panel.Cursor = Cursors.Default;
            }
            else if (e.Button == MouseButtons.Left && section == null)
            {
                //鼠标左键点击了画面空白处
                TargetSection = null;
                ActiveMode = DragMode.AtBlankArea;
                Panel.Cursor = Cursors.Hand;
                CurrentPosition = DragStart = point;
                IsDragging = true;
            }

        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // While dragging, only moves with the left button held are handled. When not dragging,
            // only moves with no button pressed are handled, which is hover selection.
            if (IsDragging ? e.Button != MouseButtons.Left : e.Button != MouseButtons.None) return;

            Point point = ScreenToDesign(e.Location);
            //鼠标左键按下并拖动
            if (IsDragging)
            {
                int dx = 0;
                int dy = 0;

                CurrentPosition = point;

                switch (ActiveMode)
                {
                    case DragMode.OnSection:
                        // The section does not move until the cursor is more than 5 units from the
                        // press point by Distance. DragStart is not updated during the drag, so
                        // each call passes the total offset from the press point, not the step
                        // since the last move.
                        if (Distance(DragStart, point) > 5
                            && TargetSection != null)
                        {
                            dx = CurrentPosition.X - DragStart.X;
                            dy = CurrentPosition.Y - DragStart.Y;

                            Panel.MoveSection(TargetSection, dx, dy);
                            Panel.Invalidate();
                        }
                        break;
                    case DragMode.LineEndpoint:
                        // Float coordinates are truncated to int. For example, endpoint (10,10)
                        // and cursor (14,7) give dx 4, dy -3, and the endpoint is then stored as
                        // (14,7).
                        dx = CurrentPosition.X - (int)GrabbedEndpoint.X;
                        dy = CurrentPosition.Y - (int)GrabbedEndpoint.Y;

                        Panel.MoveEndPtInSection(TargetSection, GrabbedEndpoint, dx, dy);
                        GrabbedEndpoint.X += dx;
                        GrabbedEndpoint.Y += dy;
                        Panel.Invalidate();
                        break;
                    case DragMode.AtBlankArea:
                        break;
                    default:
                        throw new NotSupportedException(ActiveMode.ToString());
                }
            }
            else
            {//鼠标左键没有按下，只是移动
                // Hovering over a section selects it and gives the panel focus, so keyboard input
                // such as Delete reaches this tool.
                BaseSection hitSection = Panel.HitClickChecked(point);

                //鼠标移动到任意一个section
                if (hitSection != null)
                {
                    Panel.OnSectionSelected(hitSection);

                    Panel.Cursor = Cursors.Default;
                    Panel.Focus();

                    PointF endpoint = Panel.GetEndpointInLine(hitSection, point);

                    if (endpoint != PointF.Empty)
                    {
                        Panel.Cursor = Cursors.Default;
                    }
                    return;
                }
                else
                {//鼠标移动到任意区域
                    Panel.Cursor = Cursors.Default;
                }
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (IsDragging && e.Button == MouseButtons.Left)
            {
                Point point = ScreenToDesign(e.Location);

                switch (ActiveMode)
                {
                    case DragMode.OnSection:
                        CurrentPosition = point;//记录鼠标移动到的坐标

                        if (TargetSection == null) return;

                        // EndMove is called only if the release point differs from the press
                        // point, so a plain click does not finish a move.
                        if (DragStart != CurrentPosition)
                        {
                            TargetSection.EndMove();
                        }
                        break;
                    case DragMode.LineEndpoint:
                        if (TargetSection == null) return;

                        CurrentPosition = point;//记录鼠标移动到的坐标

                        // Applies the remaining step between the last move and the release, using
                        // the same delta rule as OnMouseMove.
                        int dx = CurrentPosition.X - (int)GrabbedEndpoint.X;
                        int dy = CurrentPosition.Y - (int)GrabbedEndpoint.Y;

                        Panel.MoveEndPtInSection(TargetSection, GrabbedEndpoint, dx, dy);
                        Panel.Invalidate();
                        break;
                    case DragMode.AtBlankArea:
                        // CurrentPosition was last updated by OnMouseMove, so the pan equals the
                        // whole drag from press to last move. The view is panned once, on release,
                        // not during the drag.
                        int offsetX = CurrentPosition.X - DragStart.X;//鼠标横坐标的差值
                        int offsetY = CurrentPosition.Y - DragStart.Y;//鼠标纵坐标的差值
                        Panel.DesignAreaOffsetX += offsetX;
                        Panel.DesignAreaOffsetY += offsetY;
                        Panel.MoveEndPanel();
                        Panel.Invalidate();

                        // Resetting both points keeps a following release from applying the same
                        // pan again.
                        DragStart = CurrentPosition = Point.Empty;
                        break;

                    default:
                        throw new NotSupportedException(ActiveMode.ToString());
                }
                // Clearing the target and the flag ends the drag, so the next move is treated as
                // hovering.
                TargetSection = null;
                IsDragging = false;//设置为false，表示鼠标放下
            }
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            Point point = ScreenToDesign(e.Location);

            BaseSection section = Panel.HitClickChecked(point);
            // A click on empty space passes null, which the panel receives as the selection.
            Panel.OnSectionSelected(section);

            #region 点击鼠标右键，设置当前点坐标
            if (e.Button == MouseButtons.Right)
            {
                // Only a right click stores the clicked design point as the panel's current point.
                Panel.CurrentPoint = point;
            }
            #endregion
        }

        public override void OnMouseWheel(MouseEventArgs e)
        {
        }
        #endregion

        #region 拖放时处理
        public override void OnDragEnter(DragEventArgs e, PointF point)
        {
            base.OnDragEnter(e, point);
            // Accepts anything dragged onto the panel with the copy effect.
            e.Effect = DragDropEffects.Copy;
        }
        #endregion

        #region 键盘按键
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // 46 is the key code of the Delete key. The deleted section is the operator's current
            // section, not the one under the cursor.
            if (e.KeyValue == 46)
            {
                BaseSection current = Panel._DrawInfoOperator.CurrentSection;

                if (current == null) return;

                Panel.DeleteCurrentSection(current, true);
            }
        }
        #endregion
    }
}

/*
 * Draws arrow or line sections with mouse presses: the first left press sets the start and inserts
 * the section, mouse moves drag the end point as a live preview, and the next press finishes the
 * line. PointF.Empty at (0,0) marks an endpoint as not yet set. The constructor hands no target to
 * the base selection tool but copies the colour, width and dash style of a given ArrowSection and
 * continues drawing that line. Escape deletes a line whose start has been set.
 */
using RenvoRa;
using RenvoRa.Section;
using RenvoRa.Types;
using SectionTools;
using ArrowSections;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LineDrawingTools
{
    internal class LineDrawTool : SectionSelectTool
    {
        #region 标签属性
        /// <summary>
        /// Line being drawn; null between lines, so the next press creates a new one with the
        /// stored style.
        /// </summary>
        public ArrowSection CurrentLine = null;
        /// <summary>
        /// Style for new lines; it defaults to black, width 1 and dash style 0 unless copied from
        /// the section passed to the constructor.
        /// </summary>
        private Color lineColor;
        private int lineWidth;
        private int dashStyle;
        #endregion
        #region 构造函数
        /// <summary>
        /// Passing null to the base leaves TargetSection unset.
        /// </summary>
        public LineDrawTool(DesignPanel panel, BaseSection section) : base(panel, null)
        {
            CurrentLine = null;
            lineColor = Color.Black;
            lineWidth = 1;
            dashStyle = 0;

            if (section is ArrowSection arrow)
            {
                CurrentLine = arrow;
                lineColor = CurrentLine.LineColor;
                dashStyle = CurrentLine.DashStyle;
                lineWidth = CurrentLine.LineWidth;
            }
        }

        #endregion

        #region 鼠标处理
        public override void OnMouseDown(MouseEventArgs e)
        {
            // The base handler runs first, so the selection tool's hit test and drag setup also
            // happen on every press.
            base.OnMouseDown(e);

            PointF point = ScreenToDesign(e.Location);

            if (e.Button == MouseButtons.Left)
            {
                BaseSection hitSection = Panel.HitClickChecked(point);
                ArrowSection hitLine = hitSection as ArrowSection;

                // A press on a section that is not an arrow starts nothing.
                if (hitSection != null && hitLine == null)
                    return;

                if (hitLine != null)
                {
                    // A hit on an existing arrow replaces the current line; if both of its ends
                    // are already set, the check at the end simply clears CurrentLine again.
                    CurrentLine = hitLine;
                }

                if (CurrentLine == null)
                    CurrentLine = new ArrowSection(this.lineWidth, this.lineColor, dashStyle);

                if (CurrentLine.StartPosition == PointF.Empty)
                {
                    CurrentLine.StartPosition = point;
                }
                else if (CurrentLine.EndPosition == PointF.Empty)
                {
                    CurrentLine.EndPosition = point;
                    CurrentLine.Anchor = PointF.Empty;
                }

                if (CurrentLine.StartPosition != PointF.Empty && CurrentLine.EndPosition == PointF.Empty)
                {
                    // Inserts the line into the panel once its start exists and its end does not,
                    // which is the state after the first press.
                    Panel.InsertSection(CurrentLine, point);
                }

                // With both ends set, the line is finished; clearing CurrentLine makes the next
                // press start a new line.
                if (CurrentLine.StartPosition != PointF.Empty && CurrentLine.EndPosition != PointF.Empty)
                {
                    CurrentLine = null;
                    Panel.Invalidate();
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            // Base move handling runs first, so selection-tool dragging or hover logic still
            // applies while drawing.
            base.OnMouseMove(e);

            PointF point = ScreenToDesign(e.Location);

            // The end tracks the pointer only after a start exists, which gives a rubber-band
            // preview of the line.
            if (CurrentLine != null
                && CurrentLine.StartPosition != PointF.Empty)
            {
                CurrentLine.EndPosition = point;
                Panel.Invalidate();
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point point = ScreenToDesign(e.Location);

            if (CurrentLine != null)
            {
                // Reports the line in progress as the selected section after each click.
                Panel.OnSectionSelected(CurrentLine);
            }
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }
        #endregion

        #region 拖放时处理
        public override void OnDragDrop(DragEventArgs e, PointF point)
        {
            base.OnDragDrop(e, point);
        }

        public override void OnDragEnter(DragEventArgs e, PointF point)
        {
            base.OnDragEnter(e, point);
        }

        public override void OnDragOver(DragEventArgs e, PointF point)
        {
            base.OnDragOver(e, point);
        }
        #endregion

        #region 拖动离开
        public override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
        }
        #endregion
        #region 键盘按键
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (e.KeyChar == (char)27)
            {
                if (CurrentLine != null)
                {
                    // Deletes only a line whose start is set, meaning one already inserted by
                    // OnMouseDown.
                    if (CurrentLine.StartPosition != PointF.Empty)
                    {
                        Panel.DeleteCurrentSection(CurrentLine, false);
                        CurrentLine = null;
                        Panel.Invalidate();
                    }
                }
            }
        }
        #endregion

        #region 鼠标滚轮
        public override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
        }
        #endregion

    }

}

/*
 * Builds a multi-point line section on the design panel. Each left press adds a point, and the
 * first press also creates the LineSection and inserts it into the panel. Mouse moves keep the
 * panel's hover selection up to date and move the current line's EndPosition to follow the
 * pointer. A right click or Escape ends the drawing, clears EndPosition and switches the panel
 * back to edit mode. Delete removes whichever section the panel currently holds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RenvoRa.Section;
using SectionTools;

namespace Designer.LineTools
{
    class LineTool : SectionSelectTool
    {
        /// <summary>
        /// Null between drawings; the first left press creates it, and ending the drawing releases
        /// it.
        /// </summary>
        private LineSection _CurrentLine = null;
        private bool _IsDrawing;
        private Color _LineColor = Color.Black;
        private int _LineWidth = 1;
        private int _LineType = 0;

        public LineTool(RenvoRa.DesignPanel panel, BaseSection section)
            : base(panel, section)
        {
            // A null section is rejected, but only a LineSection supplies style values.
            if (section == null)
                throw new ArgumentNullException("section is null");

            // Any other section type leaves the defaults: black, width 1, type 0.
            if (section is LineSection)
            {
                LineSection lineSection = section as LineSection;
                _LineColor = lineSection.LineColor;
                _LineType = lineSection.LineType;
                _LineWidth = lineSection.LineWidth;
            }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            // Convert to design coordinates before the point is stored or inserted.
            Point point = ScreenToDesign(e.Location);

            if (e.Button == MouseButtons.Left)
            {
                _IsDrawing = true;

                PointF positionF = point;
                // On the first press the section is inserted at this position, and the same point
                // is then also added as its first vertex at the next step.
                if (_CurrentLine == null)
                {
                    _CurrentLine = new LineSection(_LineWidth, _LineColor, _LineType);
                    Panel.InsertSection(_CurrentLine, positionF);
                }

                // Each later left press adds one vertex, so three presses give three points.
                _CurrentLine.PointArray.Add(positionF);
                Panel.Invalidate();
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            Point point = ScreenToDesign(e.Location);
            // The hit test runs on every move, even while drawing, so the panel's selection
            // follows the pointer.
            var hittestResult = Panel.HitClickChecked(point);
            if (hittestResult != null)
            {
                Panel.OnSectionSelected(hittestResult);
                Panel.Focus();
            }
            else
            {
                Panel.OnSectionSelected(null);
                Panel.Cursor = Cursors.Default;
            }

            if (_IsDrawing)
            {
                if (_CurrentLine != null)
                {
                    // EndPosition follows the pointer between presses; ending the drawing resets
                    // it to Point.Empty.
                    _CurrentLine.EndPosition = point;
                    Panel.Invalidate();
                }
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A right click when no line is being drawn does nothing.
                if (_CurrentLine != null && _IsDrawing)
                {
                    if (_CurrentLine != null)
                    {
                        _CurrentLine.EndPosition = Point.Empty;
                    }

                    _IsDrawing = false;

                    // Dropping the reference leaves the inserted section in the panel, and the
                    // next left press starts a new line.
                    _CurrentLine = null;

                    Panel.SwitchToEditMode();
                }
            }
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Escape ends the drawing in the same way as a right click.
            if (e.KeyChar == (char)Keys.Escape)
            {
                if (_IsDrawing == true && _CurrentLine != null)
                {
                    _CurrentLine.EndPosition = Point.Empty;

                    _IsDrawing = false;
                    
                    _CurrentLine = null;
                    Panel.SwitchToEditMode();
                }
            }
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyValue == (int)Keys.Delete)
            {
                // Delete acts on the panel's current section whatever the drawing state, and
                // _CurrentLine is left unchanged.
                if (Panel._DrawInfoOperator.CurrentSection != null)
                {
                    BaseSection section = Panel._DrawInfoOperator.CurrentSection;
                    Panel.DeleteCurrentSection(section, true);
                }
            }
        }
    }
}

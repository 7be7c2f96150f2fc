/*
 * Builds the fixed drawing resources that section styling shares: a set of pens, a set of brushes
 * and a font family name. Each class fills its readonly fields once in its constructor, and
 * SectionStyles creates one instance of each, so these objects are reused across draw calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RenvoRa
{
    public class PenList
    {
        public readonly Pen SectionNormal;
        public readonly Pen SectionInserting;
        public readonly Pen SectionMoving;
        public readonly Pen SectionSelected;
        public readonly Pen SectionDottedNormal;
        public readonly Pen SectionDottedInserting;
        public readonly Pen SectionDottedMoving;
        public readonly Pen SectionDottedSelected;

        /// <summary>
        /// 边框
        /// </summary>
        public readonly Pen Frame;
        /// <summary>
        /// 当鼠标指向中心图标时的箭头颜色
        /// </summary>
        public readonly Pen InsertArrowTarget;
        /// <summary>
        /// 当鼠标指向有效图标时的箭头颜色
        /// </summary>
        public readonly Pen InsertArrowValid;
        /// <summary>
        /// 当鼠标指向无效图标时的箭头颜色
        /// </summary>
        public readonly Pen InvalidArrow;

        public readonly Pen TransportMark;

        /// <summary>
        /// SectionWidthMark and SectionWidthMarkError differ only in colour, black versus red,
        /// matching the text and arrow brushes in BrushList.
        /// </summary>
        public readonly Pen SectionWidthMark;

        public readonly Pen SectionWidthMarkError;


        public PenList()
        {
            // Normal is black at width 1, Inserting black at width 2, and Moving and Selected are
            // both blue at width 2, so those two draw identically.
            SectionNormal = new Pen(Color.Black, 1);
            SectionInserting = new Pen(Color.Black, 2);
            SectionMoving = new Pen(Color.Blue, 2);
            SectionSelected = new Pen(Color.Blue, 2);

            // The dotted pens repeat the colours and widths of the solid ones above, differing
            // only in DashStyle.Dot.
            SectionDottedNormal = new Pen(Color.Black, 1)
            {
                DashStyle = DashStyle.Dot
            };
            SectionDottedInserting = new Pen(Color.Black, 2)
            {
                DashStyle = DashStyle.Dot
            };
            SectionDottedMoving = new Pen(Color.Blue, 2)
            {
                DashStyle = DashStyle.Dot
            };
            SectionDottedSelected = new Pen(Color.Blue, 2)
            {
                DashStyle = DashStyle.Dot
            };

            Frame = new Pen(Color.FromArgb(194, 194, 194), 1);
            InsertArrowTarget = new Pen(Color.Blue, 1);
            InsertArrowValid = new Pen(Color.LightBlue, 1);
            InvalidArrow = new Pen(Color.Red, 1);
            // DashPattern is given in multiples of the pen width, so at width 1 this draws 5-unit
            // dashes separated by 2-unit gaps.
            TransportMark = new Pen(Color.Blue, 1)
            {
                DashStyle = DashStyle.Dash,
                DashPattern = new float[] { 5F, 2F }
            };
            SectionWidthMark = new Pen(Color.Black, 1);
            SectionWidthMarkError = new Pen(Color.Red, 1);
        }
    }

    public class BrushList
    {
        /// <summary>
        /// 当鼠标指向中心图标时的箭头颜色
        /// </summary>
        public readonly Brush InsertArrowTarget;
        /// <summary>
        /// 当鼠标指向有效图标时的箭头颜色
        /// </summary>
        public readonly Brush InsertArrowValid;
        /// <summary>
        /// 当鼠标指向无效图标时的箭头颜色
        /// </summary>
        public readonly Brush InvalidArrow;
        /// <summary>
        /// 等待选择的图形内填充颜色
        /// </summary>
        public readonly Brush PendingSelection;
        /// <summary>
        /// 长度文字
        /// </summary>
        public readonly Brush SectionWidthText;

        public readonly Brush SectionWidthArrow;

        public readonly Brush SectionWidthTextError;

        public readonly Brush SectionWidthArrowError;

        public BrushList()
        {
            // The first four come from the system Brushes set and are shared across the process;
            // the width brushes below are created here as SolidBrush instances.
            InsertArrowTarget = Brushes.Blue;
            InsertArrowValid = Brushes.LightBlue;
            InvalidArrow = Brushes.Red;
            PendingSelection = Brushes.Yellow;
            SectionWidthText = new SolidBrush(Color.Black);
            SectionWidthArrow = new SolidBrush(Color.Black);
            SectionWidthTextError = new SolidBrush(Color.Red);
            SectionWidthArrowError = new SolidBrush(Color.Red);
        }
    }

    public class FontNameList
    {
        /// <summary>
        /// 长度级表尺标题
        /// </summary>
        public readonly string SectionWidthText;
        public FontNameList()
        {
            // Stored as a family name only; no Font object is created here.
            SectionWidthText = "华文细黑";
        }

    }
}

/*
 * Places an image section, optionally paired with a text section, by making it follow the mouse
 * until a left click fixes its position, then returns the panel to edit mode. The two-section
 * constructor inserts both sections into the panel at once, while the image-only constructor only
 * arms placement. Mouse moves put the image at the design-space pointer and the text start 5 units
 * below the image's bottom edge. A left click applies that layout one last time and clears the
 * section references, and Escape deletes both inserted sections.
 */
using SectionTools;
using RenvoRa;
using System.Drawing;
using System.Windows.Forms;
using RenvoRa.Section;

namespace ImageTextTools
{
    internal class ImageTextTool : SectionSelectTool
    {

        #region 标签属性
        /// <summary>
        /// Section that follows the pointer; set to null once placement is committed, so later
        /// events no longer touch it.
        /// </summary>
        protected ImgSection ImageSection = null;
        protected TextSection TextSection = null;
        /// <summary>
        /// True only while a section is being positioned; every handler checks it together with
        /// ImageSection before acting.
        /// </summary>
        private bool isPlacing = false;
        /// <summary>
        /// Stays at (0,0) and serves as the initial insertion point of both sections until the
        /// first mouse move repositions them.
        /// </summary>
        private Point insertPoint;
        #endregion

        /// <summary>
        /// 插入文本框/图片操作类
        /// </summary>
        public ImageTextTool(DesignPanel panel, BaseSection image, BaseSection text) : base(panel, image)
        {
            ImageSection = null;
            TextSection = null;
            isPlacing = false;
            insertPoint = default(Point);

            // The "as" casts yield null for arguments of another type, so placement is armed below
            // only when both casts succeed.
            ImageSection = image as ImgSection;
            TextSection = text as TextSection;


            if (ImageSection != null && TextSection != null)
            {
                isPlacing = true;
                // The text is inserted before the image; both sit at (0,0) until the pointer
                // moves.
                Panel.InsertSection(TextSection, insertPoint);
                Panel.InsertSection(ImageSection, insertPoint);
            }
        }

        public ImageTextTool(DesignPanel panel, BaseSection image) : base(panel, image)
        {
            ImageSection = null;
            TextSection = null;
            isPlacing = false;
            insertPoint = default(Point);

            ImageSection = (image) as ImgSection;

            if (ImageSection != null)
            {
                isPlacing = true;
            }
        }

        #region 鼠标处理
        public override void OnMouseMove(MouseEventArgs e)
        {
            // Converted to design coordinates so the section lands under the cursor whatever the
            // panel's scale and offset.
            Point point = ScreenToDesign(e.Location);
            if (ImageSection != null && isPlacing)
            {
                //鼠标移动调整坐标

                if (ImageSection != null)
                {
                    ImageSection.LayoutLeft = point.X;
                    ImageSection.LayoutTop = point.Y;
                }

                if (ImageSection != null && TextSection != null)
                {
                    // The text start goes 5 units below the image; for example, a pointer at
                    // (100,40) and an image height of 60 put the text at (100,105).
                    TextSection.StartPosition = new PointF(point.X, point.Y + ImageSection.Height + 5);
                }

                Panel.Invalidate();
            }
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            Point point = ScreenToDesign(e.Location);

            if (e.Button == MouseButtons.Left)
            {
                if (ImageSection != null && isPlacing)
                {
                    // Repeats the OnMouseMove layout so the final position matches the click point
                    // even if no move happened since the last layout.
                    Point tempPT = point;

                    if (TextSection != null)
                    {
                        TextSection.StartPosition = new PointF(tempPT.X, tempPT.Y + ImageSection.Height + 5);

                        TextSection = null;
                    }

                    if (ImageSection != null)
                    {
                        ImageSection.LayoutLeft = tempPT.X;
                        ImageSection.LayoutTop = tempPT.Y;
                    }

                    // With both references cleared and isPlacing false, later moves and clicks
                    // fall through without effect.
                    ImageSection = null;
                    isPlacing = false;


                    Panel.SwitchToEditMode();
                }
            }
        }
        #endregion
        #region 键盘按键
        public override void OnKeyPress(KeyPressEventArgs e)
        {
            // Character code 27 is the Escape key.
            if (e.KeyChar == (char)27)
            {
                if (ImageSection != null && TextSection != null && isPlacing)
                {
                    // Removes both sections, undoing the constructor's insertion.
                    Panel.DeleteCurrentSection(TextSection, false);
                    Panel.DeleteCurrentSection(ImageSection, false);

                    TextSection = null;
                    ImageSection = null;
                    isPlacing = false;


                    Panel.SwitchToEditMode();
                }
            }
        }
        #endregion

        #region 鼠标滚轮
        public override void OnMouseWheel(MouseEventArgs e)
        {
            // Defers to SectionSelectTool, whose wheel handler does nothing.
            base.OnMouseWheel(e);
        }
        #endregion

    }
}

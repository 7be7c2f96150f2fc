/*
 * Tracks which TextSection text input is aimed at on the design panel. The constructor takes font
 * colour, size and name from the given section when it is a TextSection. A left press on a text
 * section makes it current and activated. A press on any other section clears the current text. A
 * press on empty space creates a new, unactivated TextSection from the font properties. Clicks
 * with any button activate a text section under the pointer, while drag, move and key events are
 * passed to the base tool.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using RenvoRa.Section;
using SectionTools;


namespace Designer.TextTools
{
    class TextTool : SectionSelectTool
    {
        /// <summary>
        /// 记录刚刚创建的一个文字段落
        /// </summary>
        protected TextSection CurrentText = null;

        /// <summary>
        /// 字体的颜色
        /// </summary>
        public Color FontColor { get; set; }

        /// <summary>
        /// 字的大小
        /// </summary>
        public float FontSize { get; set; }

        /// <summary>
        /// 字的名称
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// 记录是否已经双击了某个文字段落段落
        /// </summary>
        protected bool IsTextActivated = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public TextTool(RenvoRa.DesignPanel panel, BaseSection section)
            : base(panel, section)
        {
            CurrentText = null;
            IsTextActivated = false;

            // When the section is not a TextSection, CurrentText stays null and the font
            // properties keep their defaults (Color.Empty, 0 and null), which then flow into any
            // new TextSection.
            CurrentText = section as TextSection;
            if (CurrentText != null)
            {
                FontColor = CurrentText.FontColor;
                FontSize = CurrentText.FontSize;
                FontName = CurrentText.FontName;
            }

        }

        /// <summary>
        /// 取消已打开的所有文字输入
        /// </summary>
        public void ResetSelection()
        {
            // Afterwards the next press or click decides the target again.
            CurrentText = null;
            IsTextActivated = false;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            // The base tool handles the press first, then text targeting runs on the design-space
            // point.
            base.OnMouseDown(e);

            Point point = ScreenToDesign(e.Location);

            if (e.Button == MouseButtons.Left)
            {
                BaseSection hitClickedSection = Panel.HitClickChecked(point);
                TextSection clickedTextSection = hitClickedSection as TextSection;
                if (clickedTextSection != null)
                {
                    CurrentText = clickedTextSection;

                    IsTextActivated = true;
                }
                else if (hitClickedSection != null)//不需要反馈信息，取消文字输入
                {
                    CurrentText = null;
                }
                else//需要反馈信息，打开文字输入
                {
                    // The new section is only held here; this code does not insert it into the
                    // panel.
                    CurrentText = new TextSection(FontName, FontColor, FontSize);

                    // False marks new text, as opposed to an existing section that was activated.
                    IsTextActivated = false;
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Mouse up and double click do nothing, so the base tool's handling is not run for them.
        /// </summary>
        public override void OnMouseUp(MouseEventArgs e)
        {
        }

        public override void OnMouseDoubleClick(MouseEventArgs e)
        {
            
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            // Unlike mouse down, this runs for any button.
            base.OnMouseClick(e);
            Point point = ScreenToDesign(e.Location);

            BaseSection hitTestedSection = Panel.HitClickChecked(point);
            TextSection textSection = hitTestedSection as TextSection;
            // A hit on a non-text section or empty space leaves the state set by mouse down.
            if (textSection != null)
            {
                IsTextActivated = true;
                CurrentText = textSection;
            }

        }

        /// <summary>
        /// Drag events are passed to the base tool unchanged.
        /// </summary>
        public override void OnDragDrop(DragEventArgs drgevent, PointF currmousept)
        {
            base.OnDragDrop(drgevent, currmousept);
        }

        public override void OnDragEnter(DragEventArgs drgevent, PointF currmousept)
        {
            base.OnDragEnter(drgevent, currmousept);
        }

        public override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
        }

        public override void OnDragOver(DragEventArgs e, PointF currmousept)
        {
            base.OnDragOver(e, currmousept);
        }

        /// <summary>
        /// All key handling is left to the base tool.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        
    }
}

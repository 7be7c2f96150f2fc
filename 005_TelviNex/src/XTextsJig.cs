using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace TelviNex
{
    /// <summary>
    /// Drags copies of text notes: while the pick waits, each note's text is previewed centred on
    /// its location moved by the vector from the base point to the cursor.
    /// </summary>
    public class XTextsJig : XUiJigBase
    {
        public XTextsJig(UIDocument uiDoc) : base(uiDoc)
        {
        }

        public XYZ BasePoint { get; set; }

        public List<TextNote> Texts { get; set; }

        /// <summary> Preview anchors, index-aligned with Texts. </summary>
        public List<XYZ> Locations { get; set; }

        /// <summary>
        /// Returns the picked insertion point, or null when the pick is cancelled.
        /// </summary>
        public XYZ DragTexts(List<TextNote> texts, List<XYZ> locations, XYZ ptBase, string strPrompt = "请确定插入点：")
        {
            Texts = texts;
            Locations = locations;
            BasePoint = ptBase;
            XYZ ptPicked = PickPointOrNull(strPrompt);
            Texts = null;
            return ptPicked;
        }

        public override void Draw(PaintEventArgs paintEventArgs)
        {
            base.Draw(paintEventArgs);
            if (Texts == null || m_ptCur.IsEmpty)
            {
                return;
            }
            XYZ vtMove = Client2Revit(m_ptCur) - BasePoint;
            using (Font font = new Font(XLabel.EN_ARIAL, 12f, GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(JigPen.Color))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                for (int i = 0; i < Texts.Count; i++)
                {
                    paintEventArgs.Graphics.DrawString(Texts[i].Text, font, brush, Revit2Client(Locations[i] + vtMove), format);
                }
            }
        }
    }
}

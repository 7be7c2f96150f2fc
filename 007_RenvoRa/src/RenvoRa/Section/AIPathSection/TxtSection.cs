/*
 * Creates a text label at a scaled position whose coordinates are truncated to whole numbers (12.7
 * becomes 12), then passes that position to Move.
 */
using System.Drawing;
using System.Windows.Forms;
using SystemColor = System.Drawing.Color;

namespace RenvoRa.Section.AIPathSection
{
    public class TxtSection : TextSection
    {
        public TxtSection(PointF location1, string strTxt, SystemColor color, int fontSize, double designScale, bool isHorizontal)
        {

            Location = new PointF((int)(location1.X * designScale), (int)(location1.Y * designScale));
            Text = strTxt;
            FontColor = color;
            FontSize = fontSize;
            this.isHorizontal = isHorizontal;
            Move((int)Location.X, (int)Location.Y);
        }
    }
}

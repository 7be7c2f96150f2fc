using System.Drawing;
using RenvoRa.Section;
using RenvoRa.Types;

namespace RenvoRa
{
    /// <summary>
    /// What a section needs to draw itself: the surface, the bounds it was measured with and the
    /// state (normal, inserting, moving, selected) that picks its pen.
    /// </summary>
    public class SectionDrawArgs
    {
        public BaseSection Section { get; }

        public Graphics Graphics { get; }

        public SectionStatusType Status { get; }

        public RectangleF Rectangle { get; }

        public SectionDrawArgs(BaseSection section, Graphics graphics, SectionStatusType status, RectangleF rectangle)
        {
            Section = section;
            Graphics = graphics;
            Status = status;
            Rectangle = rectangle;
        }
    }
}

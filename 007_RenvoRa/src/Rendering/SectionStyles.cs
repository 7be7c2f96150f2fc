/*
 * Maps a section's status to the pen it is drawn with, using pen, brush and font-name sets built
 * once in the static constructor. Two extension methods on SectionStatusType pick a solid or a
 * dotted pen, and both return the shared instance held in Pens rather than creating a new pen.
 */
using RenvoRa;
using RenvoRa.Types;

namespace Rendering
{
    internal static class SectionStyles
    {
        public static readonly PenList Pens;
        public static readonly BrushList Brushes;
        public static readonly FontNameList FontNames;

        static SectionStyles()
        {
            Pens = new PenList();
            Brushes = new BrushList();
            FontNames = new FontNameList();
        }

        /// <summary>
        /// Inserting, Moving, Normal and Selected each map to their own solid pen; any other value
        /// reaches the default branch.
        /// </summary>
        public static System.Drawing.Pen GetStatusPen(this SectionStatusType status)
        {
            System.Drawing.Pen pen;

            switch (status)
            {
                case SectionStatusType.Inserting:
                    pen = Pens.SectionInserting;
                    break;
                case SectionStatusType.Moving:
                    pen = Pens.SectionMoving;
                    break;
                case SectionStatusType.Normal:
                    pen = Pens.SectionNormal;
                    break;
                case SectionStatusType.Selected:
                    pen = Pens.SectionSelected;
                    break;
                default:
                    // Throws NotSupportedException carrying the value's name, so a status value
                    // with no pen here fails at draw time.
                    throw new System.NotSupportedException(status.ToString());
            }
            return pen;
        }

        /// <summary>
        /// Mirrors GetStatusPen, but returns the dotted variant for each status.
        /// </summary>
        public static System.Drawing.Pen GetStatusDottedPen(this SectionStatusType status)
        {
            System.Drawing.Pen pen;

            switch (status)
            {
                case SectionStatusType.Inserting:
                    pen = Pens.SectionDottedInserting;
                    break;
                case SectionStatusType.Moving:
                    pen = Pens.SectionDottedMoving;
                    break;
                case SectionStatusType.Normal:
                    pen = Pens.SectionDottedNormal;
                    break;
                case SectionStatusType.Selected:
                    pen = Pens.SectionDottedSelected;
                    break;
                default:
                    throw new System.NotSupportedException(status.ToString());
            }

            return pen;
        }
    }
}

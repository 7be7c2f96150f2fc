/*
 * Holds the horizontal and vertical directions that LogicHelp.DrawMutilSelectLeadWire fills in for
 * a stack of leader lines.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace WELROREN.Utils
{
    public class DirectionVector
    {
        private XYZ horizontalVector;
        private XYZ verticalVector;
        public XYZ HorizontalVector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return horizontalVector; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { horizontalVector = value; }
        }
        public XYZ VerticalVector
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return verticalVector; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { verticalVector = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DirectionVector()
        {
            // Both vectors start as zero XYZ values rather than null, so reading them before they
            // are filled gives (0,0,0).
            horizontalVector = new XYZ();
            verticalVector = new XYZ();
        }
    }
}

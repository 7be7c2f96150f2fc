/*
 * Holds a fixed summary of an element's geometry: the six extreme points along X, Y and Z, a
 * centre point and a usability flag. The constructor also copies each extreme point's matching
 * coordinate into its own value, so MaxZ equals MaxZPoint.Z and likewise for the other five.
 * Nothing can change after construction.
 */
using Autodesk.Revit.DB;


namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    public class ElementGeometryPacker
    {
        private bool IfCanUseField;
        private double maxZField;
        private double minZField;
        private double maxYField;
        private double minYField;
        private double maxXField;
        private double minXField;
        private XYZ maxZPointField;
        private XYZ minZPointField;
        private XYZ maxYPointField;
        private XYZ minYPointField;
        private XYZ maxXPointField;
        private XYZ minXPointField;
        private XYZ centerPointField;

        /// <summary>
        /// Every point except the centre must be non-null, because its coordinate is read here. The
        /// centre point and the flag are stored without any check.
        /// </summary>
        public ElementGeometryPacker(XYZ inputMaxZ, XYZ inputMinZ, XYZ inputMaxY, XYZ inputMinY, XYZ inputMaxX, XYZ inputMinX, XYZ inputCenterPoint, bool ifCanUse)
        {
            maxZPointField = inputMaxZ;
            // For example, a max-Z point of (1, 2, 9) gives MaxZ 9.
            maxZField = inputMaxZ.Z;
            minZPointField = inputMinZ;
            minZField = inputMinZ.Z;
            maxYPointField = inputMaxY;
            maxYField = inputMaxY.Y;
            minYPointField = inputMinY;
            minYField = inputMinY.Y;
            maxXPointField = inputMaxX;
            maxXField = inputMaxX.X;
            minXPointField = inputMinX;
            minXField = inputMinX.X;
            centerPointField = inputCenterPoint;
            // The flag is stored as given; nothing here checks the points against it.
            IfCanUseField = ifCanUse;
        }

        public double MaxZ => maxZField;

        public double MinZ => minZField;

        public double MaxY => maxYField;

        public double MinY => minYField;

        public double MaxX => maxXField;

        public double MinX => minXField;

        public XYZ CenterPoint => centerPointField;

        public XYZ MaxZPoint => maxZPointField;

        public XYZ MinZPoint => minZPointField;

        public XYZ MaxYPoint => maxYPointField;

        public XYZ MinYPoint => minYPointField;

        public XYZ MaxXPoint => maxXPointField;

        public XYZ MinXPoint => minXPointField;

        public bool IfCanUse => IfCanUseField;
    }
}

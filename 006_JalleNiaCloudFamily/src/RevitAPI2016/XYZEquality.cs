using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    public class XYZEquality : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ xyz1, XYZ xyz2)
        {
            // Points within 0.01 of each other count as equal; a null first point throws.
            return xyz1.IsAlmostEqualTo(xyz2, 0.01);
        }

        public int GetHashCode(XYZ obj)
        {
            // Tolerance-based equality admits no finer consistent hash, so Equals decides.
            return 0;
        }
    }
}

/*
 * Compares Revit connectors by position only, treating two as equal when their origins lie within
 * 0.01 of each other, so collections can match connectors by location.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.RevitAPI2016
{
    /// <summary>
    /// 给两个管道做位置上的比较，用这个类
    /// </summary>
    public class ConnectorPositionEquality : IEqualityComparer<Connector>
    {
        public bool Equals(Connector c1, Connector c2)
        {
            // IsAlmostEqualTo allows a 0.01 difference per comparison, so slight rounding drift
            // still counts as equal.
            return c1.Origin.IsAlmostEqualTo(c2.Origin, 0.01);
        }

        public int GetHashCode(Connector obj)
        {
            return obj == null ? 0 : obj.ToString().GetHashCode();
        }
    }
}

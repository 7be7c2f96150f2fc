/*
 * Unions a list of line strings one after another into a single geometry and returns its line
 * parts, optionally placed after the original lines.
 */
using System.Collections.Generic;
using IGeometry = NetTopologySuite.Geometries.Geometry;
using NetTopologySuite.Geometries;

namespace LineTools
{
    internal static class LineStringUnion
    {
        internal static List<LineString> UnionLines(List<LineString> lstLines , bool ifKeepInput=false)
        {
            List<LineString> lstResult = new List<LineString>();
            // With ifKeepInput the original lines come first in the result, ahead of the unioned
            // parts; a null or empty list returns only what was kept.
            if (ifKeepInput && lstLines != null)
            {
                lstResult.AddRange(lstLines);
            }
            if (lstLines == null || lstLines.Count == 0)
            {
                return lstResult;
            }
            int startIndex = 0;
            Geometry unionGeometry = lstLines[startIndex];
            for (int j = startIndex + 1; j < lstLines.Count; j++)
            {
                // Each union nodes the lines where they cross, so two segments crossing in an X
                // come back as four pieces.
                unionGeometry = (Geometry)unionGeometry.Union(lstLines[j]);
            }
            if (unionGeometry is MultiLineString)
            {
                foreach (IGeometry part in (unionGeometry as MultiLineString))
                {
                    if (part is LineString)
                    {
                        lstResult.Add(part as LineString);
                    }
                }
            }
            else
            {
                if (unionGeometry is LineString)
                {
                    lstResult.Add(unionGeometry as LineString);
                }
            }
            return lstResult;
        }
    }
}

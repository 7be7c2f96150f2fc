/*
 * Orders 3D points, and section dimension data by their points projected onto a line, comparing Y
 * first, then X, then Z, with CommonHelp's LessThan and IsEqual for each coordinate test. Both
 * comparers return -1 when the first value comes earlier, 0 when all three coordinates match, and
 * 1 otherwise, as IComparer-based sorting expects.
 */
using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WELROREN.HVAC;

public class PointSort : IComparer<XYZ>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Compare(XYZ x, XYZ y)
    {
        // When either point is null, the pair counts as equal.
        if (x != null && y != null)
        {
            if (CommonHelp.LessThan(x.Y, y.Y))
            {
                return -1;
            }

            if (CommonHelp.IsEqual(x.Y, y.Y))
            {
                if (CommonHelp.LessThan(x.X, y.X))
                {
                    return -1;
                }

                if (CommonHelp.IsEqual(x.X, y.X))
                {
                    if (CommonHelp.LessThan(x.Z, y.Z))
                    {
                        return -1;
                    }

                    if (CommonHelp.IsEqual(x.Z, y.Z))
                    {
                        return 0;
                    }
                }
            }

            // Reached whenever a deciding coordinate of x is not less; for example, x.Y=3 against
            // y.Y=2 gives 1.
            return 1;
        }

        return 0;
    }
}
public class SectionDimDataSort : IComparer<SectionDimData>
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Compare(SectionDimData secDim1, SectionDimData secDim2)
    {
        // Only the first argument's line is used for both projections, and it is cloned so that
        // unbounding it leaves secDim1's own line unchanged.
        Line desLine = secDim1.Line.Line.Clone() as Line;
        if (desLine.IsBound)
        {
            // Once unbound, Project returns the perpendicular foot even past the segment's ends
            // instead of clamping to an endpoint.
            desLine.MakeUnbound();
        }
        XYZ p1 = desLine.Project(secDim1.PointPro).XYZPoint;
        XYZ p2 = desLine.Project(secDim2.PointPro).XYZPoint;
        // For example, projected p1.Y=1 and p2.Y=2 return -1 without looking at X or Z.
        if (CommonHelp.LessThan(p1.Y, p2.Y))
        {
            return -1;
        }
        else
        {
            if (CommonHelp.IsEqual(p1.Y, p2.Y))
            {
                if (CommonHelp.LessThan(p1.X, p2.X))
                {
                    return -1;
                }

                if (CommonHelp.IsEqual(p1.X, p2.X))
                {
                    if (CommonHelp.LessThan(p1.Z, p2.Z))
                    {
                        return -1;
                    }

                    if (CommonHelp.IsEqual(p1.Z, p2.Z))
                    {
                        return 0;
                    }
                }
            }
        }
        return 1;
    }
}

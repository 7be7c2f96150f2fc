using Autodesk.Revit.DB;
using JalleNia.CloudFamily.Utils;
using System.Collections.Generic;

namespace VelbeNex.RuntimeData
{
    /// <summary>
    /// Gathers consecutive outline points that lie on a reference arc, so RevitPolygonBuilder can
    /// put one arc back in place of the short segments that tessellated it.
    /// </summary>
    internal class EnhanceArc
    {
        private readonly Arc m_referenceArc;

        private readonly List<XYZ> m_lstPoints = new List<XYZ>();

        internal EnhanceArc(Arc referenceArc)
        {
            m_referenceArc = referenceArc;
        }

        internal void AppendPoint(XYZ point)
        {
            m_lstPoints.Add(point);
        }

        /// <summary>
        /// A point continues the arc when it lies on the bound reference arc and is less than
        /// twice the first gathered step from the last point, so a long chord across the arc,
        /// such as the diameter closing a half disc, ends it.
        /// </summary>
        internal bool IfPointOnArc(XYZ point)
        {
            double firstStep = m_lstPoints[0].DistanceTo(m_lstPoints[1]);
            return CommonHelp.IfPointOnCurve(m_referenceArc, point, true) && m_lstPoints[m_lstPoints.Count - 1].DistanceTo(point) < 2 * firstStep;
        }

        /// <summary>
        /// Builds the arc from the first to the last gathered point, through a gathered middle
        /// point, or through the reference arc's point nearest the chord middle when only the two
        /// ends are known. Arc.Create throws when the points do not make an arc.
        /// </summary>
        internal Curve CreateArc()
        {
            if (m_lstPoints.Count < 2)
            {
                return null;
            }
            XYZ start = m_lstPoints[0];
            XYZ end = m_lstPoints[m_lstPoints.Count - 1];
            XYZ middle = m_lstPoints.Count > 2 ? m_lstPoints[m_lstPoints.Count / 2] : m_referenceArc.Project((start + end) / 2).XYZPoint;
            return Arc.Create(start, end, middle);
        }
    }
}

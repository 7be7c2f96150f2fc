// Stands in for the GetCloseConnector overload the connect pieces call with named arguments
// (connected:, isDistance:), which the core PipeExtend<T> lacks.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public static class MepCurveSeparate
    {
        /// <summary>
        /// The run end nearest the point (farthest with isDistance), among the ends whose
        /// IsConnected equals connected when that is given.
        /// </summary>
        public static Connector GetCloseConnector<T>(this PipeExtend<T> pipeExtend, XYZ point, bool? connected = null, bool isDistance = false) where T : MEPCurve
        {
            IEnumerable<Connector> ends = new[] { pipeExtend.StartConnector.Connector, pipeExtend.EndConnector.Connector }.Where(c => connected == null || c.IsConnected == connected.Value);
            return isDistance ? ends.OrderByDescending(c => c.Origin.DistanceTo(point)).FirstOrDefault() : ends.OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }
    }
}

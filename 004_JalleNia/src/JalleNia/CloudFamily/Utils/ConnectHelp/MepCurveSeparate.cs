// Stands in for CableTrayExtend<T>.Separate(XYZ), which the decompiled code lacks: cuts a curve
// element at a point into two real pieces. The first piece is the element
// itself, shortened to run from its start to the point; the second is a copy running from the point
// to the old end, and takes over whatever was connected at that end. The two new ends at the cut are
// left free for the caller's fitting.
// Also stands in for the GetCloseConnector overload the connect pieces call with named arguments
// (connected:, isDistance:), which the core PipeExtend<T> lacks.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public static class MepCurveSeparate
    {
        public static List<T> Separate<T>(T curve, XYZ point) where T : MEPCurve
        {
            Document doc = curve.Document;
            LocationCurve location = (LocationCurve)curve.Location;
            XYZ start = location.Curve.GetEndPoint(0);
            XYZ end = location.Curve.GetEndPoint(1);
            Connector endConnector = ConnectorAt(curve, end);
            List<Connector> joined = endConnector.AllRefs.Cast<Connector>().Where(c => !(c.Owner is MEPSystem)).ToList();
            foreach (Connector c in joined)
            {
                endConnector.DisconnectFrom(c);
            }

            T copy = (T)doc.GetElement(ElementTransformUtils.CopyElement(doc, curve.Id, XYZ.Zero).First());
            location.Curve = Line.CreateBound(start, point);
            ((LocationCurve)copy.Location).Curve = Line.CreateBound(point, end);
            Connector copyEnd = ConnectorAt(copy, end);
            foreach (Connector c in joined)
            {
                copyEnd.ConnectTo(c);
            }
            return new List<T> { curve, copy };
        }

        /// <summary>
        /// The run end nearest the point (farthest with isDistance), among the ends whose
        /// IsConnected equals connected when that is given.
        /// </summary>
        public static Connector GetCloseConnector<T>(this PipeExtend<T> pipeExtend, XYZ point, bool? connected = null, bool isDistance = false) where T : MEPCurve
        {
            IEnumerable<Connector> ends = new[] { pipeExtend.StartConnector.Connector, pipeExtend.EndConnector.Connector }.Where(c => connected == null || c.IsConnected == connected.Value);
            return isDistance ? ends.OrderByDescending(c => c.Origin.DistanceTo(point)).FirstOrDefault() : ends.OrderBy(c => c.Origin.DistanceTo(point)).FirstOrDefault();
        }

        private static Connector ConnectorAt(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().OrderBy(c => c.Origin.DistanceTo(point)).First();
        }
    }
}

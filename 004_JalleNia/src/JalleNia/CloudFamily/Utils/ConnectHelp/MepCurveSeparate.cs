// Stands in for PipeExtend<T>.Separate(XYZ), which the decompiled core lacks (CableTrayExtend<T>.Separate
// calls it too): cuts a curve element at a point into two real pieces. The first piece is the element
// itself, shortened to run from its start to the point; the second is a copy running from the point
// to the old end, and takes over whatever was connected at that end. The two new ends at the cut are
// left free for the caller's fitting.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public static class MepCurveSeparate
    {
        public static List<T> Separate<T>(this PipeExtend<T> pipeExtend, XYZ point) where T : MEPCurve
        {
            return Separate(pipeExtend.Piping, point);
        }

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

        private static Connector ConnectorAt(MEPCurve curve, XYZ point)
        {
            return curve.ConnectorManager.Connectors.Cast<Connector>().OrderBy(c => c.Origin.DistanceTo(point)).First();
        }
    }
}

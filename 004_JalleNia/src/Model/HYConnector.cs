/*
 * Wraps a Revit Connector and keeps its origin point, read once at construction and exposed
 * through two read-only properties.
 */
using Autodesk.Revit.DB;

namespace Model
{
    public class HYConnector
    {
        private XYZ origin;

        private Connector hostConnector;
        public HYConnector(Connector connector)
        {
            origin = null;
            hostConnector = null;
            hostConnector = connector;
            // The point is read only here, so XYZ keeps the origin from construction time.
            origin = connector.Origin;
        }

        public XYZ XYZ
        {
            get
            {
                return origin;
            }
        }

        public Connector Connector
        {
            get
            {
                return hostConnector;
            }
        }
    }
}

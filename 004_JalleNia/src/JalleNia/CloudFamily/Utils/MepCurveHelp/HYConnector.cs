/*
 * Wraps a Revit connector, caching its origin and the Z axis of its coordinate system when it is
 * constructed.
 */
using Autodesk.Revit.DB;


namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public class HYConnector
    {
        private XYZ _origin;
        private Connector _connector;
        private XYZ _direction;

        public HYConnector(Connector connector)
        {
            _origin = null;
            _connector = null;
            _direction = null;

            _connector = connector;
            _origin = connector.Origin;
            // Both values are read once here and do not follow later changes to the connector.
            _direction = connector.CoordinateSystem.BasisZ;
        }

        public XYZ Origin => _origin;
        /// <summary>
        /// Second name for the same cached origin.
        /// </summary>
        public XYZ XYZ => _origin;
        public Connector Connector=>_connector;
        public XYZ Direction=>_direction;

    }
}

/*
 * Pairs a Revit connector with its origin point, reading Origin once in the constructor and
 * returning that stored value from XYZ instead of querying the connector again.
 */
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace WELROREN.Utils.ConnectHelp
{
    public class HYConnector
    {
        private XYZ _origin;
        private Connector _connector;
        public HYConnector(Connector connector)
        {
            _origin = null;
            _connector = null;
            _connector = connector;
            _origin = connector.Origin;
        }

        public XYZ XYZ
        {
            get { return _origin; }
        }

        public Connector Connector
        {
            get { return _connector; }
        }
    }
}

/*
 * Plain holder that pairs an element with two connectors, named start and end, for MEP curve code;
 * each value can be given to the constructor or set later through its property.
 */
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.MepCurveHelp
{
    public class BetweenConnector
    {
        
        private Element _element;
        private Connector _startConnector;
        private Connector _endConnector;

        /// <summary>
        /// All three references start as null, so the properties return null until they are
        /// assigned.
        /// </summary>
        public BetweenConnector()
        {
            _element=null;
            _startConnector=null;
            _endConnector=null;
        }

        public BetweenConnector(Element elem,Connector startConnector,Connector endConnector)
        {
            _element = elem;
            _startConnector= startConnector;
            _endConnector = endConnector;
        }
  
        public Element Element { get => _element; set => _element = value; }
        public Connector StartConnector { get => _startConnector; set => _startConnector = value; }
        public Connector EndConnector { get => _endConnector; set => _endConnector = value; }

    }
}

/*
 * Plain data holder with no logic: it groups a distance, a type string, two flags, a list of Revit
 * elements and an integer angle.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WELROREN.Command.LJLogic
{
    public class ConnectStruct
    {
        public double dDis { get; set; }
        public string strType { get; set; }
        public bool IsYm { get; set; }
        public bool IsFirst { get; set; }
        public List<Element> lstElems { get; set; }
        public int nAngle { get; set; }
    }
}

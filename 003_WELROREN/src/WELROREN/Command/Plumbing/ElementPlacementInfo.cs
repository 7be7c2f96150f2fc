/*
 * Holds an element, a family symbol and five points as settable properties with no logic of its
 * own.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
namespace WELROREN.Command.Plumbing
{
    internal class ElementPlacementInfo
    {
        public Element Element { get; set; }

        public XYZ Point1 { get; set; }

        public XYZ Point2 { get; set; }

        public XYZ Point3 { get; set; }

        public XYZ Point4 { get; set; }

        public XYZ Point5 { get; set; }

        public FamilySymbol Symbol { get; set; }
    }
}

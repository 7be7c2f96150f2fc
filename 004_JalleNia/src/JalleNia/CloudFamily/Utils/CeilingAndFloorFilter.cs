// Written from its caller (RevitHelper.CreateOpening, which picks "楼板", a floor): a selection filter letting
// only floors and ceilings (CeilingAndFloor elements) be picked.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils
{
    public class CeilingAndFloorFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is CeilingAndFloor;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

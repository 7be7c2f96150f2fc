/*
 * Limits an interactive Revit pick to elements in the structural framing, floor or wall
 * categories, and never accepts sub-element references such as faces or edges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class OpeningSelectFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // This guard must come first, because reading the category id of a category-less
            // element would throw.
            if (elem.Category == null)
                return false;
            // The match is by category id alone, so any element in these categories passes,
            // whatever its class.
            if ((elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming) || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors)
                || (elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ) )
            {
                return true;
            }
            else
                return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

/*
 * Limits an interactive Revit pick to duct terminals and ducts, judging each element on its own
 * and never accepting sub-element references.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class DuctTagFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Elements with no category skip the category test but can still pass through the Duct
            // type check.
            if (elem.Category != null && elem.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal)
                return true;
            else if (elem is Duct)
                return true;
            else
                return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

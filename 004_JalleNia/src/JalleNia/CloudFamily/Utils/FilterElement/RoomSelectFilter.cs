/*
 * Revit pick filter that admits rooms, MEP spaces and duct terminals placed as family instances;
 * sub-element references are always refused.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Plumbing;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class RoomSelectFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Only family instances get the category test; a duct terminal that is not a family
            // instance falls through to the Room or Space check and is rejected.
            if (elem  is FamilyInstance)
            {
                BuiltInCategory bic = (BuiltInCategory) elem.Category.Id.IntegerValue;
                if (bic == BuiltInCategory.OST_DuctTerminal)
                {
                    return true;
                }
            }

            if (elem is Room || elem is Space)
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

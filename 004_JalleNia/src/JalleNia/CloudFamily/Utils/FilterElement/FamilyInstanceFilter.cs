/*
 * Revit pick filter that admits any element that is a FamilyInstance, whatever its category, and
 * refuses every sub-element reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;


namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class FamilyInstanceFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is FamilyInstance)
            {
                return true;
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

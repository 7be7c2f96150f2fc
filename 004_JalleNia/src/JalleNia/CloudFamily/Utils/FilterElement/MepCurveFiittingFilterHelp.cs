/*
 * Selection filter that admits an element only when its category id equals one of two fixed
 * built-in category ids, and rejects every reference pick.
 */
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public  class MepCurveFiittingFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            // Elements without a category are rejected here, before the id is read.
            if (elem.Category == null)
            {
                return false;
            }
            if (elem.Category.Id.IntegerValue == -2008055 || elem.Category.Id.IntegerValue == -2008016)
            {
                return true;
            }
            return false;
        }
        public bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position)
        {
            return false;
        }
    }

}

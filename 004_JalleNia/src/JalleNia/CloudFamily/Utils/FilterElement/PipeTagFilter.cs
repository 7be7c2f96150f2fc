/*
 * Limits an interactive Revit pick to pipes and mechanical equipment, and never accepts
 * sub-element references such as faces or edges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public class PipeTagFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // Pipes are matched by class rather than category, so the null-category guard does not
            // block them.
            if (elem.Category != null && elem.Category.Id.IntegerValue== (int)BuiltInCategory.OST_MechanicalEquipment)
                return true;
            else if (elem is Pipe)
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

/*
 * Selection filter admitting ducts, pipes, cable trays and conduits only when
 * RevitToolsHelp.isRiserElement reports them as risers; references are refused.
 */
using Autodesk.Revit.DB.Electrical;

using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public  class MepCurveVerSelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {             
            if (elem is Autodesk.Revit.DB.Mechanical.Duct || elem is Autodesk.Revit.DB.Plumbing.Pipe || elem is CableTray || elem is Conduit)
            {
                // The type test runs first, so the riser check is reached only for these four
                // curve types.
                if (RevitToolsHelp.isRiserElement(elem))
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

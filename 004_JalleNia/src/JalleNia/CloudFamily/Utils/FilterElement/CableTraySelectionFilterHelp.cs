/*
 * Selection filter for interactive picking in Revit that lets only cable tray elements through and
 * refuses every element reference.
 */
using Autodesk.Revit.DB.Electrical;

using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    public  class CableTraySelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            if (elem is CableTray)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returning false rejects every reference pick, such as a face or an edge.
        /// </summary>
        public bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position)
        {
            return false;
        }
    }
}

/*
 * Revit selection filters that limit interactive picking to MEP run elements. Each class
 * implements ISelectionFilter, so Revit calls AllowElement on each candidate during a pick to test
 * its runtime type. AllowReference returns false in every class, so none of them accepts a pick by
 * reference. The classes hold no state.
 */
using Autodesk.Revit.DB.Electrical;

using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    /// <summary>
    /// Accepts four run types: ducts, pipes, cable trays and conduits; fittings and elements of
    /// other types return false.
    /// </summary>
    public  class MepCurveSelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            // A null element fails every type test and returns false.
            if (elem is Autodesk.Revit.DB.Mechanical.Duct || elem is Autodesk.Revit.DB.Plumbing.Pipe || elem is CableTray || elem is Conduit)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returning false means picks by face, edge or point accept nothing, so only whole-element
        /// picks succeed.
        /// </summary>
        public bool AllowReference(Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.XYZ position)
        {
            return false;
        }
    }
    /// <summary>
    /// Each of the three filters below accepts one run type: ducts, pipes or cable trays. None of
    /// them accepts conduits.
    /// </summary>
    public class DuctOnlySelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            if (elem is Autodesk.Revit.DB.Mechanical.Duct)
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
    public class PipeOnlySelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            if (elem is Autodesk.Revit.DB.Plumbing.Pipe)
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
    public class CableTrayOnlySelectionFilterHelp : ISelectionFilter
    {
        public bool AllowElement(Autodesk.Revit.DB.Element elem)
        {
            if (elem is CableTray)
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

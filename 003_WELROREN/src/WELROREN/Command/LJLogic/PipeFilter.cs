// Written from its caller (LogicPipeDeri picks "a pipe" with it); the first commit names it but has it nowhere.
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace JalleNia.CloudFamily.Utils.FilterElement
{
    /// <summary>
    /// Lets only pipes be picked, as whole elements.
    /// </summary>
    public class PipeFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Pipe;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

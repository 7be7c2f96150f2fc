// Written from its caller (LogicPipeDeri.SelectionFilter); the first commit names it but has it nowhere.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace WELROREN.Command.LJLogic
{
    /// <summary>
    /// Lets only the given elements be picked, as whole elements.
    /// </summary>
    public class ElemInElementsFilter : ISelectionFilter
    {
        private readonly List<Element> elements;

        public ElemInElementsFilter(List<Element> elements)
        {
            this.elements = elements;
        }

        public bool AllowElement(Element elem)
        {
            return elements.Any(e => e.Id == elem.Id);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}

// Written from its caller (RevitToolsHelp.GetViewRangeToNextLevel): collects a document's elements (not element types) of a
// built-in category.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils
{
    public class SystemElementFilter
    {
        private readonly Document doc;

        public SystemElementFilter(Document doc)
        {
            this.doc = doc;
        }

        public IList<Element> GetElementsByBICategory(BuiltInCategory category)
        {
            return new FilteredElementCollector(doc).OfCategory(category).WhereElementIsNotElementType().ToElements();
        }
    }
}

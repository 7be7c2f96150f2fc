// Stands in for the duct-fitting queries ConnectDuctsByFitting makes under this name; the core
// SystemElementFilter already lists a category's elements.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace JalleNia.CloudFamily.Utils.ConnectHelp
{
    public class SystemElementFilterHelp : SystemElementFilter
    {
        public SystemElementFilterHelp(Document doc) : base(doc)
        {
        }

        public IList<Element> GetAllDuctFitting()
        {
            return GetElementsByBICategory(BuiltInCategory.OST_DuctFitting);
        }

        /// <summary>The first fitting of the later list that the earlier one lacks, or null.</summary>
        public Element GetNewDuctFitting(IList<Element> oldFittings, IList<Element> newFittings)
        {
            return newFittings.FirstOrDefault(f => oldFittings.All(o => o.Id != f.Id));
        }
    }
}

using Autodesk.Revit.DB;
using VelbeNex.ElementSearchUtility.Filters;
using VelbeNex.ElementSearchUtility.FilterSuite;
using System.Collections.Generic;
using System.Linq;

namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    /// <summary>
    /// The collector's main filter with its view or solid limits (FilterVsValue.RegisterAsAnd) and
    /// its custom limit. The custom limit is built for the pack's transform, so a pack moved by a
    /// link's inverse transform asks for the limit in that link's coordinates; the other filters
    /// are used as given.
    /// </summary>
    internal class MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack : BaseTransformElementFilter
    {
        private readonly List<FilterVsValue> m_lstFilters;

        private readonly CustomGetElementFilter m_customFilter;

        internal MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack(List<FilterVsValue> lstFilters, Transform inputTransform, CustomGetElementFilter customFilter) : base(inputTransform)
        {
            m_lstFilters = lstFilters;
            m_customFilter = customFilter;
        }

        internal MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack ChangeInverseTransform(Transform inputTransform)
        {
            return new MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack(m_lstFilters, CombineTransform(inputTransform), m_customFilter);
        }

        /// <summary>
        /// True when the pack holds more than the main filter, so its filter has to replace it.
        /// </summary>
        internal bool IsFatherIsLinkSeriesInstanceNumberFilter()
        {
            return m_customFilter != null || m_lstFilters.Any(f => f.RegisterAsAnd);
        }

        /// <summary>
        /// All filters and the custom limit joined with AND.
        /// </summary>
        internal override ElementFilter GetElementFilter()
        {
            List<ElementFilter> filters = m_lstFilters.Where(f => f.Filter != null).Select(f => f.Filter).ToList();
            ElementFilter customFilter = m_customFilter?.Invoke(useTransform);
            if (customFilter != null)
            {
                filters.Add(customFilter);
            }
            return filters.Count == 1 ? filters[0] : new LogicalAndFilter(filters);
        }
    }
}

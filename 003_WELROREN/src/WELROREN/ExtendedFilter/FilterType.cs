// The extended filter's grouping mode, which the first commit names (FT_Type, FT_Proporty) but
// declares nowhere; written from its callers in FilterManager and ExtendedFilterForm.
namespace WELROREN.ExtendedFilter
{
    /// <summary>
    /// Whether the filter tree groups elements by their type or by property values.
    /// </summary>
    public enum FilterType
    {
        FT_Type,
        FT_Proporty
    }
}

/*
 * Pairs one Revit element filter with a flag saying whether it is registered as an AND condition.
 * Both values are fixed at construction, because the property setters are private.
 */
using Autodesk.Revit.DB;


namespace VelbeNex.ElementSearchUtility.Filters
{
    internal class FilterVsValue
    {
        private ElementFilter FilterField;

        private bool RegisterAsAndField;

        /// <summary>
        /// Both arguments are optional, so a bare instance holds a null filter and a false flag.
        /// </summary>
        internal FilterVsValue(ElementFilter filter = null, bool registerAsAnd = false)
        {
            FilterField = null;
            RegisterAsAndField = false;
            Filter = filter;
            RegisterAsAnd = registerAsAnd;
        }

        internal ElementFilter Filter
        {
            get
            {
                return FilterField;
            }

            private set
            {
                FilterField = value;
            }
        }

        internal bool RegisterAsAnd
        {
            get
            {
                return RegisterAsAndField;
            }

            private set
            {
                RegisterAsAndField = value;
            }
        }
    }
}

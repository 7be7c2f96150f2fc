/*
 * Wraps an instance filter together with a MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack
 * and a transform held by the BaseTransformElementFilter base. GetElementFilter chooses between
 * the two filters by asking the inner pack whether the link-series case applies.
 * ChangeInverseTransform rebuilds the pair for a new transform.
 * FilteredElementCollectorLinkDocument builds one pack per filter application and, for held
 * results, derives a per-result copy from it.
 */
using Autodesk.Revit.DB;
using VelbeNex.ElementSearchUtility.Filters;
using System;



namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    internal class MyIsLinkDocFilterPack: FilterSuite.BaseTransformElementFilter
    {
        private ElementFilter FatherFilterField;

        private MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack FamilyOrderSwapFilterField;

        /// <summary>
        /// Both filters are required and throw ArgumentNullException when null; the transform may
        /// be null and is passed straight to the base.
        /// </summary>
        internal MyIsLinkDocFilterPack(ElementFilter inputElementInstanceFather, MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack inputElementTypeFatherOrFilterPackELatitude, Transform inputTransform) : base(inputTransform)
        {
            FatherFilterField = null;
            FamilyOrderSwapFilterField = null;
            if (inputElementInstanceFather == null || inputElementTypeFatherOrFilterPackELatitude == null)
            {
                throw new ArgumentNullException();
            }

            FatherFilterField = inputElementInstanceFather;
            FamilyOrderSwapFilterField = inputElementTypeFatherOrFilterPackELatitude;
        }

        /// <summary>
        /// Returns a new pack and leaves this one unchanged. The inner pack is re-targeted and the
        /// transform is recombined through CombineTransform, so one template can be reused for
        /// every result.
        /// </summary>
        internal MyIsLinkDocFilterPack ChangeInverseTransform(Transform inputTransform)
        {
            MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack newFilters = FamilyOrderSwapFilterField.ChangeInverseTransform(inputTransform);
            Transform newTransform = CombineTransform(inputTransform);
            return new MyIsLinkDocFilterPack(FatherFilterField, newFilters, newTransform);
        }

        /// <summary>
        /// Outside the link-series case the instance filter is returned unchanged. Inside it, the
        /// inner pack's filter is used and the instance filter is not consulted.
        /// </summary>
        internal override ElementFilter GetElementFilter()
        {
            if (!IsFatherIsLinkSeriesInstanceNumberFilter())
            {
                return FatherFilterField;
            }

            return FamilyOrderSwapFilterField.GetElementFilter();
        }

        /// <summary>
        /// Delegates to the inner pack, so the answer follows whatever that pack was built with.
        /// </summary>
        internal bool IsFatherIsLinkSeriesInstanceNumberFilter()
        {
            return FamilyOrderSwapFilterField.IsFatherIsLinkSeriesInstanceNumberFilter();
        }
    }

}

/*
 * Builds a chainable query that collects Revit elements from a document and the documents linked
 * into it, wrapping each hit in a BaseLinkDocumentResultBean. The first WherePass or
 * WherePassLinkDoc call runs LinkDocumentUtility.GetAllChildElement with a collector callback and
 * caches the beans in ResultsField. Each later call ANDs its filter onto the accumulated one and
 * re-tests the cached beans, so results can only narrow. Include filters, the custom delegate and
 * an optional elevation band are stored and folded into every pass. Enumeration and ToBeans read
 * whatever the last pass left.
 */
using Autodesk.Revit.DB;
using VelbeNex.ElementSearchUtility.Filters;
using System;
using System.Collections;
using System.Collections.Generic;



namespace VelbeNex.ElementSearchUtility.LinkDocumentSuite
{
    public class FilteredElementCollectorLinkDocument : IEnumerable<BaseLinkDocumentResultBean>, IEnumerable
    {
        /// <summary>
        /// Document handed to GetAllChildElement as the root of the search; assigned only in the
        /// constructor.
        /// </summary>
        private Document DocField;

        /// <summary>
        /// Cached beans from the last pass; null means nothing has been collected yet, which makes
        /// the next pass do a fresh collection instead of a refinement.
        /// </summary>
        private List<BaseLinkDocumentResultBean> ResultsField;

        /// <summary>
        /// Running conjunction of every filter passed to WherePass or WherePassLinkDoc; null until
        /// the first one arrives.
        /// </summary>
        private ElementFilter FilterField;

        /// <summary>
        /// Pairs an element-type filter with its inverse so that every element passes;
        /// GetAllElement uses it to force a full collection.
        /// </summary>
        private ElementFilter BaseFilterField;

        /// <summary>
        /// Extra filters from AddViewLimit, each registered with registerAsAnd in every pass.
        /// </summary>
        private List<ElementFilter> IncludeFieldFilterField;

        /// <summary>
        /// When true, each pass ends with FilterByLevelLimit using the two values below.
        /// </summary>
        private bool OpenLevelLimitField;

        private double LevelLimitNumField;

        private double LevelLimitToleranceField;

        private CustomGetElementFilter CustomFilterField;

        public FilteredElementCollectorLinkDocument AddViewLimit(BoundingBoxContainsPointFilter input)
        {
            AddIncludeFilter(input);
            return this;
        }

        public FilteredElementCollectorLinkDocument AddViewLimit(BoundingBoxIntersectsFilter input)
        {
            AddIncludeFilter(input);
            return this;
        }

        public FilteredElementCollectorLinkDocument AddViewLimit(BoundingBoxIsInsideFilter input)
        {
            AddIncludeFilter(input);
            return this;
        }

        public FilteredElementCollectorLinkDocument AddViewLimit(ElementIntersectsSolidFilter input)
        {
            AddIncludeFilter(input);
            return this;
        }

        /// <summary>
        /// Replaces any previous delegate. If no WherePass call has happened yet, FilterField is
        /// null and the delegate only takes effect on the first later pass.
        /// </summary>
        public FilteredElementCollectorLinkDocument AddCustomLimit(CustomGetElementFilter inputDelegate)
        {
            CustomFilterField = inputDelegate;
            RefreshResults();
            return this;
        }

        public FilteredElementCollectorLinkDocument OfCategory(BuiltInCategory inputCategory)
        {
            ElementCategoryFilter input = new ElementCategoryFilter(inputCategory);
            WherePass(input);
            return this;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null type instead of building an ElementClassFilter
        /// from it.
        /// </summary>
        public FilteredElementCollectorLinkDocument OfCalss(Type inputType)
        {
            if (null != inputType)
            {
                ElementClassFilter input = new ElementClassFilter(inputType);
                WherePass(input);
                return this;
            }

            throw new ArgumentNullException();
        }

        /// <summary>
        /// The constructor argument false leaves the type filter uninverted, so only element types
        /// pass; WhereElementIsNotElementType passes true to keep instances.
        /// </summary>
        public FilteredElementCollectorLinkDocument WhereElementIsElementType()
        {
            ElementIsElementTypeFilter input = new ElementIsElementTypeFilter(false);
            WherePass(input);
            return this;
        }

        public FilteredElementCollectorLinkDocument WhereElementIsNotElementType()
        {
            ElementIsElementTypeFilter input = new ElementIsElementTypeFilter(true);
            WherePass(input);
            return this;
        }

        /// <summary>
        /// Same as WherePass, except that a first call collects through CollectFromActiveView. Once
        /// results are cached, both methods refine them in the same way.
        /// </summary>
        public FilteredElementCollectorLinkDocument WherePassLinkDoc(ElementFilter filter)
        {
            if (filter != null)
            {
                CombineFilter(filter);
                ApplyFilterInActiveView(FilterField);
                return this;
            }

            throw new ArgumentNullException();
        }

        public FilteredElementCollectorLinkDocument WherePass(ElementFilter filter)
        {
            if (filter != null)
            {
                CombineFilter(filter);
                ApplyFilter(FilterField);
                return this;
            }

            throw new ArgumentNullException();
        }

        /// <summary>
        /// Uses the level's Elevation as the target height and forwards to the numeric overload.
        /// </summary>
        public FilteredElementCollectorLinkDocument SetLevelLimit(Level limitLevel, double useTolerance = 0.0)
        {
            if (null == limitLevel)
            {
                throw new ArgumentNullException();
            }

            return SetLevelLimit(limitLevel.Elevation, useTolerance);
        }

        /// <summary>
        /// Re-filters the cached beans straight away when a filter exists. Because refinement only
        /// removes beans, a second call with a different height cannot bring back beans an earlier
        /// height dropped.
        /// </summary>
        public FilteredElementCollectorLinkDocument SetLevelLimit(double useLevelLimit, double useTolerance = 0.0)
        {
            OpenLevelLimitField = true;
            LevelLimitNumField = useLevelLimit;
            LevelLimitToleranceField = useTolerance;
            if (FilterField != null)
            {
                ApplyFilter(FilterField);
            }

            return this;
        }




        /// <summary>
        /// Starts with no results, no accumulated filter and the level limit off. Nothing is
        /// collected until a filter is applied.
        /// </summary>
        public FilteredElementCollectorLinkDocument(Document inputDoc)
        {
            DocField = null;
            ResultsField = null;
            FilterField = null;
            BaseFilterField = new LogicalOrFilter(new ElementIsElementTypeFilter(true),
                new ElementIsElementTypeFilter(false));
            IncludeFieldFilterField = new List<ElementFilter>();
            OpenLevelLimitField = false;
            LevelLimitNumField = 0.0;
            LevelLimitToleranceField = 0.0;
            CustomFilterField = null;
            DocField = inputDoc;
        }

        /// <summary>
        /// Sets the cache aside and runs a pass with the match-all filter, which makes ApplyFilter
        /// collect from scratch. It then restores the cache, so the chained query is untouched.
        /// Include filters, the custom delegate and an active level limit still narrow this list.
        /// </summary>
        public List<BaseLinkDocumentResultBean> GetAllElement()
        {
            List<BaseLinkDocumentResultBean> results = ResultsField;
            ResultsField = null;
            ApplyFilter(BaseFilterField);
            List<BaseLinkDocumentResultBean> result = ResultsField;
            ResultsField = results;
            return result;
        }

        /// <summary>
        /// Yields an empty sequence before any pass has run, rather than throwing.
        /// </summary>
        public IEnumerator<BaseLinkDocumentResultBean> GetEnumerator()
        {
            if (ResultsField != null)
            {
                return ResultsField.GetEnumerator();
            }

            List<BaseLinkDocumentResultBean> resultBean = new List<BaseLinkDocumentResultBean>();
            return resultBean.GetEnumerator();
        }

        /// <summary>
        /// Returns the cached list itself rather than a copy, so changes a caller makes to it also
        /// change what later passes refine.
        /// </summary>
        public List<BaseLinkDocumentResultBean> ToBeans()
        {
            if (ResultsField != null)
            {
                return ResultsField;
            }

            return new List<BaseLinkDocumentResultBean>();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            if (ResultsField != null)
            {
                return ResultsField.GetEnumerator();
            }

            List<BaseLinkDocumentResultBean> resultBean = new List<BaseLinkDocumentResultBean>();
            return resultBean.GetEnumerator();
        }

        /// <summary>
        /// Keeps beans whose vertical extent, shifted into host coordinates by the Z effect of the
        /// bean's total transform, covers inputNumber within inputTolerance. A null input yields an
        /// empty list.
        /// </summary>
        private List<BaseLinkDocumentResultBean> FilterByLevelLimit(List<BaseLinkDocumentResultBean> inputResultBeanArray, double inputNumber, double inputTolerance)
        {
            if (inputResultBeanArray == null)
            {
                return new List<BaseLinkDocumentResultBean>();
            }

            Transform totalTransform = null;
            BoundingBoxXYZ boundingBox = null;
            Level level = null;
            double levelElevation = 0.0;
            double maxZ = 0.0;
            double minZ = 0.0;
            List<BaseLinkDocumentResultBean> resultBeanList = new List<BaseLinkDocumentResultBean>();
            foreach (BaseLinkDocumentResultBean inputResultBean in inputResultBeanArray)
            {
                totalTransform = null;
                boundingBox = null;
                level = null;
                totalTransform = inputResultBean.GetTotalTransform();
                // get_BoundingBox(null) gives the element's model box in its own document's
                // coordinates, which is why the transform's Z effect is added to both ends below.
                boundingBox = inputResultBean.UseElement.get_BoundingBox(null);
                // Elements without a box fall back to their level elevation. Elements with neither
                // a box nor a level are skipped.
                if (boundingBox == null)
                {
                    level = GetElementLevel(inputResultBean.UseElement);
                    if (level == null)
                    {
                        continue;
                    }

                    levelElevation = level.Elevation;
                    levelElevation += LinkDocumentUtility.CalculateTransformEffectOnZ(totalTransform);
                    if (JalleNia.CloudFamily.Utils.CommonHelp.IsEqual(levelElevation, inputNumber, inputTolerance))
                    {
                        resultBeanList.Add(inputResultBean);
                    }

                    continue;
                }

                maxZ = boundingBox.Max.Z;
                minZ = boundingBox.Min.Z;
                maxZ += LinkDocumentUtility.CalculateTransformEffectOnZ(totalTransform);
                minZ += LinkDocumentUtility.CalculateTransformEffectOnZ(totalTransform);
                // A bean is dropped when maxZ compares below the target or the target compares
                // below minZ, both with the tolerance. For example, with a shifted box from 0 to
                // 10, a target of 3 keeps the bean and a target of 12 drops it.
                if (!JalleNia.CloudFamily.Utils.CommonHelp.LessThan(maxZ, inputNumber, inputTolerance) && !JalleNia.CloudFamily.Utils.CommonHelp.LessThan(inputNumber, minZ, inputTolerance))
                {
                    resultBeanList.Add(inputResultBean);
                }
            }

            return resultBeanList;
        }

        /// <summary>
        /// Adding a view limit after results exist re-runs the accumulated filter at once, now
        /// including this filter.
        /// </summary>
        private void AddIncludeFilter(ElementFilter input)
        {
            IncludeFieldFilterField.Add(input);
            RefreshResults();
        }

        private void RefreshResults()
        {
            if (FilterField != null)
            {
                ApplyFilter(FilterField);
            }
        }

        /// <summary>
        /// The first filter is stored as is. Each later one is wrapped together with the previous
        /// one in a LogicalAndFilter, so the order of calls does not change what matches.
        /// </summary>
        private void CombineFilter(ElementFilter filter)
        {
            if (FilterField == null)
            {
                FilterField = filter;
                return;
            }

            LogicalAndFilter newFilter = new LogicalAndFilter(FilterField, filter);
            FilterField = newFilter;
        }

        /// <summary>
        /// Mirrors ApplyFilter, but a fresh collection is scoped to each document's active view.
        /// </summary>
        private void ApplyFilterInActiveView(ElementFilter filter)
        {
            if (null == filter)
            {
                return;
            }

            // The main filter comes first in the list, followed by each include filter marked as
            // AND, and the custom delegate is passed alongside. All of these are wrapped in the
            // link-document pack that GetAllChildElement and the collector callbacks consume.
            List<FilterVsValue> filterVsValueList = new List<FilterVsValue>();
            filterVsValueList.Add(new FilterVsValue(filter));
            foreach (ElementFilter includeFilter in IncludeFieldFilterField)
            {
                filterVsValueList.Add(new FilterVsValue(includeFilter, registerAsAnd: true));
            }

            MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack familyOrderSwapFilterPack = new MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack(filterVsValueList, null, CustomFilterField);
            MyIsLinkDocFilterPack inputFilterPack4LinkDoc = new MyIsLinkDocFilterPack(filter, familyOrderSwapFilterPack, null);
            // First pass: collect from the document tree, then apply the elevation band if it is
            // on.
            if (ResultsField == null)
            {
                ResultsField = LinkDocumentUtility.GetAllChildElement(DocField, inputFilterPack4LinkDoc, CollectFromActiveView, false);
                if (OpenLevelLimitField)
                {
                    ResultsField = FilterByLevelLimit(ResultsField, LevelLimitNumField, LevelLimitToleranceField);
                }

                return;
            }

            List<BaseLinkDocumentResultBean> results = new List<BaseLinkDocumentResultBean>();
            // Refinement pass: each cached bean is tested against the pack's element filter, and
            // beans with a null element are dropped.
            foreach (BaseLinkDocumentResultBean result in ResultsField)
            {
                ElementFilter useFilter;
                // When the pack reports this mode, it is rebuilt for each bean with the inverse of
                // that bean's total transform, or with null when the bean has none.
                if (inputFilterPack4LinkDoc.IsFatherIsLinkSeriesInstanceNumberFilter())
                {
                    Transform inverseTransform = result.GetTotalTransform();
                    if (inverseTransform != null)
                    {
                        inverseTransform = inverseTransform.Inverse;
                    }

                    useFilter = inputFilterPack4LinkDoc.ChangeInverseTransform(inverseTransform).GetElementFilter();
                }
                else
                {
                    useFilter = inputFilterPack4LinkDoc.GetElementFilter();
                }

                if (result.UseElement != null && useFilter.PassesFilter(result.UseElement))
                {
                    results.Add(result);
                }
            }

            if (OpenLevelLimitField)
            {
                results = FilterByLevelLimit(results, LevelLimitNumField, LevelLimitToleranceField);
            }

            ResultsField = results;
        }

        /// <summary>
        /// Called with the full accumulated filter, not just the newest one. On a refinement, the
        /// cached beans are therefore re-tested against every condition so far, plus the current
        /// include filters and delegate.
        /// </summary>
        private void ApplyFilter(ElementFilter filter)
        {
            if (null == filter)
            {
                return;
            }

            List<FilterVsValue> filterVsValueList = new List<FilterVsValue>();
            filterVsValueList.Add(new FilterVsValue(filter));
            foreach (ElementFilter includeFilter in IncludeFieldFilterField)
            {
                filterVsValueList.Add(new FilterVsValue(includeFilter, registerAsAnd: true));
            }

            MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack familyOrderSwapFilterPack = new MyIsLinkSeriesFamilyOrderSwapChangedNumberFilterPack(filterVsValueList, null, CustomFilterField);
            MyIsLinkDocFilterPack inputFilterPack4LinkDoc = new MyIsLinkDocFilterPack(filter, familyOrderSwapFilterPack, null);
            if (ResultsField == null)
            {
                ResultsField =
                    LinkDocumentUtility.GetAllChildElement(DocField, inputFilterPack4LinkDoc, CollectFromDocument, false);
                if (OpenLevelLimitField)
                {
                    ResultsField = FilterByLevelLimit(ResultsField, LevelLimitNumField, LevelLimitToleranceField);
                }

                return;
            }

            List<BaseLinkDocumentResultBean> results = new List<BaseLinkDocumentResultBean>();
            foreach (BaseLinkDocumentResultBean result in ResultsField)
            {
                ElementFilter useFilter;
                if (inputFilterPack4LinkDoc.IsFatherIsLinkSeriesInstanceNumberFilter())
                {
                    Transform inverseTransform = result.GetTotalTransform();
                    if (inverseTransform != null)
                    {
                        inverseTransform = inverseTransform.Inverse;
                    }

                    useFilter = inputFilterPack4LinkDoc.ChangeInverseTransform(inverseTransform).GetElementFilter();
                }
                else
                {
                    useFilter = inputFilterPack4LinkDoc.GetElementFilter();
                }

                if (result.UseElement != null && useFilter.PassesFilter(result.UseElement))
                {
                    results.Add(result);
                }
            }

            if (OpenLevelLimitField)
            {
                results = FilterByLevelLimit(results, LevelLimitNumField, LevelLimitToleranceField);
            }

            ResultsField = results;
        }

        /// <summary>
        /// Collector callback for GetAllChildElement. It accepts only a MyIsLinkDocFilterPack and
        /// throws ArgumentException for anything else. It then runs a whole-document
        /// FilteredElementCollector with the pack's filter.
        /// </summary>
        private IList<Element> CollectFromDocument(Document inputDoc, object inputFilter)
        {
            ElementFilter filter;
            if (inputFilter is MyIsLinkDocFilterPack)
            {
                filter = (inputFilter as MyIsLinkDocFilterPack).GetElementFilter();
            }
            else
            {
                throw new ArgumentException();
            }

            FilteredElementCollector collector = new FilteredElementCollector(inputDoc);
            collector.WherePasses(filter);
            return collector.ToElements();
        }

        /// <summary>
        /// Same contract as CollectFromDocument, but scoped to the document's active view when one
        /// exists.
        /// </summary>
        private IList<Element> CollectFromActiveView(Document inputDoc, object inputFilter)
        {
            ElementFilter filter;
            if (inputFilter is MyIsLinkDocFilterPack)
            {
                filter = (inputFilter as MyIsLinkDocFilterPack).GetElementFilter();
            }
            else
            {
                throw new ArgumentException();
            }

            FilteredElementCollector collector = null;
            // A linked document has no active view. Its elements are then collected from the whole
            // linked document.
            if (inputDoc.ActiveView != null)
            {
                collector = new FilteredElementCollector(inputDoc, inputDoc.ActiveView.Id);
            }
            else
            {
                collector = new FilteredElementCollector(inputDoc);
            }

            collector.WherePasses(filter);
            return collector.ToElements();
        }

        /// <summary>
        /// Resolves the element's LevelId in the element's own document. A lookup that does not
        /// yield a Level, or that throws, gives null, and FilterByLevelLimit treats that as "skip
        /// this element".
        /// </summary>
        private Level GetElementLevel(Element input)
        {
            Level result = null;
            try
            {
                Document inputDoc = input.Document;
                result = inputDoc.GetElement(input.LevelId) as Level;
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }
    }
}

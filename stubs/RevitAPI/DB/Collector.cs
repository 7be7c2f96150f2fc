// Stands in for Revit's FilteredElementCollector and element filters. The collector walks the stand-in
// document's elements and applies each filter for real (class, category, instance/type, owner view or
// visibility in a view by level, bounding box, logical and/or, parameter rules). Simplified: "visible in
// view" means not owned by another view and, for plan views, within the view's level band; for 3D views
// with a section box, meeting the box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document doc;
        readonly List<ElementFilter> filters = new List<ElementFilter>();
        readonly ICollection<ElementId> within;
        public FilteredElementCollector(Document document) { doc = document; }
        public FilteredElementCollector(Document document, ElementId viewId) : this(document) { filters.Add(new VisibleInViewFilter(document, viewId)); }
        /// <summary>
        /// An empty id collection simply yields no elements here, while Revit rejects an empty set
        /// with an ArgumentException.
        /// </summary>
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds) : this(document) { within = elementIds.ToList(); }
        /// <summary>
        /// linkId is ignored, so this collects the host document's own elements visible in the
        /// view; Revit collects the linked model's elements as seen in that host view.
        /// </summary>
        public FilteredElementCollector(Document hostDocument, ElementId viewId, ElementId linkId) : this(hostDocument, viewId) { }
        /// <summary>
        /// Always true, even after Dispose, which does nothing here; in Revit a disposed collector
        /// reports false.
        /// </summary>
        public bool IsValidObject => true;
        public void Dispose() { }

        IEnumerable<Element> Elements()
        {
            // A collector with no filter yields every element here; Revit throws
            // InvalidOperationException when elements are requested before any filter is applied.
            IEnumerable<Element> src = within == null ? doc.elements.Values.ToList() : within.Select(doc.GetElement).Where(e => e != null).ToList();
            return src.Where(e => filters.All(f => f.PassesElement(e)));
        }
        FilteredElementCollector Add(ElementFilter f) { filters.Add(f); return this; }
        public FilteredElementCollector WherePasses(ElementFilter filter) => Add(filter);
        public FilteredElementCollector OfClass(Type type) => Add(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Add(new ElementCategoryFilter(category));
        public FilteredElementCollector WhereElementIsElementType() => Add(new ElementIsElementTypeFilter(false));
        public FilteredElementCollector WhereElementIsNotElementType() => Add(new ElementIsElementTypeFilter(true));
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) => Add(new ExclusionFilter(ids));
        public IList<Element> ToElements() => Elements().ToList();
        public ICollection<ElementId> ToElementIds() => Elements().Select(e => e.Id).ToList();
        public Element FirstElement() => Elements().FirstOrDefault();
        public ElementId FirstElementId() => FirstElement()?.Id ?? ElementId.InvalidElementId;
        public IEnumerator<Element> GetEnumerator() => Elements().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(Elements().ToList());
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        readonly IList<Element> items; int i = -1;
        internal FilteredElementIterator(IList<Element> items) { this.items = items; }
        public Element Current => items[i];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
        public void Dispose() { }
    }

    public abstract class ElementFilter : IDisposable
    {
        protected readonly bool inverted;
        protected ElementFilter(bool inverted = false) { this.inverted = inverted; }
        public bool Inverted => inverted;
        public bool IsValidObject => true;
        protected abstract bool Test(Element e);
        public bool PassesFilter(Element e) => PassesElement(e);
        public bool PassesFilter(Document doc, ElementId id) { var e = doc.GetElement(id); return e != null && PassesElement(e); }
        internal bool PassesElement(Element e) => Test(e) != inverted;
        public void Dispose() { }
    }

    public abstract class ElementQuickFilter : ElementFilter { protected ElementQuickFilter(bool inverted = false) : base(inverted) { } }
    public abstract class ElementSlowFilter : ElementFilter { protected ElementSlowFilter(bool inverted = false) : base(inverted) { } }

    internal class FuncFilter : ElementFilter
    {
        readonly Func<Element, bool> f;
        internal FuncFilter(Func<Element, bool> f) { this.f = f; }
        protected override bool Test(Element e) => f(e);
    }

    internal class VisibleInViewFilter : ElementFilter
    {
        readonly Document doc; readonly ElementId viewId;
        internal VisibleInViewFilter(Document doc, ElementId viewId) { this.doc = doc; this.viewId = viewId; }
        protected override bool Test(Element e)
        {
            var view = doc.GetElement(viewId) as View;
            if (e is ElementType || e is View || e is Family || e is ProjectInformation || e is MEPSystem) return false;
            if (e.OwnerViewId != ElementId.InvalidElementId) return e.OwnerViewId == viewId;
            if (e is Level) return !(view is ViewPlan);
            if (e is Grid) return true;
            if (view != null && view.hidden.Contains(e.Id.IntegerValue)) return false;
            var bb = e.get_BoundingBox(null);
            if (bb == null) return false;
            if (view is ViewPlan plan && plan.GenLevel != null)
                return bb.Max.Z >= plan.GenLevel.Elevation - 1e-6 && bb.Min.Z <= plan.TopOfRange + 1e-6;
            if (view is View3D v3 && v3.sectionBox is BoundingBoxXYZ box)
            {
                var inv = box.Transform.Inverse;
                var pts = (from x in new[] { bb.Min.X, bb.Max.X } from y in new[] { bb.Min.Y, bb.Max.Y } from z in new[] { bb.Min.Z, bb.Max.Z } select inv.OfPoint(new XYZ(x, y, z))).ToList();
                return pts.Max(p => p.X) >= box.Min.X - 1e-6 && pts.Min(p => p.X) <= box.Max.X + 1e-6 && pts.Max(p => p.Y) >= box.Min.Y - 1e-6 && pts.Min(p => p.Y) <= box.Max.Y + 1e-6
                    && pts.Max(p => p.Z) >= box.Min.Z - 1e-6 && pts.Min(p => p.Z) <= box.Max.Z + 1e-6;
            }
            return true;
        }
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { this.type = type; }
        /// <summary>
        /// Any type is accepted here; Revit throws ArgumentException for API-only classes that have
        /// no native counterpart, such as Room, and asks for a base class such as SpatialElement.
        /// </summary>
        protected override bool Test(Element e) => type.IsInstanceOfType(e);
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        readonly ElementId cat;
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category), false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) : this(new ElementId(category), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { cat = categoryId; }
        protected override bool Test(Element e) => e.Category?.Id == cat;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        readonly HashSet<int> cats;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) : base(inverted) { cats = new HashSet<int>(categories.Select(c => (int)c)); }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) : base(inverted) { cats = new HashSet<int>(categoryIds.Select(c => c.IntegerValue)); }
        protected override bool Test(Element e) => e.Category != null && cats.Contains(e.Category.Id.IntegerValue);
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        protected override bool Test(Element e) => e is ElementType;
    }

    public class ElementOwnerViewFilter : ElementQuickFilter
    {
        readonly ElementId view;
        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) : base(inverted) { view = viewId; }
        protected override bool Test(Element e) => e.OwnerViewId == view;
    }

    public class ExclusionFilter : ElementQuickFilter
    {
        readonly HashSet<ElementId> ids;
        public ExclusionFilter(ICollection<ElementId> ids) : base(false) { this.ids = new HashSet<ElementId>(ids); }
        protected override bool Test(Element e) => !ids.Contains(e.Id);
    }

    internal class ElementIdSetFilter : ElementFilter
    {
        readonly HashSet<ElementId> ids;
        internal ElementIdSetFilter(ICollection<ElementId> ids) { this.ids = new HashSet<ElementId>(ids); }
        protected override bool Test(Element e) => ids.Contains(e.Id);
    }

    public class FamilyInstanceFilter : ElementSlowFilter
    {
        readonly ElementId symbol;
        /// <summary>
        /// doc is not used and the id is not checked; Revit requires the id to be a family symbol
        /// in that document and throws otherwise.
        /// </summary>
        public FamilyInstanceFilter(Document doc, ElementId familySymbolId) : base(false) { symbol = familySymbolId; }
        protected override bool Test(Element e) => e is FamilyInstance && e.GetTypeId() == symbol;
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(new List<ElementFilter> { a, b }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        protected override bool Test(Element e) => filters.Any(f => f.PassesElement(e));
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(new List<ElementFilter> { a, b }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        protected override bool Test(Element e) => filters.All(f => f.PassesElement(e));
    }

    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected readonly List<ElementFilter> filters;
        protected ElementLogicalFilter(IList<ElementFilter> filters) { this.filters = filters.ToList(); }
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        readonly Outline outline; readonly double tol;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; tol = tolerance; }
        protected override bool Test(Element e) { var b = e.get_BoundingBox(null); return b != null && outline.Intersects(new Outline(b.Min, b.Max), tol); }
    }

    public class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        readonly Outline outline; readonly double tol;
        public BoundingBoxIsInsideFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIsInsideFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; tol = tolerance; }
        protected override bool Test(Element e) { var b = e.get_BoundingBox(null); return b != null && outline.Contains(b.Min, tol) && outline.Contains(b.Max, tol); }
    }

    public class BoundingBoxContainsPointFilter : ElementQuickFilter
    {
        readonly XYZ point; readonly double tol;
        public BoundingBoxContainsPointFilter(XYZ point) : this(point, 0, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, bool inverted) : this(point, 0, inverted) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance) : this(point, tolerance, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance, bool inverted) : base(inverted) { this.point = point; tol = tolerance; }
        protected override bool Test(Element e) { var b = e.get_BoundingBox(null); return b != null && new Outline(b.Min, b.Max).Contains(point, tol); }
    }

    public class ElementIntersectsElementFilter : ElementSlowFilter
    {
        readonly Element other;
        public ElementIntersectsElementFilter(Element element) : this(element, false) { }
        public ElementIntersectsElementFilter(Element element, bool inverted) : base(inverted) { other = element; }
        protected override bool Test(Element e) => e.Id != other.Id && Solids.Intersects(Solids.PlacedSolidOf(e), Solids.SolidOf(other));
    }

    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { this.solid = solid; }
        protected override bool Test(Element e) => Solids.Intersects(Solids.PlacedSolidOf(e), solid);
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        readonly IList<FilterRule> rules;
        public ElementParameterFilter(FilterRule rule) : this(new List<FilterRule> { rule }, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { this.rules = rules; }
        protected override bool Test(Element e) => rules.All(r => r.Passes(e));
    }

    public abstract class FilterRule
    {
        internal abstract bool Passes(Element e);
    }
}

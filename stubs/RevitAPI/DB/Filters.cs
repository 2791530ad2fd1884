// Revit's stand-in: FilteredElementCollector and the element filters of Autodesk.Revit.DB; they really filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class ElementFilter : IDisposable
    {
        public bool Inverted { get; protected set; }
        public bool PassesFilter(Element element) => passes(element) != Inverted;
        public bool PassesFilter(Document document, ElementId id) => PassesFilter(document.GetElement(id));
        internal abstract bool passes(Element e);
        public void Dispose() { }
    }
    public abstract partial class ElementQuickFilter : ElementFilter { }
    public abstract partial class ElementSlowFilter : ElementFilter { }

    public partial class ElementCategoryFilter : ElementQuickFilter
    {
        private readonly long m_id;
        public ElementCategoryFilter(BuiltInCategory category) : this(category, false) { }
        public ElementCategoryFilter(BuiltInCategory category, bool inverted) { m_id = (long)category; Inverted = inverted; }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) { m_id = categoryId.Value; Inverted = inverted; }
        internal override bool passes(Element e) => e.Category?.Id.Value == m_id;
    }
    public partial class ElementMulticategoryFilter : ElementQuickFilter
    {
        private readonly HashSet<long> m_ids;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) : this(categories, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories, bool inverted) { m_ids = new HashSet<long>(categories.Select(c => (long)c)); Inverted = inverted; }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds) : this(categoryIds, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds, bool inverted) { m_ids = new HashSet<long>(categoryIds.Select(c => c.Value)); Inverted = inverted; }
        internal override bool passes(Element e) => e.Category != null && m_ids.Contains(e.Category.Id.Value);
    }
    public partial class ElementClassFilter : ElementQuickFilter
    {
        private readonly Type m_type;
        public ElementClassFilter(Type type) : this(type, false) { }
        /// <summary>
        /// This stub takes any Type. Revit throws an ArgumentException for element classes its
        /// native filtering cannot handle, such as Room, and those must be found by category
        /// instead.
        /// </summary>
        public ElementClassFilter(Type type, bool inverted) { m_type = type; Inverted = inverted; }
        internal override bool passes(Element e) => m_type.IsInstanceOfType(e);
    }
    public partial class ElementMulticlassFilter : ElementQuickFilter
    {
        private readonly List<Type> m_types;
        public ElementMulticlassFilter(IList<Type> types) : this(types, false) { }
        public ElementMulticlassFilter(IList<Type> types, bool inverted) { m_types = types.ToList(); Inverted = inverted; }
        internal override bool passes(Element e) => m_types.Any(t => t.IsInstanceOfType(e));
    }
    public partial class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : this(false) { }
        public ElementIsElementTypeFilter(bool inverted) { Inverted = inverted; }
        internal override bool passes(Element e) => e is ElementType;
    }
    public partial class ElementLevelFilter : ElementQuickFilter
    {
        private readonly ElementId m_level;
        public ElementLevelFilter(ElementId levelId) : this(levelId, false) { }
        public ElementLevelFilter(ElementId levelId, bool inverted) { m_level = levelId; Inverted = inverted; }
        internal override bool passes(Element e) => e.LevelId == m_level;
    }
    public partial class ElementOwnerViewFilter : ElementQuickFilter
    {
        private readonly ElementId m_view;
        public ElementOwnerViewFilter(ElementId viewId) : this(viewId, false) { }
        public ElementOwnerViewFilter(ElementId viewId, bool inverted) { m_view = viewId; Inverted = inverted; }
        internal override bool passes(Element e) => e.OwnerViewId == m_view;
    }
    public partial class ExclusionFilter : ElementQuickFilter
    {
        private readonly HashSet<long> m_ids;
        public ExclusionFilter(ICollection<ElementId> ids) { m_ids = new HashSet<long>(ids.Select(i => i.Value)); }
        internal override bool passes(Element e) => !m_ids.Contains(e.Id.Value);
    }
    public partial class FamilySymbolFilter : ElementQuickFilter
    {
        private readonly ElementId m_family;
        public FamilySymbolFilter(ElementId familyId) { m_family = familyId; }
        internal override bool passes(Element e) => e is FamilySymbol s && s.Family?.Id == m_family;
    }
    public partial class FamilyInstanceFilter : ElementQuickFilter
    {
        private readonly ElementId m_symbol;
        /// <summary>
        /// This stub ignores the document argument and passes an element only when it is a
        /// FamilyInstance whose type id equals the given symbol id. Revit's filter is built against
        /// the given document.
        /// </summary>
        public FamilyInstanceFilter(Document document, ElementId familySymbolId) { m_symbol = familySymbolId; }
        internal override bool passes(Element e) => e is FamilyInstance && e.GetTypeId() == m_symbol;
    }
    public partial class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        private readonly Outline m_outline; private readonly double m_tolerance;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) { m_outline = outline; m_tolerance = tolerance; Inverted = inverted; }
        internal override bool passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && m_outline.Intersects(new Outline(b.Min, b.Max), m_tolerance);
        }
    }
    public partial class BoundingBoxIsInsideFilter : ElementQuickFilter
    {
        private readonly Outline m_outline; private readonly double m_tolerance;
        public BoundingBoxIsInsideFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIsInsideFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIsInsideFilter(Outline outline, double tolerance, bool inverted) { m_outline = outline; m_tolerance = tolerance; Inverted = inverted; }
        internal override bool passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && m_outline.Contains(b.Min, m_tolerance) && m_outline.Contains(b.Max, m_tolerance);
        }
    }
    public partial class BoundingBoxContainsPointFilter : ElementQuickFilter
    {
        private readonly XYZ m_point; private readonly double m_tolerance;
        public BoundingBoxContainsPointFilter(XYZ point) : this(point, 0, false) { }
        public BoundingBoxContainsPointFilter(XYZ point, double tolerance, bool inverted) { m_point = point; m_tolerance = tolerance; Inverted = inverted; }
        internal override bool passes(Element e)
        {
            BoundingBoxXYZ b = e.get_BoundingBox(null);
            return b != null && new Outline(b.Min, b.Max).Contains(m_point, m_tolerance);
        }
    }
    public partial class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(new List<ElementFilter> { a, b }) { }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool passes(Element e) => m_filters.Any(f => f.PassesFilter(e));
    }
    public partial class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(new List<ElementFilter> { a, b }) { }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        internal override bool passes(Element e) => m_filters.All(f => f.PassesFilter(e));
    }
    public abstract partial class ElementLogicalFilter : ElementFilter
    {
        internal readonly List<ElementFilter> m_filters;
        protected ElementLogicalFilter(IList<ElementFilter> filters) { m_filters = filters.ToList(); }
        public IList<ElementFilter> GetFilters() => m_filters.ToList();
    }

    public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private IEnumerable<Element> m_query;
        private readonly Document m_doc;
        public FilteredElementCollector(Document document)
        {
            m_doc = document;
            // Elements can be read from this collector even when no filter has been applied. Revit
            // throws an InvalidOperationException when a collector with no filter is iterated or
            // its elements are extracted.
            m_query = document.m_elements.Values;
        }
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            m_doc = document;
            View view = document.GetElement(viewId) as View ?? throw new Exceptions.ArgumentException("viewId is not a view.");
            // Elements visible in the view: not types, its own elements and the model elements it shows, not hidden there.
            m_query = document.m_elements.Values.Where(e => !(e is ElementType) && !(e is View) && !(e is Family)
                && (e.OwnerViewId == viewId || e.OwnerViewId == ElementId.InvalidElementId && shows(view, e))
                && !view.m_hidden.Contains(e.Id.Value) && (e.Category == null || !view.HiddenCategories.Contains(e.Category.Id.Value)));
        }
        // A drafting view or a sheet shows no model elements; a plan those of its level or within its view range; other views all.
        private static bool shows(View view, Element e)
        {
            if (view is ViewDrafting || view is ViewSheet) return false;
            if (!(view is ViewPlan plan) || e.LevelId == plan.LevelId) return true;
            PlanViewRange range = plan.GetViewRange();
            double elevation = plan.GenLevel?.Elevation ?? 0;
            BoundingBoxXYZ box = e.get_BoundingBox(null);
            return box != null && box.Max.Z >= elevation + range.GetOffset(PlanViewPlane.BottomClipPlane) && box.Min.Z <= elevation + range.GetOffset(PlanViewPlane.TopClipPlane);
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> ids)
        {
            m_doc = document;
            List<ElementId> list = ids.ToList();
            m_query = list.Select(document.GetElement).Where(e => e != null);
        }
        private FilteredElementCollector where(Func<Element, bool> test) { IEnumerable<Element> q = m_query; m_query = q.Where(test).ToList(); return this; }
        /// <summary>
        /// Any Type is accepted here and tested with IsInstanceOfType. Revit rejects element
        /// classes such as Room with an ArgumentException.
        /// </summary>
        public FilteredElementCollector OfClass(Type type) => where(e => type.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => where(e => e.Category?.Id.Value == (long)category);
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => where(e => e.Category?.Id.Value == categoryId.Value);
        public FilteredElementCollector WhereElementIsNotElementType() => where(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsElementType() => where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsViewIndependent() => where(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter filter) => where(filter.PassesFilter);
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { HashSet<long> s = new HashSet<long>(ids.Select(i => i.Value)); return where(e => !s.Contains(e.Id.Value)); }
        public FilteredElementCollector IntersectWith(FilteredElementCollector other) { HashSet<long> s = new HashSet<long>(other.Select(e => e.Id.Value)); return where(e => s.Contains(e.Id.Value)); }
        public FilteredElementCollector UnionWith(FilteredElementCollector other) { m_query = m_query.Union(other).ToList(); return this; }
        public IList<Element> ToElements() => m_query.ToList();
        public ICollection<ElementId> ToElementIds() => m_query.Select(e => e.Id).ToList();
        public Element FirstElement() => m_query.FirstOrDefault();
        public ElementId FirstElementId() => m_query.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public int GetElementCount() => m_query.Count();
        public IEnumerator<Element> GetEnumerator() => m_query.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(m_query.ToList());
        public void Dispose() { }
    }

    public partial class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> m_items; private int m_index = -1;
        internal FilteredElementIterator(List<Element> items) { m_items = items; }
        public Element Current => m_items[m_index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_items.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { }
    }
}

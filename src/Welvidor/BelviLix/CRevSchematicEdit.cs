using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Edits of a schematic view that keep it joined: the lines of the view that end at a moved
    /// symbol follow it, a split line's parts keep its values and link, and matched symbols take a
    /// symbol's type and values but keep their own links.
    /// </summary>
    public static class CRevSchematicEdit
    {
        /// <summary>
        /// Moves the elements by the vector; each other line of the view that ends at a moved
        /// element (in its box) is stretched with that end, or moved when both its ends are.
        /// </summary>
        public static void move(View view, ICollection<Element> elements, XYZ vector)
        {
            List<BoundingBoxXYZ> boxes = elements.Select(e => e.get_BoundingBox(view)).Where(b => b != null).ToList();
            HashSet<ElementId> moved = new HashSet<ElementId>(elements.Select(e => e.Id));
            foreach (Element line in new FilteredElementCollector(view.Document, view.Id).WhereElementIsNotElementType().Where(e => !moved.Contains(e.Id) && isViewLine(e)).ToList())
            {
                Line curve = (Line)((LocationCurve)line.Location).Curve;
                XYZ[] ends = { curve.GetEndPoint(0), curve.GetEndPoint(1) };
                bool[] follows = ends.Select(p => boxes.Any(b => inPlan(b, p))).ToArray();
                if (follows.Any(f => f))
                {
                    ((LocationCurve)line.Location).Curve = Line.CreateBound(follows[0] ? ends[0] + vector : ends[0], follows[1] ? ends[1] + vector : ends[1]);
                }
            }
            foreach (Element element in elements)
            {
                element.Location?.Move(vector);
            }
        }

        /// <summary>
        /// Lines each element up with the reference, in its row or its column, whichever needs the
        /// shorter move; the lines joined to it follow.
        /// </summary>
        public static void align(View view, Element reference, IEnumerable<Element> elements)
        {
            XYZ target = pointOf(reference);
            foreach (Element element in elements.Where(e => e.Id != reference.Id))
            {
                XYZ d = target - pointOf(element);
                move(view, new List<Element> { element }, Math.Abs(d.X) <= Math.Abs(d.Y) ? new XYZ(d.X, 0, 0) : new XYZ(0, d.Y, 0));
            }
        }

        /// <summary>
        /// Splits a line of a view (a detail line or a line-based detail component) at the point of
        /// it nearest the given one: the line keeps the first part, a copy of it, with its values and
        /// link, takes the rest. The copy, or null when the point is at an end.
        /// </summary>
        public static Element split(Element line, XYZ point)
        {
            Document document = line.Document;
            Line curve = (Line)((LocationCurve)line.Location).Curve;
            XYZ at = curve.Project(point).XYZPoint;
            XYZ start = curve.GetEndPoint(0), end = curve.GetEndPoint(1);
            if (at.DistanceTo(start) < document.Application.ShortCurveTolerance || at.DistanceTo(end) < document.Application.ShortCurveTolerance)
            {
                return null;
            }
            View view = (View)document.GetElement(line.OwnerViewId);
            Element rest = document.GetElement(ElementTransformUtils.CopyElements(view, new List<ElementId> { line.Id }, view, null, null).First());
            ((LocationCurve)line.Location).Curve = Line.CreateBound(start, at);
            ((LocationCurve)rest.Location).Curve = Line.CreateBound(at, end);
            return rest;
        }

        /// <summary>
        /// Whether the element is a line a view holds: a detail line or a line-based detail
        /// component.
        /// </summary>
        public static bool isViewLine(Element element)
        {
            return element.ViewSpecific && (element is DetailCurve || element is FamilyInstance) && (element.Location as LocationCurve)?.Curve is Line;
        }

        /// <summary>
        /// Whether the element is one the view holds with a place: a symbol, a line, a text.
        /// </summary>
        public static bool isOfView(View view, Element element)
        {
            return element.OwnerViewId == view.Id && element.Location != null;
        }

        /// <summary>
        /// Gives the target the source's type, when both are family instances of one category, and
        /// the values of its instance parameters, except its link.
        /// </summary>
        public static void matchProperties(Element source, Element target)
        {
            if (source is FamilyInstance && target is FamilyInstance && source.GetTypeId() != target.GetTypeId() && source.Category?.Id == target.Category?.Id)
            {
                target.ChangeTypeId(source.GetTypeId());
            }
            string link = CParamDefs.name(CSharedParamId.SchematicLinkParamId);
            foreach (Parameter from in source.Parameters.Cast<Parameter>().Where(p => !p.IsReadOnly && p.Definition.Name != link).ToList())
            {
                Parameter to = target.LookupParameter(from.Definition.Name);
                if (to != null && to.StorageType == from.StorageType)
                {
                    CRevSchematicDiagram.set(to, from);
                }
            }
        }

        private static bool inPlan(BoundingBoxXYZ box, XYZ point)
        {
            return point.X >= box.Min.X && point.X <= box.Max.X && point.Y >= box.Min.Y && point.Y <= box.Max.Y;
        }

        private static XYZ pointOf(Element element)
        {
            return element.Location is LocationPoint lp ? lp.Point : ((LocationCurve)element.Location).Curve.Evaluate(0.5, true);
        }
    }
}

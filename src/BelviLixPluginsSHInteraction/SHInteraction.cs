using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BelviLixPluginsSHCommonData;

namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// The support and hanger tools' view of a document. A support's member (its crossed steel)
    /// runs through the support's point along the family's hand orientation, its parameter Length
    /// long and centred there; it carries the pipes, ducts, cable trays and conduits that cross
    /// the support's vertical plane (normal to the member) within the member's length, with their
    /// axis above the member by no more than their own size, so resting on it.
    /// </summary>
    public class SHInteraction
    {
        public SHInteraction(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// The support of the unique id with the MEP elements it carries, the nearest to its point
        /// (its reference) first.
        /// </summary>
        public SHInstance GetSHInstance(string uniqueId)
        {
            FamilyInstance support = (FamilyInstance)Document.GetElement(uniqueId);
            List<MEPCurve> carried = new FilteredElementCollector(Document).OfClass(typeof(MEPCurve)).Cast<MEPCurve>()
                .Where(c => Carries(support, c, out _, out _))
                .OrderBy(c => { Carries(support, c, out double offset, out _); return Math.Abs(offset); }).ToList();
            SHInstance sh = new SHInstance(support, carried.Select(c => c.UniqueId).ToList());
            sh.InstanceData.getRelationshipWithMep().AddRange(carried.Select(c => new SHRelationShipWithMEP(c.Id)));
            return sh;
        }

        /// <summary>
        /// The text of the element's parameter (the instance's, else its type's), as a text or as
        /// the value shown.
        /// </summary>
        public void GetParameterValue(string instanceId, string name, ref string value)
        {
            Element element = Document.GetElement(instanceId);
            Parameter p = element?.LookupParameter(name) ?? (element == null ? null : Document.GetElement(element.GetTypeId()))?.LookupParameter(name);
            value = p == null ? null : p.StorageType == StorageType.String ? p.AsString() : p.AsValueString();
        }

        /// <summary>
        /// The location lines of the MEP elements the support carries, its reference first.
        /// </summary>
        public MEPDataList getMepDatasBySH(SHInstance sh)
        {
            MEPDataList datas = new MEPDataList();
            if (sh == null)
            {
                return datas;
            }
            foreach (Element element in sh.InstanceData.getRelationshipWithMep().Select(r => Document.GetElement(r.NotifyID())).Where(e => e != null))
            {
                datas.Add(new MEPModelData(Module1.GetLocationLine(element), element.UniqueId));
            }
            return datas;
        }

        /// <summary>
        /// Whether the support carries the curve; where it crosses, as the offset from the
        /// support's point along its member and as the distance from the curve's start (feet).
        /// </summary>
        public static bool Carries(FamilyInstance support, MEPCurve curve, out double memberOffset, out double alongCurve)
        {
            memberOffset = alongCurve = 0;
            if (!(support.Location is LocationPoint point) || !((curve.Location as LocationCurve)?.Curve is Line line))
            {
                return false;
            }
            XYZ normal = support.FacingOrientation;
            double cosine = line.Direction.DotProduct(normal);
            if (Math.Abs(cosine) < 1e-9)
            {
                return false;
            }
            alongCurve = point.Point.Subtract(line.GetEndPoint(0)).DotProduct(normal) / cosine;
            XYZ crossing = line.GetEndPoint(0).Add(line.Direction.Multiply(alongCurve));
            memberOffset = crossing.Subtract(point.Point).DotProduct(support.HandOrientation);
            double height = crossing.Z - point.Point.Z;
            double length = (support.LookupParameter("Length") ?? support.Symbol?.LookupParameter("Length"))?.AsDouble() ?? 0;
            double size = curve.Diameter > 0 ? curve.Diameter : curve.Height;
            return alongCurve >= 0 && alongCurve <= line.Length && Math.Abs(memberOffset) <= length / 2 && height >= 0 && height <= size;
        }
    }
}

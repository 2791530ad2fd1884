using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BelviLixPluginsSHCommonData;

namespace BelviLixPluginsSHBusinessLogic
{
    /// <summary>
    /// Placing supports.
    /// </summary>
    public static class SHInstallLogic
    {
        /// <summary>
        /// A clamp has neither suspended nor crossed steel.
        /// </summary>
        public static bool JudgeSHInstanceIsClamp(SHFamilyProperty shFm)
        {
            return isNone(shFm.SuspendSteel) && isNone(shFm.CrossedSteel);
        }

        /// <summary>
        /// Places count copies of the support in a row along its reference MEP curve, each the
        /// offset (feet) further on, in one transaction. A copy that would pass the curve's end
        /// is not placed, unless across fittings: then the row goes on through the fitting joined
        /// there into the curve beyond it (straight on where the fitting has several ways),
        /// measured along the curves, and a copy on a curve that turns in plan is turned with it.
        /// </summary>
        public static List<ElementId> ArraySH(SHInstance sh, int count, double offset, bool acrossFittings)
        {
            FamilyInstance support = sh.Instance;
            Document doc = support.Document;
            List<ElementId> copies = new List<ElementId>();
            ElementId referenceId = sh.InstanceData.getRelationshipWithMep().FirstOrDefault()?.NotifyID();
            if (!(doc.GetElement(referenceId) is MEPCurve curve))
            {
                return copies;
            }
            Line line = (Line)((LocationCurve)curve.Location).Curve;
            XYZ start = line.GetEndPoint(0), direction = line.Direction, firstDirection = line.Direction;
            double length = line.Length;
            XYZ point = ((LocationPoint)support.Location).Point;
            double along = point.Subtract(start).DotProduct(direction);
            XYZ origin = start.Add(direction.Multiply(along));
            using (Transaction t = new Transaction(doc, "Array Supports"))
            {
                t.Start();
                for (int i = 0; i < count; i++)
                {
                    double rest = offset;
                    while (along + rest > length + 1e-9)
                    {
                        rest -= length - along;
                        along = 0;
                        if (!acrossFittings || !nextCurve(ref curve, ref start, ref direction, ref length))
                        {
                            t.Commit();
                            return copies;
                        }
                    }
                    along += rest;
                    XYZ place = start.Add(direction.Multiply(along));
                    ElementId copy = ElementTransformUtils.CopyElements(doc, new List<ElementId> { support.Id }, place.Subtract(origin)).First();
                    double angle = Math.Atan2(direction.Y, direction.X) - Math.Atan2(firstDirection.Y, firstDirection.X);
                    if (Math.Abs(angle) > 1e-9 && new XYZ(direction.X, direction.Y, 0).GetLength() > 1e-9)
                    {
                        doc.GetElement(copy).Location.Rotate(Line.CreateUnbound(place, XYZ.BasisZ), angle);
                    }
                    copies.Add(copy);
                }
                t.Commit();
            }
            return copies;
        }

        /// <summary>
        /// The curve joined, directly or through a fitting, at the end the row leaves the curve by,
        /// entered from its end there.
        /// </summary>
        private static bool nextCurve(ref MEPCurve curve, ref XYZ start, ref XYZ direction, ref double length)
        {
            XYZ end = start.Add(direction.Multiply(length));
            ElementId current = curve.Id;
            Connector exit = curve.ConnectorManager.Connectors.Cast<Connector>().OrderBy(c => c.Origin.DistanceTo(end)).First();
            Connector joined = exit.AllRefs.Cast<Connector>().FirstOrDefault(c => c.Owner.Id != current);
            if (joined?.Owner is FamilyInstance fitting && fitting.MEPModel != null)
            {
                XYZ way = direction;
                Connector further = fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().Where(c => c != joined)
                    .OrderByDescending(c => c.CoordinateSystem.BasisZ.DotProduct(way)).FirstOrDefault();
                joined = further?.AllRefs.Cast<Connector>().FirstOrDefault(c => c.Owner.Id != fitting.Id);
            }
            if (!((joined?.Owner as MEPCurve)?.Location is LocationCurve next) || !(next.Curve is Line line))
            {
                return false;
            }
            curve = (MEPCurve)joined.Owner;
            bool fromStart = line.GetEndPoint(0).DistanceTo(joined.Origin) <= line.GetEndPoint(1).DistanceTo(joined.Origin);
            start = line.GetEndPoint(fromStart ? 0 : 1);
            direction = fromStart ? line.Direction : line.Direction.Negate();
            length = line.Length;
            return true;
        }

        private static bool isNone(string steel)
        {
            return string.IsNullOrEmpty(steel) || steel == "None";
        }
    }
}

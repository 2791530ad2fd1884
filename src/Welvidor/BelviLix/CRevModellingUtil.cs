using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Welvidor.BelviLix.Features.Common;
using Welvidor.RevitAPI.Element;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers that the modelling commands share.
    /// </summary>
    public static class CRevModellingUtil
    {
        /// <summary>
        /// The selected elements that pass the test; when none is selected, those the user picks.
        /// </summary>
        public static List<Autodesk.Revit.DB.Element> selectedOrPicked(UIDocument uiDocument, Func<Autodesk.Revit.DB.Element, bool> test, string prompt)
        {
            List<Autodesk.Revit.DB.Element> elements = uiDocument.Selection.GetElementIds().Select(uiDocument.Document.GetElement).Where(test).ToList();
            if (elements.Count == 0)
            {
                elements = uiDocument.Selection.PickObjects(ObjectType.Element, new ElementPredicateFilter(test), prompt).Select(uiDocument.Document.GetElement).ToList();
            }
            return elements;
        }

        /// <summary>
        /// Moves what is joined to the connector over to the other connector.
        /// </summary>
        public static void reconnect(Connector from, Connector to)
        {
            foreach (Connector other in from.AllRefs.Cast<Connector>().ToList())
            {
                from.DisconnectFrom(other);
                to.ConnectTo(other);
            }
        }

        /// <summary>
        /// Moves the taps on the curve's connectors that the other curve holds over to it: a curve
        /// connector stays on its curve, so each such tap is made anew on the other curve. A tap
        /// whose branch is open is made on a short stub of the other curve's kind at its branch
        /// connector, which goes again, leaving the new tap's branch open.
        /// </summary>
        public static void reconnectTaps(MEPCurve from, MEPCurve to)
        {
            Curve line = ((LocationCurve)to.Location).Curve;
            foreach (Connector tap in from.ConnectorManager.Connectors.Cast<Connector>().Where(c => c.ConnectorType == ConnectorType.Curve && line.Distance(c.Origin) < 1e-6).SelectMany(c => c.AllRefs.Cast<Connector>()).ToList())
            {
                Connector open = CRevElement.connectors(tap.Owner).First(c => c != tap);
                Connector branch = open.AllRefs.Cast<Connector>().FirstOrDefault();
                MEPCurve stub = branch == null ? segment(to, open.Origin, open.Origin.Add(open.CoordinateSystem.BasisZ)) : null;
                if (stub != null)
                {
                    // The stub has the branch's size, which the new tap takes.
                    sizeLike(stub, open);
                    branch = stub.ConnectorManager.Lookup(0);
                }
                from.Document.Delete(tap.Owner.Id);
                from.Document.Create.NewTakeoffFitting(branch, to);
                if (stub != null)
                {
                    from.Document.Delete(stub.Id);
                }
            }
        }

        /// <summary>
        /// Gives the curve the connector's size: its diameter, or its width and height.
        /// </summary>
        public static void sizeLike(MEPCurve curve, Connector connector)
        {
            if (connector.Shape == ConnectorProfileType.Round)
            {
                curve.get_Parameter(curve is Autodesk.Revit.DB.Plumbing.Pipe ? BuiltInParameter.RBS_PIPE_DIAMETER_PARAM : BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)?.Set(connector.Radius * 2);
            }
            else
            {
                curve.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM)?.Set(connector.Width);
                curve.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)?.Set(connector.Height);
            }
        }

        /// <summary>
        /// Whether the element is a fitting of the given part type, an elbow or a tee.
        /// </summary>
        public static bool isFitting(Autodesk.Revit.DB.Element element, PartType partType)
        {
            return (element as FamilyInstance)?.MEPModel is MechanicalFitting fitting && fitting.PartType == partType;
        }

        /// <summary>
        /// A segment of the kind, type, system, level and size of the one given, between the points.
        /// </summary>
        public static MEPCurve segment(MEPCurve like, XYZ start, XYZ end)
        {
            Document document = like.Document;
            ElementId typeId = like.GetTypeId();
            MEPCurve curve = like is Autodesk.Revit.DB.Mechanical.Duct
                ? Autodesk.Revit.DB.Mechanical.Duct.Create(document, like.get_Parameter(BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId, typeId, like.LevelId, start, end)
                : like is Autodesk.Revit.DB.Plumbing.Pipe
                ? Autodesk.Revit.DB.Plumbing.Pipe.Create(document, like.get_Parameter(BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM)?.AsElementId() ?? ElementId.InvalidElementId, typeId, like.LevelId, start, end)
                : like is Autodesk.Revit.DB.Electrical.CableTray
                ? Autodesk.Revit.DB.Electrical.CableTray.Create(document, typeId, start, end, like.LevelId)
                : Autodesk.Revit.DB.Electrical.Conduit.Create(document, typeId, start, end, like.LevelId);
            foreach (BuiltInParameter size in new[] { BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, BuiltInParameter.RBS_CURVE_WIDTH_PARAM,
                BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM })
            {
                Parameter own = like.get_Parameter(size);
                if (own != null)
                {
                    curve.get_Parameter(size)?.Set(own.AsDouble());
                }
            }
            return curve;
        }

        /// <summary>
        /// Places the first type of the family on the duct or pipe the user picks, where it is picked,
        /// on the segment's level.
        /// </summary>
        public static FamilyInstance placeOnCurve(UIDocument uiDocument, string familyName, string transactionName)
        {
            Document document = uiDocument.Document;
            Reference reference = uiDocument.Selection.PickObject(ObjectType.Element, new ElementPredicateFilter(e => e is Autodesk.Revit.DB.Mechanical.Duct || e is Autodesk.Revit.DB.Plumbing.Pipe),
                CRevString.localStr(74530, "Select the point on a duct or pipe where to add it"));
            MEPCurve curve = (MEPCurve)document.GetElement(reference);
            XYZ point = ((LocationCurve)curve.Location).Curve.Project(reference.GlobalPoint).XYZPoint;
            using (Transaction transaction = new Transaction(document, transactionName))
            {
                transaction.Start();
                FamilySymbol symbol = family(document, familyName).Symbols()[0];
                symbol.Activate();
                FamilyInstance instance = document.Create.NewFamilyInstance(point, symbol, curve.ReferenceLevel, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                transaction.Commit();
                return instance;
            }
        }

        /// <summary>
        /// The family of the name, loaded from Families/&lt;name&gt;.rfa beside the add-in when the
        /// project has none, in the transaction open on the document.
        /// </summary>
        public static Family family(Document document, string familyName)
        {
            Family family = ElementIter.Family(document, familyName);
            if (family == null)
            {
                document.LoadFamily(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(CRevModellingUtil).Assembly.CodeBase).LocalPath), "Families", familyName + ".rfa"), out family);
            }
            return family;
        }
    }
}

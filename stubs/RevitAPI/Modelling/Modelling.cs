// Revit's stand-in: what the modelling commands call of Autodesk.Revit.DB and Autodesk.Revit.Creation: flex
// pipes, fittings inserted between connectors (the type the curve type's routing preferences give, else the
// first loaded fitting type of the part type; the stand-in's fitting keeps no length, so the curves are not
// trimmed), what a new family instance gets from its type, and copying elements with their joints.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Plumbing
{
    public partial class FlexPipeType : MEPCurveType { }
    public partial class FlexPipe
    {
        /// <summary>A flex pipe through the points, of the type's size: the stand-in keeps its first and last point as its line.</summary>
        public static FlexPipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, IList<XYZ> points)
        {
            return MEPCurveFactory.create(new FlexPipe(), document, systemTypeId, pipeTypeId, levelId, points[0], points[points.Count - 1], "Flex Pipe");
        }
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public partial class CableTray
    {
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
            => MEPCurveFactory.create(new CableTray(), document, null, cableTrayType, levelId, startPoint, endPoint, "Cable Tray");
    }
}

namespace Autodesk.Revit.DB
{
    public static partial class ElementTransformUtils
    {
        /// <summary>Copies the elements moved by the translation; joints among them are copied too. The copies' ids.</summary>
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementIds, XYZ translation)
        {
            document.checkModifiable();
            Dictionary<Connector, Connector> copies = new Dictionary<Connector, Connector>();
            List<ElementId> ids = new List<ElementId>();
            foreach (Element e in elementIds.Select(document.GetElement).ToList())
            {
                Element copy = (Element)System.Activator.CreateInstance(e.GetType(), true);
                copy.m_category = e.m_category; copy.m_typeId = e.m_typeId; copy.LevelId = e.LevelId; copy.OwnerViewId = e.OwnerViewId;
                copy.m_props = new Dictionary<string, object>(e.m_props);
                foreach (Parameter p in e.m_params) copy.AddParameter(p.Definition.Name, p.StorageType, p.m_value, p.GUID, ((InternalDefinition)p.Definition).BuiltInParameter);
                copy.Location = e.Location?.clone();
                copy.Location?.moveBy(translation);
                if (e is FamilyInstance fi && fi.m_connectors != null)
                {
                    FamilyInstance ci = (FamilyInstance)copy;
                    ci.m_connectors = new ConnectorManager(ci);
                    foreach (Connector c in fi.m_connectors.m_items) Fittings.copy(c, ci.m_connectors.add(), c.Origin.Add(translation), c.m_direction);
                }
                document.addElement(copy, e.Name);
                (copy as MEPCurve)?.placeEndConnectors();
                List<Connector> from = ModelFile.connectorsOf(e).ToList(), to = ModelFile.connectorsOf(copy).ToList();
                for (int i = 0; i < from.Count; i++) copies[from[i]] = to[i];
                ids.Add(copy.Id);
            }
            foreach (var kv in copies)
                foreach (Connector other in kv.Key.m_links)
                    if (copies.TryGetValue(other, out Connector c) && !kv.Value.m_links.Contains(c)) { kv.Value.m_links.Add(c); c.m_links.Add(kv.Value); }
            return ids;
        }
    }

    internal static class Fittings
    {
        /// <summary>
        /// What the family gives each new instance of the type: the instance parameters in its props
        /// "instanceParameters" (name and default value pairs; a number is a double parameter, a text a text
        /// one) and the connectors in its props "connectors" (eight numbers each: the offset from the
        /// instance's point, the direction, the radius and the Domain).
        /// </summary>
        internal static void fromType(FamilyInstance instance, FamilySymbol symbol, XYZ location)
        {
            List<object> p = symbol.m_props.TryGetValue("instanceParameters", out object ps) ? (List<object>)ps : new List<object>();
            for (int i = 0; i + 1 < p.Count; i += 2)
                instance.AddParameter((string)p[i], Element.storageOf(p[i + 1]), p[i + 1], default, System.Enum.TryParse((string)p[i], out BuiltInParameter bip) ? bip : BuiltInParameter.INVALID);
            if (!symbol.m_props.TryGetValue("connectors", out object c)) return;
            List<double> v = ((List<object>)c).Select(System.Convert.ToDouble).ToList();
            instance.m_connectors = new ConnectorManager(instance);
            for (int i = 0; i + 7 < v.Count; i += 8)
            {
                Connector connector = instance.m_connectors.add();
                connector.Origin = location.Add(new XYZ(v[i], v[i + 1], v[i + 2]));
                connector.m_direction = new XYZ(v[i + 3], v[i + 4], v[i + 5]);
                connector.Radius = v[i + 6];
                connector.Domain = (Domain)(int)v[i + 7];
            }
        }

        internal static void copy(Connector from, Connector to, XYZ origin, XYZ direction)
        {
            to.Origin = origin; to.m_direction = direction; to.Domain = from.Domain; to.Shape = from.Shape; to.ConnectorType = from.ConnectorType;
            to.Radius = from.Radius; to.Width = from.Width; to.Height = from.Height; to.Flow = from.Flow; to.Direction = from.Direction;
        }

        /// <summary>A fitting of the part type joining the connectors, at their centre; the first fitting type of that part type loaded in the connectors' fitting category.</summary>
        internal static FamilyInstance insert(PartType partType, params Connector[] joined)
        {
            Element owner = joined[0].Owner;
            Document document = owner.Document;
            document.checkModifiable();
            BuiltInCategory category = owner is Mechanical.Duct || owner is Mechanical.FlexDuct ? BuiltInCategory.OST_DuctFitting
                : owner is Electrical.CableTray ? BuiltInCategory.OST_CableTrayFitting : owner is Electrical.Conduit ? BuiltInCategory.OST_ConduitFitting : BuiltInCategory.OST_PipeFitting;
            RoutingPreferenceRuleGroupType group = partType == PartType.Elbow ? RoutingPreferenceRuleGroupType.Elbows : partType == PartType.Tee ? RoutingPreferenceRuleGroupType.Junctions : RoutingPreferenceRuleGroupType.Unions;
            FamilySymbol symbol = document.GetElement((owner as MEPCurve)?.MEPCurveType?.RoutingPreferenceManager.GetMEPPartId(group, null) ?? ElementId.InvalidElementId) as FamilySymbol
                ?? document.m_elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.m_category == category && s.m_props.TryGetValue("partType", out object p) && p.ToString() == partType.ToString())
                ?? throw new Exceptions.InvalidOperationException("No " + partType + " fitting type is loaded in " + Category.Get(category).Name + ".");
            XYZ centre = joined.Aggregate(XYZ.Zero, (s, c) => s.Add(c.Origin)).Divide(joined.Length);
            FamilyInstance fitting = new FamilyInstance { m_typeId = symbol.Id, m_category = category, Location = new LocationPoint(centre), LevelId = owner.LevelId };
            fitting.m_connectors = new ConnectorManager(fitting);
            foreach (Connector c in joined)
            {
                Connector own = fitting.m_connectors.add();
                copy(c, own, c.Origin, c.m_direction.Negate());
                // A segment's connector has the segment's present size.
                if (c.Owner is MEPCurve curve) { own.Radius = curve.Diameter / 2; own.Width = curve.Width; own.Height = curve.Height; }
                own.m_links.Add(c); c.m_links.Add(own);
            }
            document.addElement(fitting, symbol.Name);
            return fitting;
        }
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Document
    {
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => Fittings.insert(PartType.Union, connector1, connector2);
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => Fittings.insert(PartType.Elbow, connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => Fittings.insert(PartType.Tee, connector1, connector2, connector3);
    }
}

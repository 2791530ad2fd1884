// Revit's stand-in: reads and writes the plain JSON model file (format in the README). Not part of Revit's API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Revit.DB
{
    public static partial class ModelFile
    {
        /// <summary>One answer of the queue of picks: elements, a point or a box, as a user would pick them.</summary>
        public partial class Pick
        {
            public List<ElementId> Elements = new List<ElementId>();
            public XYZ Point;
            public XYZ[] Box;
        }

        private static readonly Type[] sm_types = typeof(Element).Assembly.GetTypes().Where(t => typeof(Element).IsAssignableFrom(t)).ToArray();

        public static Document Load(ApplicationServices.Application app, string path)
        {
            Document doc = Parse(app, File.ReadAllText(path));
            doc.PathName = Path.GetFullPath(path);
            if (doc.Title == "Project1") doc.Title = Path.GetFileNameWithoutExtension(path);
            return doc;
        }

        public static Document Parse(ApplicationServices.Application app, string json)
        {
            JObject root = JObject.Parse(json);
            Document doc = new Document(app);
            doc.Title = (string)root["title"] ?? "Project1";
            doc.IsFamilyDocument = (bool?)root["family"] ?? false;
            foreach (JObject j in root["elements"] ?? new JArray())
            {
                string cls = (string)j["class"] ?? "Element";
                Type type = sm_types.FirstOrDefault(t => t.Name == cls) ?? throw new InvalidDataException("Unknown element class " + cls);
                Element e = (Element)Activator.CreateInstance(type, true);
                if (j["category"] != null) e.m_category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)j["category"]);
                if (j["type"] != null) e.m_typeId = new ElementId((long)j["type"]);
                if (j["level"] != null) e.LevelId = new ElementId((long)j["level"]);
                if (j["ownerView"] != null) e.OwnerViewId = new ElementId((long)j["ownerView"]);
                if (j["uniqueId"] != null) e.UniqueId = (string)j["uniqueId"];
                if (j["point"] != null) e.Location = new LocationPoint(xyz(j["point"])) { Rotation = (double?)j["rotation"] ?? 0 };
                if (j["curve"] is JArray c)
                    e.Location = new LocationCurve(c.Count == 3 ? (Curve)Arc.Create(xyz(c[0]), xyz(c[1]), xyz(c[2])) : Line.CreateBound(xyz(c[0]), xyz(c[1])));
                foreach (JProperty p in (j["parameters"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    JToken v = p.Value; Guid guid = Guid.Empty;
                    if (v is JObject o && o["guid"] != null) { guid = Guid.Parse((string)o["guid"]); v = o["value"]; }
                    object value = v is JObject id && id["id"] != null ? new ElementId((long)id["id"])
                        : v.Type == JTokenType.Integer ? (object)(int)v : v.Type == JTokenType.Float ? (double)v : v.Type == JTokenType.Null ? null : (object)(string)v;
                    StorageType st = v is JObject ? StorageType.ElementId : v.Type == JTokenType.Integer ? StorageType.Integer : v.Type == JTokenType.Float ? StorageType.Double : StorageType.String;
                    bool builtIn = Enum.TryParse(p.Name, out BuiltInParameter bip) && guid == Guid.Empty;
                    e.AddParameter(p.Name, st, value, guid, builtIn ? bip : BuiltInParameter.INVALID);
                }
                foreach (JProperty p in (j["props"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    e.m_props[p.Name] = readProp(p.Name, p.Value);
                // A duct's or pipe's connectors are its curve connectors, after its two ends.
                if ((e is FamilyInstance || e is MEPCurve) && j["connectors"] is JArray cons)
                {
                    ConnectorManager manager = e is MEPCurve mc ? mc.m_connectors : ((FamilyInstance)e).m_connectors = new ConnectorManager(e);
                    foreach (JObject cj in cons)
                    {
                        Connector con = manager.add();
                        con.Origin = xyz(cj["origin"]);
                        con.m_direction = cj["direction"] != null ? xyz(cj["direction"]) : XYZ.BasisX;
                        if (cj["domain"] != null) con.Domain = (Domain)Enum.Parse(typeof(Domain), (string)cj["domain"]);
                        if (cj["shape"] != null) con.Shape = (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), (string)cj["shape"]);
                        if (cj["flowDirection"] != null) con.Direction = (FlowDirectionType)Enum.Parse(typeof(FlowDirectionType), (string)cj["flowDirection"]);
                        if (cj["type"] != null) con.ConnectorType = (ConnectorType)Enum.Parse(typeof(ConnectorType), (string)cj["type"]);
                        con.Radius = (double?)cj["radius"] ?? 0; con.Width = (double?)cj["width"] ?? 0; con.Height = (double?)cj["height"] ?? 0;
                        con.Flow = (double?)cj["flow"] ?? 0; con.Coefficient = (double?)cj["coefficient"] ?? 0;
                    }
                }
                doc.addElement(e, (string)j["name"] ?? "", (long)j["id"]);
                (e as MEPCurve)?.placeEndConnectors();
            }
            List<Connector> all = doc.m_elements.Values.SelectMany(connectorsOf).ToList();
            if (root["links"] is JArray links)
                foreach (JArray l in links)
                {
                    Connector a = connectorsOf(doc.GetElement(new ElementId((long)l[0]))).ElementAt((int)l[1]);
                    Connector b = connectorsOf(doc.GetElement(new ElementId((long)l[2]))).ElementAt((int)l[3]);
                    if (!a.m_links.Contains(b)) { a.m_links.Add(b); b.m_links.Add(a); }
                }
            else
                // Without explicit links, connectors that meet at one point are connected, as a drawn network is.
                foreach (Connector a in all)
                    foreach (Connector b in all)
                        if (a != b && a.Owner != b.Owner && !a.IsConnected && !b.IsConnected && a.Origin.IsAlmostEqualTo(b.Origin, 1e-6))
                        { a.m_links.Add(b); b.m_links.Add(a); }
            doc.m_activeViewId = root["activeView"] != null ? new ElementId((long)root["activeView"]) : doc.m_elements.Values.OfType<View>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            foreach (JToken s in root["selection"] ?? new JArray()) doc.m_selection.Add(new ElementId((long)s));
            foreach (JObject p in root["picks"] ?? new JArray())
            {
                Pick pick = new Pick();
                if (p["element"] != null) pick.Elements.Add(new ElementId((long)p["element"]));
                foreach (JToken id in p["elements"] ?? new JArray()) pick.Elements.Add(new ElementId((long)id));
                if (p["point"] != null) pick.Point = xyz(p["point"]);
                if (p["box"] is JArray box) pick.Box = new[] { xyz(box[0]), xyz(box[1]) };
                doc.m_picks.Enqueue(pick);
            }
            doc.IsModified = false;
            return doc;
        }

        internal static IEnumerable<Connector> connectorsOf(Element e)
            => e is MEPCurve c ? c.m_connectors.m_items : e is FamilyInstance f && f.m_connectors != null ? f.m_connectors.m_items : Enumerable.Empty<Connector>();

        private static object readProp(string name, JToken v)
        {
            switch (name)
            {
                case "viewType": return Enum.Parse(typeof(ViewType), (string)v);
                case "viewFamily": return Enum.Parse(typeof(ViewFamily), (string)v);
                case "hidden": case "hiddenCategories": return new HashSet<long>(v.Select(x => (long)x));
                case "sectionBox": case "bbox": return new[] { xyz(v[0]), xyz(v[1]) };
            }
            switch (v.Type)
            {
                case JTokenType.Integer: return (long)v;
                case JTokenType.Float: return (double)v;
                case JTokenType.Boolean: return (bool)v;
                case JTokenType.Array: return v.Select(x => x.Type == JTokenType.Float || x.Type == JTokenType.Integer ? (object)(double)x : (string)x).ToList();
                default: return (string)v;
            }
        }

        private static XYZ xyz(JToken t) => new XYZ((double)t[0], (double)t[1], (double)t[2]);
        private static JArray arr(XYZ p) => new JArray(p.X, p.Y, p.Z);

        public static void Save(Document doc, string path) => File.WriteAllText(path, Write(doc));

        public static string Write(Document doc)
        {
            JArray elements = new JArray();
            JArray links = new JArray();
            foreach (Element e in doc.m_elements.Values)
            {
                JObject j = new JObject { ["id"] = e.Id.Value, ["class"] = e.GetType().Name, ["uniqueId"] = e.UniqueId, ["name"] = e.Name };
                if (e.m_category != BuiltInCategory.INVALID) j["category"] = e.m_category.ToString();
                if (e.m_typeId != ElementId.InvalidElementId) j["type"] = e.m_typeId.Value;
                if (e.LevelId != ElementId.InvalidElementId) j["level"] = e.LevelId.Value;
                if (e.OwnerViewId != ElementId.InvalidElementId) j["ownerView"] = e.OwnerViewId.Value;
                if (e.Location is LocationPoint lp) { j["point"] = arr(lp.Point); if (lp.Rotation != 0) j["rotation"] = lp.Rotation; }
                if (e.Location is LocationCurve lc)
                    j["curve"] = lc.Curve is Arc a ? new JArray(arr(a.GetEndPoint(0)), arr(a.GetEndPoint(1)), arr(a.Evaluate(0.5, true))) : new JArray(arr(lc.Curve.GetEndPoint(0)), arr(lc.Curve.GetEndPoint(1)));
                if (e.m_params.Count > 0)
                {
                    JObject ps = new JObject();
                    foreach (Parameter p in e.m_params)
                    {
                        JToken v = p.m_value is ElementId id ? new JObject { ["id"] = id.Value } : p.m_value == null ? JValue.CreateNull()
                            : p.StorageType == StorageType.Double ? new JValue(p.AsDouble()) : p.StorageType == StorageType.Integer ? new JValue(p.AsInteger()) : new JValue(p.m_value);
                        ps[p.Definition.Name] = p.GUID != Guid.Empty ? new JObject { ["guid"] = p.GUID.ToString(), ["value"] = v } : v;
                    }
                    j["parameters"] = ps;
                }
                JObject props = new JObject();
                foreach (var kv in e.m_props)
                {
                    switch (kv.Value)
                    {
                        case XYZ[] box: props[kv.Key] = new JArray(box.Select(arr)); break;
                        case HashSet<long> ids: if (ids.Count > 0) props[kv.Key] = new JArray(ids); break;
                        case Enum en: props[kv.Key] = en.ToString(); break;
                        case List<object> list: props[kv.Key] = new JArray(list); break;
                        case string _: case long _: case double _: case bool _: case int _: props[kv.Key] = new JValue(kv.Value); break;
                    }
                }
                if (props.Count > 0) j["props"] = props;
                List<Connector> own = connectorsOf(e).ToList();
                if (e is FamilyInstance fi && fi.m_connectors != null || e is MEPCurve mc && mc.m_connectors.m_items.Count > 2)
                    j["connectors"] = new JArray(own.Skip(e is MEPCurve ? 2 : 0).Select(c => new JObject
                    {
                        ["origin"] = arr(c.Origin), ["direction"] = arr(c.CoordinateSystem.BasisZ), ["domain"] = c.Domain.ToString(), ["shape"] = c.Shape.ToString(),
                        ["flowDirection"] = c.Direction.ToString(), ["type"] = c.ConnectorType.ToString(),
                        ["radius"] = c.Radius, ["width"] = c.Width, ["height"] = c.Height, ["flow"] = c.Flow, ["coefficient"] = c.Coefficient
                    }));
                foreach (Connector c in own)
                    foreach (Connector o in c.m_links)
                        if (o.Owner.Id.Value > e.Id.Value) links.Add(new JArray(e.Id.Value, own.IndexOf(c), o.Owner.Id.Value, connectorsOf(o.Owner).ToList().IndexOf(o)));
                elements.Add(j);
            }
            JObject root = new JObject { ["title"] = doc.Title, ["family"] = doc.IsFamilyDocument };
            if (doc.m_activeViewId != ElementId.InvalidElementId) root["activeView"] = doc.m_activeViewId.Value;
            if (doc.m_selection.Count > 0) root["selection"] = new JArray(doc.m_selection.Select(i => i.Value));
            root["elements"] = elements;
            root["links"] = links;
            if (doc.m_picks.Count > 0)
                root["picks"] = new JArray(doc.m_picks.Select(p =>
                {
                    JObject o = new JObject();
                    if (p.Elements.Count > 0) o["elements"] = new JArray(p.Elements.Select(i => i.Value));
                    if (p.Point != null) o["point"] = arr(p.Point);
                    if (p.Box != null) o["box"] = new JArray(arr(p.Box[0]), arr(p.Box[1]));
                    return o;
                }));
            return root.ToString(Formatting.Indented);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A product series of the project's dataset, in Series.txt of the dataset's folder: a line a
    /// series, tab-separated: its kind (Duct, Pipe or Sewer), name, the material of a pipe series or
    /// the shape of a duct series (Round, Rectangular or Oval), then a pipe series' sizes as
    /// nominal/inner/outer diameters in millimetres. A line starting with # is a comment. In the
    /// project a series is a duct or pipe type of its name; a pipe type routes with a segment of the
    /// series' material and sizes. A duct series is made from a duct type of its shape.
    /// </summary>
    public class CRevSeries
    {
        public string kind { get; private set; }
        public string name { get; private set; }
        public string material { get; private set; }
        public List<MEPSize> sizes { get; private set; }

        /// <summary>
        /// The dataset's series of the kind.
        /// </summary>
        public static List<CRevSeries> read(CRevDocument rdoc, string kind)
        {
            string file = Path.Combine(Path.GetDirectoryName(CRevClassificationHandler.classificationFile(rdoc)), "Series.txt");
            if (!File.Exists(file))
            {
                return new List<CRevSeries>();
            }
            return File.ReadAllLines(file).Where(l => !l.StartsWith("#")).Select(l => l.Split('\t')).Where(f => f.Length >= 3 && f[0] == kind)
                .Select(f => new CRevSeries { kind = f[0], name = f[1], material = f[2], sizes = f.Skip(3).Select(size).ToList() }).ToList();
        }

        /// <summary>
        /// Makes the types of the dataset's series of the kind that the project lacks, and gives the
        /// pipe series' segments the sizes they lack, in one transaction; false when the dataset has
        /// no such series or the project no type to make them from.
        /// </summary>
        public static bool create(CRevDocument rdoc, string kind)
        {
            Document document = rdoc.document;
            List<CRevSeries> series = read(rdoc, kind);
            List<MEPCurveType> types = new FilteredElementCollector(document).OfClass(kind == "Duct" ? typeof(DuctType) : typeof(PipeType)).Cast<MEPCurveType>().ToList();
            if (series.Count == 0 || types.Count == 0)
            {
                TaskDialog.Show("BelviLix", string.Format(CRevString.localStr(74500, "The dataset has no {0} series, or the project no {0} type to make one from."), kind.ToLowerInvariant()));
                return false;
            }
            using (Transaction transaction = new Transaction(document, string.Format(CRevString.localStr(74501, "Create {0} Series"), kind)))
            {
                transaction.Start();
                foreach (CRevSeries s in series)
                {
                    MEPCurveType type = types.FirstOrDefault(t => t.Name == s.name);
                    if (kind != "Duct")
                    {
                        s.segment(document, (PipeType)(type ?? types[0].Duplicate(s.name)), type == null);
                    }
                    else if (type == null)
                    {
                        ConnectorProfileType shape = (ConnectorProfileType)Enum.Parse(typeof(ConnectorProfileType), s.material);
                        types.FirstOrDefault(t => t.Shape == shape)?.Duplicate(s.name);
                    }
                }
                transaction.Commit();
            }
            return true;
        }

        /// <summary>
        /// The pipe type routes with the segment of the series' material, which gets the sizes it lacks;
        /// a new type, duplicated with another's segment, gets a segment of its own.
        /// </summary>
        private void segment(Document document, PipeType type, bool isNew)
        {
            RoutingPreferenceManager preferences = type.RoutingPreferenceManager;
            PipeSegment segment = null;
            if (preferences.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments) > 0)
            {
                segment = document.GetElement(preferences.GetRule(RoutingPreferenceRuleGroupType.Segments, 0).MEPPartId) as PipeSegment;
            }
            if (isNew || segment == null || document.GetElement(segment.MaterialId)?.Name != material)
            {
                while (preferences.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments) > 0)
                {
                    preferences.RemoveRule(RoutingPreferenceRuleGroupType.Segments, 0);
                }
                ElementId materialId = new FilteredElementCollector(document).OfClass(typeof(Material)).FirstOrDefault(m => m.Name == material)?.Id ?? Material.Create(document, material);
                segment = PipeSegment.Create(document, materialId, PipeScheduleType.Create(document, name).Id, new List<MEPSize>());
                preferences.AddRule(RoutingPreferenceRuleGroupType.Segments, new RoutingPreferenceRule(segment.Id, name));
            }
            foreach (MEPSize size in sizes.Where(z => !CExtCreatePipeSeries.hasSize(segment, z.NominalDiameter)))
            {
                segment.AddSize(size);
            }
        }

        private static MEPSize size(string text)
        {
            double[] mm = text.Split('/').Select(v => UnitUtils.ConvertToInternalUnits(double.Parse(v, CultureInfo.InvariantCulture), UnitTypeId.Millimeters)).ToArray();
            return new MEPSize(mm[0], mm[1], mm[2], true, true);
        }
    }
}

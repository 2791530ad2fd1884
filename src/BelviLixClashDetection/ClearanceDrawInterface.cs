using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using RalreRen;

namespace BelviLixClashDetection
{
    /// <summary>
    /// Writes the clearance analysis into views: the legend of the clear height bands beside a
    /// grid analysis, and a text with each region's clear height at the region's centre.
    /// </summary>
    public static class ClearanceDrawInterface
    {
        private const string LegendTextTypeName = "Clearance Legend";

        /// <summary>
        /// The legend's text notes in each view (by document and view), replaced when the legend is drawn again.
        /// </summary>
        private static readonly Dictionary<string, List<ElementId>> sm_legends = new Dictionary<string, List<ElementId>>();

        /// <summary>
        /// Writes a header and a line a band ("R, G, B: low - high m") going down from the origin;
        /// without an origin, beside the grid's range. The texts take a type of the given height and
        /// colour, made from the project's first text type.
        /// </summary>
        public static void CreateClearanceLegend(Document document, ViewPlan view, XYZ origin, List<ColorRegionData> regionValues, double textHeight, Color textColor, bool startTransaction)
        {
            TextNoteType baseType = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().FirstOrDefault();
            if (baseType == null)
            {
                return;
            }
            if (origin == null)
            {
                BoundingBoxXYZ range = RevitClashManager.GetClashManager().GetGridRangeBoundingBoxList().FirstOrDefault();
                origin = range == null ? XYZ.Zero : new XYZ(range.Max.X + 1, range.Max.Y, view.GenLevel?.ProjectElevation ?? 0);
            }
            Transaction transaction = startTransaction ? new Transaction(document, "Clearance Legend") : null;
            transaction?.Start();
            string key = document.GetHashCode() + "|" + view.Id.Value;
            if (sm_legends.TryGetValue(key, out List<ElementId> old))
            {
                document.Delete(old.Where(id => document.GetElement(id) != null).ToList());
            }
            TextNoteType type = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().FirstOrDefault(t => t.Name == LegendTextTypeName)
                ?? (TextNoteType)baseType.Duplicate(LegendTextTypeName);
            type.LookupParameter("Text Size")?.Set(textHeight);
            type.LookupParameter("Color")?.Set(textColor.Red + textColor.Green * 256 + textColor.Blue * 65536);

            List<string> lines = new List<string> { "Clear height" };
            lines.AddRange(regionValues.Select(r => r.m_color.GetRed() + ", " + r.m_color.GetGreen() + ", " + r.m_color.GetBlue() + ": " + heightText(r.m_lowHeight) + " - " + heightText(r.m_highHeight) + " m"));
            List<ElementId> notes = new List<ElementId>();
            for (int i = 0; i < lines.Count; i++)
            {
                notes.Add(TextNote.Create(document, view.Id, origin.Subtract(new XYZ(0, textHeight * 2 * i * view.Scale, 0)), lines[i], type.Id).Id);
            }
            sm_legends[key] = notes;
            transaction?.Commit();
        }

        private static string heightText(double feet)
        {
            return feet <= double.MinValue / 2 ? "" : feet >= double.MaxValue / 2 ? "" : (feet * 0.3048).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes each region's clear height ("2.35 m", with the band's colour) at its centre in the
        /// active view, replacing the region's earlier text; deleted regions lose theirs.
        /// </summary>
        public static void UpdateColorRegionAndHeightText(Document document, Dictionary<string, List<string>> updatedRegionEles, Dictionary<string, List<string>> deletedRegionEles,
            Dictionary<string, Dictionary<string, double>> regionClearanceHeight, ClearanceAnalysisContainer container, List<ColorRegionData> regionValues, bool startTransaction)
        {
            TextNoteType type = new FilteredElementCollector(document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().FirstOrDefault();
            View view = document.ActiveView;
            if (type == null || view == null)
            {
                return;
            }
            Transaction transaction = startTransaction ? new Transaction(document, "Clearance Heights") : null;
            transaction?.Start();
            foreach (KeyValuePair<string, List<string>> link in deletedRegionEles ?? new Dictionary<string, List<string>>())
            {
                foreach (string regionId in link.Value)
                {
                    deleteText(document, container, link.Key + "|" + regionId);
                }
            }
            foreach (KeyValuePair<string, Dictionary<string, double>> link in regionClearanceHeight ?? new Dictionary<string, Dictionary<string, double>>())
            {
                Document regionDoc = RevitCommon.documents(document, null).TryGetValue(link.Key, out KeyValuePair<Document, Transform> d) ? d.Key : null;
                foreach (KeyValuePair<string, double> region in link.Value)
                {
                    string key = link.Key + "|" + region.Key;
                    deleteText(document, container, key);
                    BoundingBoxXYZ box = RevitCommon.ElementBoundingBox(regionDoc?.GetElement(region.Key), d.Value);
                    if (box == null)
                    {
                        continue;
                    }
                    ColorRegionData band = regionValues.FirstOrDefault(r => r.Contains(region.Value));
                    string text = (region.Value * 0.3048).ToString("0.00", CultureInfo.InvariantCulture) + " m"
                        + (band == null ? "" : " (" + band.m_color.GetRed() + ", " + band.m_color.GetGreen() + ", " + band.m_color.GetBlue() + ")");
                    XYZ centre = box.Min.Add(box.Max).Divide(2);
                    container.m_heightTexts[key] = TextNote.Create(document, view.Id, new XYZ(centre.X, centre.Y, box.Min.Z), text, type.Id).Id;
                }
            }
            transaction?.Commit();
        }

        private static void deleteText(Document document, ClearanceAnalysisContainer container, string key)
        {
            if (container.m_heightTexts.TryGetValue(key, out ElementId id))
            {
                if (document.GetElement(id) != null)
                {
                    document.Delete(id);
                }
                container.m_heightTexts.Remove(key);
            }
        }
    }
}

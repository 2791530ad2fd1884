using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace BelviLixClashDetection
{
    /// <summary>
    /// Keeps the heights that regions must keep clear with the model: a text file beside it with
    /// the extension .clearance, a line a region (project id, region's unique id, height in feet,
    /// separated by tabs). A model never saved keeps them for the session only.
    /// </summary>
    public static class ClearanceRegionSchema
    {
        public static void StoreRegionDatasToRevit(Document document, Dictionary<string, Dictionary<string, double>> regionExpectHeights)
        {
            if (string.IsNullOrEmpty(document.PathName))
            {
                return;
            }
            File.WriteAllLines(Path.ChangeExtension(document.PathName, ".clearance"), regionExpectHeights.SelectMany(link => link.Value.Select(region =>
                link.Key + "\t" + region.Key + "\t" + region.Value.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
        }
    }
}

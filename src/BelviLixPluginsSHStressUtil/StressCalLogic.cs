using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using BelviLixPluginsSHCommonData;
using BelviLixPluginsSHInteraction;
using BelviLixRevitSHInteraction;

namespace BelviLixPluginsSHStressUtil
{
    /// <summary>
    /// The stress check of a support's member (its crossed steel) under the weight of what it
    /// carries. Each carried element weighs on the member where it crosses it, with the weight of
    /// the length the support takes of it: half the way to the next support on each side, else
    /// all the way to the element's end (or the lengths last given). A hanger's member lies on
    /// its two hangers at its ends; a wall's holds it at its start. The largest bending moment M
    /// and shear V give σ = M / W and τ = V / A of the web, which must stay within the allowed
    /// stress f of the material and f / √3.
    /// </summary>
    public static class StressCalLogic
    {
        public const double Gravity = 9.81;

        /// <summary>
        /// Densities of the walls' materials, kg/m³; a material of another name counts as steel.
        /// </summary>
        public static readonly Dictionary<string, double> MaterialDensities = new Dictionary<string, double>
        {
            { "Steel", 7850 }, { "Stainless Steel", 7900 }, { "Copper", 8900 }, { "Cast Iron", 7200 }, { "PE", 950 }, { "PP", 900 }, { "PVC", 1400 }
        };

        private const double WaterDensity = 1000;

        private const double DuctSheetThickness = 0.001;

        public static string SHHistoryLengthConfigFileName()
        {
            return SHCommonSettings.SettingsFile("SHHistoryLength.xml");
        }

        public static string SHHistoryLoadConfigFileName()
        {
            return SHCommonSettings.SettingsFile("SHHistoryLoad.xml");
        }

        /// <summary>
        /// The member's row: its length (the support's Length), its allowed stress (its number
        /// parameter Allowable Stress, N/mm²) and the specifications of its form that the
        /// document's support types have, the smallest section first.
        /// </summary>
        public static ElementGridData NewElementGridData(SHInstance sh)
        {
            Dictionary<string, double> parameters = sh.GetAllParameters();
            string current = sh.FamilyData.CrossedSteel;
            List<string> specifications = new FilteredElementCollector(sh.Instance.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(RalreRen.RevitCommon.IsBelviLixSH).Select(s => s.LookupParameter("Crossed Steel")?.AsString())
                .Where(s => SHSteelSection.Parse(s) != null && SHSteelSection.Parse(current) != null && s[0] == current[0]).Concat(new[] { current }).Where(s => s != null).Distinct()
                .OrderBy(s => SHSteelSection.Parse(s)?.W ?? 0).ToList();
            return new ElementGridData(sh, ConvertUtility.ConvertMetricValue(value(parameters, "Length")), value(parameters, "Allowable Stress"), specifications);
        }

        /// <summary>
        /// The rows of what the support carries, with the lengths and loads last given for them.
        /// </summary>
        public static List<MEPGridData> NewMEPGridDatas(SHInstance sh)
        {
            Document doc = sh.Instance.Document;
            double length = value(sh.GetAllParameters(), "Length");
            XMLMepLengthTem lengths = SHMepLengthComfig.GetAllMepLengthTemplates(SHHistoryLengthConfigFileName()).LastOrDefault(t => t.SHElementId == sh.InstanceID);
            List<XMLMepLoadTem> loads = SHMepLoadComfig.GetAllMepLoadTemplates(SHHistoryLoadConfigFileName());
            List<MEPGridData> rows = new List<MEPGridData>();
            foreach (MEPCurve curve in sh.InstanceData.getRelationshipWithMep().Select(r => doc.GetElement(r.NotifyID())).OfType<MEPCurve>())
            {
                SHInteraction.Carries(sh.Instance, curve, out double offset, out double along);
                double wall = 0, bore = 0, content = 0;
                string material = "Steel";
                if (curve is Pipe pipe)
                {
                    MEPSize size = pipe.PipeSegment?.GetSizes().FirstOrDefault(s => Math.Abs(s.NominalDiameter - pipe.Diameter) < 1e-9);
                    double outer = metres(size?.OuterDiameter ?? pipe.Diameter), inner = metres(size?.InnerDiameter ?? pipe.Diameter);
                    wall = Math.PI / 4 * (outer * outer - inner * inner);
                    bore = Math.PI / 4 * inner * inner;
                    content = WaterDensity;
                    string name = pipe.PipeSegment == null ? null : doc.GetElement(pipe.PipeSegment.MaterialId)?.Name;
                    material = MaterialDensities.Keys.OrderByDescending(k => k.Length).FirstOrDefault(k => name?.StartsWith(k, StringComparison.OrdinalIgnoreCase) == true) ?? material;
                }
                else if (curve is Duct)
                {
                    wall = (curve.Diameter > 0 ? Math.PI * metres(curve.Diameter) : 2 * (metres(curve.Width) + metres(curve.Height))) * DuctSheetThickness;
                }
                MEPGridData row = new MEPGridData(sh, curve.UniqueId, curve.Name + " " + curve.Id, ConvertUtility.ConvertMetricValue(offset + length / 2), wall, bore, content);
                row.ValueList = lengths?.PipeLengthInfos?.FirstOrDefault(p => p.PipeId == curve.UniqueId)?.ValueList ?? carriedLengths(sh, curve, along);
                XMLMepLoadTem load = loads.LastOrDefault(l => l.MepElementId == curve.UniqueId);
                row.Material = load?.Materials ?? material;
                row.UserDefineValue = load?.UserDefineValue ?? 0;
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// Checks each member with the loads of its support; the group satisfies when every member
        /// does, and does not when one does not.
        /// </summary>
        public static SHCalculateSatisfy Calculate(IEnumerable<ElementGridData> rows, IEnumerable<MEPGridData> loads)
        {
            foreach (ElementGridData row in rows)
            {
                calculate(row, loads.Where(l => l.SH == row.SH).ToList());
            }
            return rows.Any(r => r.Satisfy == SHCalculateSatisfy.NOT_SATISFY) ? SHCalculateSatisfy.NOT_SATISFY
                : rows.Any() && rows.All(r => r.Satisfy == SHCalculateSatisfy.SATISFY) ? SHCalculateSatisfy.SATISFY : SHCalculateSatisfy.UNCHECK;
        }

        /// <summary>
        /// The largest bending moment and shear of a member of the length under point loads (at
        /// their distance from its start): lying on supports at both ends, else held at its start.
        /// </summary>
        public static void BeamForces(List<KeyValuePair<double, double>> loads, double length, bool cantilever, out double moment, out double shear)
        {
            if (cantilever)
            {
                moment = loads.Sum(l => l.Key * l.Value);
                shear = loads.Sum(l => l.Value);
                return;
            }
            double start = loads.Sum(l => l.Value * (length - l.Key)) / length;
            moment = loads.Select(at => start * at.Key - loads.Where(l => l.Key < at.Key).Sum(l => l.Value * (at.Key - l.Key))).DefaultIfEmpty(0).Max();
            shear = Math.Max(start, loads.Sum(l => l.Value) - start);
        }

        /// <summary>
        /// Keeps the carried lengths of the supports and the loads of what they carry for the
        /// next calculation.
        /// </summary>
        public static void SaveHistory(List<SHInstance> group, IEnumerable<MEPGridData> rows)
        {
            Dictionary<string, XMLMepLengthTem> lengths = SHMepLengthComfig.GetAllMepLengthTemplates(SHHistoryLengthConfigFileName()).GroupBy(t => t.SHElementId).ToDictionary(g => g.Key, g => g.Last());
            foreach (SHInstance sh in group)
            {
                lengths[sh.InstanceID] = new XMLMepLengthTem(sh.InstanceID) { PipeLengthInfos = rows.Where(r => r.SH == sh).Select(r => new PipeLineInfo(r.MepId) { ValueList = r.ValueList }).ToList() };
            }
            SHMepLengthComfig.SaveAllMepLengthTemplates(lengths.Values.ToList(), SHHistoryLengthConfigFileName());
            Dictionary<string, XMLMepLoadTem> loads = SHMepLoadComfig.GetAllMepLoadTemplates(SHHistoryLoadConfigFileName()).GroupBy(t => t.MepElementId).ToDictionary(g => g.Key, g => g.Last());
            foreach (MEPGridData row in rows)
            {
                loads[row.MepId] = new XMLMepLoadTem { MepElementId = row.MepId, UserDefineValue = row.UserDefineValue, Materials = row.Material };
            }
            SHMepLoadComfig.SaveAllMepLoadTemplates(loads.Values.ToList(), SHHistoryLoadConfigFileName());
        }

        private static void calculate(ElementGridData row, List<MEPGridData> loads)
        {
            SHConnectType connect = row.SH.FamilyData.ConnectType;
            bool cantilever = connect == SHConnectType.EM_ASS_CONNECT_TYPE_SUPPORT_BY_WALL || connect == SHConnectType.EM_ASS_CONNECT_TYPE_SUPPORT_IN_WALL;
            BeamForces(loads.Select(l => new KeyValuePair<double, double>(l.Position, l.Load)).ToList(), row.Length, cantilever, out double moment, out double shear);
            row.Load = loads.Sum(l => l.Load);
            row.Moment = moment / 1000;
            row.Shear = shear;
            SHSteelSection section = SHSteelSection.Parse(row.NewSpecification);
            if (section == null || row.Length <= 0 || row.AllowableStress <= 0)
            {
                row.BendingStress = row.ShearStress = 0;
                row.Satisfy = SHCalculateSatisfy.UNCHECK;
                return;
            }
            row.BendingStress = moment / section.W;
            row.ShearStress = shear / section.ShearArea;
            row.Satisfy = row.BendingStress <= row.AllowableStress && row.ShearStress <= row.AllowableStress / Math.Sqrt(3) ? SHCalculateSatisfy.SATISFY : SHCalculateSatisfy.NOT_SATISFY;
        }

        /// <summary>
        /// The lengths (mm) of the curve before and after the support that it takes: half the way
        /// to the next support that carries the curve, else all the way to the curve's end.
        /// </summary>
        private static List<double> carriedLengths(SHInstance sh, MEPCurve curve, double along)
        {
            List<double> others = new FilteredElementCollector(sh.Instance.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(f => f.Id != sh.Instance.Id && SHSearchUtil.IsSHInstance(f))
                .Select(f => SHInteraction.Carries(f, curve, out _, out double a) ? a : double.NaN).Where(a => !double.IsNaN(a)).ToList();
            double end = ((LocationCurve)curve.Location).Curve.Length;
            double before = others.Where(a => a < along).Select(a => (along - a) / 2).DefaultIfEmpty(along).Min();
            double after = others.Where(a => a > along).Select(a => (a - along) / 2).DefaultIfEmpty(end - along).Min();
            return new List<double> { ConvertUtility.ConvertMetricValue(before), ConvertUtility.ConvertMetricValue(after) };
        }

        private static double metres(double feet)
        {
            return ConvertUtility.ConvertMetricValue(feet) / 1000;
        }

        private static double value(Dictionary<string, double> parameters, string name)
        {
            return parameters.TryGetValue(name, out double v) ? v : 0;
        }
    }
}

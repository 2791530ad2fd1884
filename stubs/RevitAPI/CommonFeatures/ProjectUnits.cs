// Revit's stand-in: a project's units (Document.GetUnits) as a metric project has them, the units Revit
// offers for a spec and the symbols it writes after a value.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        /// <summary>
        /// Every document gives the same metric units in this stub, whatever its settings, while
        /// Revit returns the units set in that document's project.
        /// </summary>
        public Units GetUnits() => new Units();
    }

    public partial class Units
    {
        // A metric project's unit and rounding for each spec the add-in shows; others are unitless.
        private static readonly Dictionary<string, (ForgeTypeId unit, double accuracy)> sm_project = new Dictionary<string, (ForgeTypeId, double)>
        {
            [SpecTypeId.Length.TypeId] = (UnitTypeId.Millimeters, 1), [SpecTypeId.AirFlow.TypeId] = (UnitTypeId.LitersPerSecond, 0.1),
            [SpecTypeId.HvacPressure.TypeId] = (UnitTypeId.Pascals, 0.1), [SpecTypeId.Flow.TypeId] = (UnitTypeId.LitersPerSecond, 0.01),
            [SpecTypeId.PipingPressure.TypeId] = (UnitTypeId.Kilopascals, 0.01), [SpecTypeId.HvacPower.TypeId] = (UnitTypeId.Watts, 1)
        };
        private static FormatOptions projectFormat(ForgeTypeId spec)
            => sm_project.TryGetValue(spec.TypeId, out var f) ? new FormatOptions(f.unit) { Accuracy = f.accuracy } : new FormatOptions(UnitTypeId.General);
    }

    public partial class FormatOptions
    {
        /// <summary>The symbols a value in the unit can be written with; a unitless value has none.</summary>
        public static IList<ForgeTypeId> GetValidSymbols(ForgeTypeId unitTypeId)
            => LabelUtils.sm_symbols.ContainsKey(unitTypeId.TypeId) ? new List<ForgeTypeId> { new ForgeTypeId("autodesk.unit.symbol:" + unitTypeId.TypeId) } : new List<ForgeTypeId>();
    }

    public static partial class UnitUtils
    {
        /// <summary>
        /// Each spec offers only these few units here, and Revit offers more (length, for one, also
        /// takes inches).
        /// </summary>
        private static readonly Dictionary<string, ForgeTypeId[]> sm_valid = new Dictionary<string, ForgeTypeId[]>
        {
            [SpecTypeId.Length.TypeId] = new[] { UnitTypeId.Millimeters, UnitTypeId.Centimeters, UnitTypeId.Meters, UnitTypeId.Feet },
            [SpecTypeId.AirFlow.TypeId] = new[] { UnitTypeId.LitersPerSecond, UnitTypeId.CubicMetersPerHour, UnitTypeId.CubicMetersPerSecond },
            [SpecTypeId.HvacPressure.TypeId] = new[] { UnitTypeId.Pascals, UnitTypeId.Kilopascals },
            [SpecTypeId.Flow.TypeId] = new[] { UnitTypeId.LitersPerSecond, UnitTypeId.LitersPerMinute, UnitTypeId.CubicMetersPerHour },
            [SpecTypeId.PipingPressure.TypeId] = new[] { UnitTypeId.Kilopascals, UnitTypeId.Pascals, UnitTypeId.Bars },
            [SpecTypeId.HvacPower.TypeId] = new[] { UnitTypeId.Watts, UnitTypeId.Kilowatts }
        };
        public static IList<ForgeTypeId> GetValidUnits(ForgeTypeId specTypeId)
            => sm_valid.TryGetValue(specTypeId.TypeId, out ForgeTypeId[] units) ? units.ToList() : new List<ForgeTypeId> { UnitTypeId.General };
    }

    public static partial class LabelUtils
    {
        internal static readonly Dictionary<string, string> sm_symbols = new Dictionary<string, string>
        {
            [UnitTypeId.Millimeters.TypeId] = "mm", [UnitTypeId.Centimeters.TypeId] = "cm", [UnitTypeId.Meters.TypeId] = "m", [UnitTypeId.Feet.TypeId] = "'",
            [UnitTypeId.LitersPerSecond.TypeId] = "L/s", [UnitTypeId.LitersPerMinute.TypeId] = "L/min", [UnitTypeId.CubicMetersPerHour.TypeId] = "m³/h",
            [UnitTypeId.CubicMetersPerSecond.TypeId] = "m³/s", [UnitTypeId.Pascals.TypeId] = "Pa", [UnitTypeId.Kilopascals.TypeId] = "kPa",
            [UnitTypeId.Bars.TypeId] = "bar", [UnitTypeId.Watts.TypeId] = "W", [UnitTypeId.Kilowatts.TypeId] = "kW", [UnitTypeId.Celsius.TypeId] = "°C"
        };
        public static string GetLabelForSymbol(ForgeTypeId symbolTypeId)
            => sm_symbols.TryGetValue(symbolTypeId.TypeId.Substring("autodesk.unit.symbol:".Length), out string label) ? label : "";
    }
}

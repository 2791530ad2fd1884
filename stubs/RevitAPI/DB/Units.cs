// Revit's stand-in: units of Autodesk.Revit.DB. Revit keeps lengths in feet, flows in cubic feet per second,
// pressures in kg/(ft·s²), powers in kg·ft²/s³ and temperatures in kelvin; these convert for real.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public partial class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;
        public bool Equals(ForgeTypeId other) => other != null && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override string ToString() => TypeId;
    }

    public static partial class UnitTypeId
    {
        /// <summary>
        /// These ids carry no version suffix, unlike Revit's unit ids, whose TypeId ends in a dash
        /// and a version; unit() below cuts off any such suffix, so both forms convert here.
        /// </summary>
        public static ForgeTypeId Feet => new ForgeTypeId("autodesk.unit.unit:feet");
        public static ForgeTypeId Millimeters => new ForgeTypeId("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Centimeters => new ForgeTypeId("autodesk.unit.unit:centimeters");
        public static ForgeTypeId Meters => new ForgeTypeId("autodesk.unit.unit:meters");
        public static ForgeTypeId SquareMeters => new ForgeTypeId("autodesk.unit.unit:squareMeters");
        public static ForgeTypeId CubicMeters => new ForgeTypeId("autodesk.unit.unit:cubicMeters");
        public static ForgeTypeId Liters => new ForgeTypeId("autodesk.unit.unit:liters");
        public static ForgeTypeId LitersPerSecond => new ForgeTypeId("autodesk.unit.unit:litersPerSecond");
        public static ForgeTypeId LitersPerMinute => new ForgeTypeId("autodesk.unit.unit:litersPerMinute");
        public static ForgeTypeId CubicMetersPerHour => new ForgeTypeId("autodesk.unit.unit:cubicMetersPerHour");
        public static ForgeTypeId CubicMetersPerSecond => new ForgeTypeId("autodesk.unit.unit:cubicMetersPerSecond");
        public static ForgeTypeId Pascals => new ForgeTypeId("autodesk.unit.unit:pascals");
        public static ForgeTypeId Kilopascals => new ForgeTypeId("autodesk.unit.unit:kilopascals");
        public static ForgeTypeId PascalsPerMeter => new ForgeTypeId("autodesk.unit.unit:pascalsPerMeter");
        public static ForgeTypeId Bars => new ForgeTypeId("autodesk.unit.unit:bars");
        public static ForgeTypeId Watts => new ForgeTypeId("autodesk.unit.unit:watts");
        public static ForgeTypeId Kilowatts => new ForgeTypeId("autodesk.unit.unit:kilowatts");
        public static ForgeTypeId Celsius => new ForgeTypeId("autodesk.unit.unit:celsius");
        public static ForgeTypeId Kelvin => new ForgeTypeId("autodesk.unit.unit:kelvin");
        public static ForgeTypeId MetersPerSecond => new ForgeTypeId("autodesk.unit.unit:metersPerSecond");
        public static ForgeTypeId Degrees => new ForgeTypeId("autodesk.unit.unit:degrees");
        public static ForgeTypeId Decibels => new ForgeTypeId("autodesk.unit.unit:decibels");
        public static ForgeTypeId General => new ForgeTypeId("autodesk.unit.unit:general");
    }

    public static partial class SpecTypeId
    {
        public static ForgeTypeId Length => new ForgeTypeId("autodesk.spec.aec:length");
        public static ForgeTypeId AirFlow => new ForgeTypeId("autodesk.spec.aec.hvac:airFlow");
        public static ForgeTypeId Flow => new ForgeTypeId("autodesk.spec.aec.piping:flow");
        public static ForgeTypeId HvacPower => new ForgeTypeId("autodesk.spec.aec.hvac:power");
        public static ForgeTypeId HvacPressure => new ForgeTypeId("autodesk.spec.aec.hvac:pressure");
        public static ForgeTypeId PipingPressure => new ForgeTypeId("autodesk.spec.aec.piping:pressure");
        public static ForgeTypeId HvacVelocity => new ForgeTypeId("autodesk.spec.aec.hvac:velocity");
        public static ForgeTypeId PipingVelocity => new ForgeTypeId("autodesk.spec.aec.piping:velocity");
        public static ForgeTypeId Number => new ForgeTypeId("autodesk.spec:number");
        public static partial class String { public static ForgeTypeId Text => new ForgeTypeId("autodesk.spec:spec.string"); }
    }

    public static partial class UnitUtils
    {
        private const double Ft = 0.3048;
        // How many of the unit make one Revit internal unit, and an offset for temperatures.
        private static readonly Dictionary<string, (double scale, double offset)> sm_units = new Dictionary<string, (double, double)>
        {
            ["feet"] = (1, 0), ["millimeters"] = (Ft * 1000, 0), ["centimeters"] = (Ft * 100, 0), ["meters"] = (Ft, 0),
            ["squareMeters"] = (Ft * Ft, 0), ["cubicMeters"] = (Ft * Ft * Ft, 0), ["liters"] = (Ft * Ft * Ft * 1000, 0),
            ["litersPerSecond"] = (Ft * Ft * Ft * 1000, 0), ["litersPerMinute"] = (Ft * Ft * Ft * 60000, 0),
            ["cubicMetersPerHour"] = (Ft * Ft * Ft * 3600, 0), ["cubicMetersPerSecond"] = (Ft * Ft * Ft, 0),
            ["pascals"] = (1 / Ft, 0), ["kilopascals"] = (1 / Ft / 1000, 0), ["bars"] = (1 / Ft / 100000, 0),
            ["pascalsPerMeter"] = (1 / Ft / Ft, 0), ["watts"] = (Ft * Ft, 0), ["kilowatts"] = (Ft * Ft / 1000, 0),
            ["metersPerSecond"] = (Ft, 0), ["celsius"] = (1, -273.15), ["kelvin"] = (1, 0), ["degrees"] = (180 / Math.PI, 0),
            ["decibels"] = (1, 0), ["general"] = (1, 0)
        };
        private static (double scale, double offset) unit(ForgeTypeId id)
        {
            string key = id.TypeId.Substring(id.TypeId.IndexOf(':') + 1);
            int dash = key.IndexOf('-');
            if (dash > 0) key = key.Substring(0, dash);
            // Only the units listed in sm_units convert. Any other unit, such as inches, throws
            // here, though Revit converts it.
            return sm_units.TryGetValue(key, out var u) ? u : throw new Exceptions.ArgumentException("Unknown unit " + id.TypeId);
        }
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) { var u = unit(unitTypeId); return (value - u.offset) / u.scale; }
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) { var u = unit(unitTypeId); return value * u.scale + u.offset; }
        /// <summary>
        /// The two units are not checked for measuring the same quantity, so meters to watts still
        /// gives a number here, where Revit throws an ArgumentException.
        /// </summary>
        public static double Convert(double value, ForgeTypeId from, ForgeTypeId to) => ConvertFromInternalUnits(ConvertToInternalUnits(value, from), to);
        /// <summary>
        /// Any id with the unit prefix counts as a unit here, even one that sm_units lacks, whereas
        /// Revit answers true only for ids it knows as units.
        /// </summary>
        public static bool IsUnit(ForgeTypeId id) => id.TypeId.StartsWith("autodesk.unit.unit:");
    }

    public partial class Units
    {
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) => projectFormat(specTypeId);
    }
    public partial class FormatOptions
    {
        public FormatOptions(ForgeTypeId unitTypeId) { m_unit = unitTypeId; }
        private readonly ForgeTypeId m_unit;
        public ForgeTypeId GetUnitTypeId() => m_unit;
        public double Accuracy { get; set; } = 1;
    }
}

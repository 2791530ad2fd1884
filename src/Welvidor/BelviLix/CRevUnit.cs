using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// How the project shows values of a spec: the unit and the number of decimals its rounding
    /// leaves.
    /// </summary>
    public class CRevUnit
    {
        public CRevUnit(ForgeTypeId spec, Units units)
        {
            FormatOptions format = units.GetFormatOptions(spec);
            uiUnit = format.GetUnitTypeId();
            // A rounding to 0.01 leaves two decimals; a rounding to 1 or more leaves none.
            decimalCount = Math.Max(0, (int)Math.Round(-Math.Log10(format.Accuracy)));
        }

        public ForgeTypeId uiUnit { get; }

        public int decimalCount { get; }

        /// <summary>
        /// The units Revit offers for the spec.
        /// </summary>
        public static List<ForgeTypeId> supportedUnitsList(ForgeTypeId spec)
        {
            return UnitUtils.GetValidUnits(spec).ToList();
        }
    }
}

using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers on Revit's units.
    /// </summary>
    public static class CRevUnitUtils
    {
        /// <summary>
        /// The symbol a value in the unit is written with ("L/s"); false, leaving label as it is, for a
        /// unit without one.
        /// </summary>
        public static bool getUnitLabel(ForgeTypeId unit, ref String label)
        {
            ForgeTypeId symbol = FormatOptions.GetValidSymbols(unit).FirstOrDefault(s => !s.Empty());
            if (symbol == null)
            {
                return false;
            }
            label = LabelUtils.GetLabelForSymbol(symbol);
            return true;
        }
    }
}

using Autodesk.Revit.DB;

namespace Welvidor.BelviLix.Features.Electrical
{
    /// <summary>
    /// The cable tray filling: how the cables of the chosen systems fill a cable tray's slots.
    /// </summary>
    public static class CableTrayFilling
    {
        /// <summary>
        /// The inner width and height of a cable tray in millimetres; a round tray gives its
        /// diameter for both. Anything that is not an MEP curve gives 0 for both.
        /// </summary>
        public static void GetEffectiveDimensions(Autodesk.Revit.DB.Element cableTray, out double effectiveWidth, out double effectiveHeight)
        {
            effectiveWidth = 0;
            effectiveHeight = 0;
            MEPCurve tray = cableTray as MEPCurve;
            if (tray == null)
            {
                return;
            }
            bool round = tray.Diameter > 0;
            effectiveWidth = UnitUtils.ConvertFromInternalUnits(round ? tray.Diameter : tray.Width, UnitTypeId.Millimeters);
            effectiveHeight = UnitUtils.ConvertFromInternalUnits(round ? tray.Diameter : tray.Height, UnitTypeId.Millimeters);
        }
    }
}

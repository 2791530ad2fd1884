using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.InstallationTools
{
    /// <summary>
    /// The schematic installation window, which shows what the project's dataset offers for
    /// schematics. The schematics' part opens it; until then no window is open.
    /// </summary>
    public static class SchematicInstallation
    {
        /// <summary>
        /// Shows the project's dataset anew in the schematic installation window when it is open;
        /// with no window open there is nothing to show.
        /// </summary>
        public static void UpdateWindow(UIApplication application)
        {
        }
    }
}

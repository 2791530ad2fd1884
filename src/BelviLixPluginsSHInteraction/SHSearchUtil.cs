using Autodesk.Revit.DB;

namespace BelviLixPluginsSHInteraction
{
    /// <summary>
    /// Finds supports and hangers among elements.
    /// </summary>
    public static class SHSearchUtil
    {
        /// <summary>
        /// An instance of a support and hanger family.
        /// </summary>
        public static bool IsSHInstance(Element element)
        {
            return element is FamilyInstance instance && instance.Symbol != null && RalreRen.RevitCommon.IsBelviLixSH(instance.Symbol);
        }
    }
}

using Autodesk.Revit.UI;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers on views.
    /// </summary>
    public static class CRevView
    {
        /// <summary>
        /// Whether the document still has an active view that a tool can work in.
        /// </summary>
        public static bool isValidView(UIDocument uiDoc)
        {
            return uiDoc.ActiveView != null && uiDoc.ActiveView.IsValidObject && !uiDoc.ActiveView.IsTemplate;
        }
    }
}

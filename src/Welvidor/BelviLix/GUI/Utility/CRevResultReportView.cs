using System.Linq;
using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.GUI.Utility
{
    /// <summary>
    /// Reports an operation's messages to the user, each with its element's id; nothing when there
    /// are none.
    /// </summary>
    public static class CRevResultReportView
    {
        public static void show(UIApplication uiApp, CRevOperationResult result)
        {
            show(uiApp, result, false);
        }

        /// <summary>
        /// Reports the messages; with showAlways, also an operation that left none.
        /// </summary>
        public static void show(UIApplication uiApp, CRevOperationResult result, bool showAlways)
        {
            if (showAlways && result.messages.Count == 0)
            {
                TaskDialog.Show("BelviLix", "Done.");
            }
            if (result.messages.Count == 0)
            {
                return;
            }
            TaskDialog.Show("BelviLix", string.Join("\n", result.messages.Select(m => m.type + ": " + m.text + (m.element == null ? "" : " (" + m.element.Id + ")"))));
        }
    }
}

using Autodesk.Revit.UI;

namespace Welvidor.BelviLix.GUI.Utility
{
    /// <summary>
    /// Messages to the user.
    /// </summary>
    public static class CRevUIUtils
    {
        /// <summary>
        /// Shows the error text of the id, or the fallback text.
        /// </summary>
        public static void errMsg(int id, string fallback)
        {
            TaskDialog.Show("BelviLix", CRevString.localStr(id, fallback));
        }
    }
}

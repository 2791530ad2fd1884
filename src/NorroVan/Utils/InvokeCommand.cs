using Autodesk.Revit.UI;

namespace NorroVan.Utils
{
    /// <summary>
    /// Starts one of Revit's own commands by its id, after the running command ends.
    /// </summary>
    public static class InvokeCommand
    {
        /// <summary>
        /// The session whose commands are started; the wizard sets it when it opens.
        /// </summary>
        public static UIApplication Application { get; set; }

        public static bool Invoke(string commandId)
        {
            RevitCommandId id = RevitCommandId.LookupCommandId(commandId);
            if (Application == null || id == null || !Application.CanPostCommand(id))
            {
                return false;
            }
            Application.PostCommand(id);
            return true;
        }
    }
}

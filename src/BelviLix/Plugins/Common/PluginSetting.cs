/*
 * Holds process-wide plugin settings in static properties, plus the folder of the assembly that
 * contains this code.
 */
using Autodesk.Revit.DB;
using System.IO;
using System.Reflection;

namespace BelviLix.Plugins.Common
{
    public class PluginSetting
    {
        public static Common.Language BelviLixLanguageTag { get; set; }

        public static string MagiProgramDataTag { get; set; }

        public static string InstallDirectory
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;

namespace BelviLixPluginsSHCommonData
{
    /// <summary>
    /// The support and hanger tools' settings: their texts.
    /// </summary>
    public static class SHCommonSettings
    {
        public static ResourceManager SHResourceManager { get; } = new SHTexts();

        /// <summary>
        /// The registered support manufacturers by code, from Manufacturers.txt in the settings
        /// folder: a line a manufacturer, its code, then True or False for calculation and for
        /// checking, separated by tabs.
        /// </summary>
        public static Dictionary<string, SHManufacturerData> ManuCodeToManufacturerData
        {
            get
            {
                if (sm_manufacturers == null)
                {
                    string file = SettingsFile("Manufacturers.txt");
                    sm_manufacturers = new Dictionary<string, SHManufacturerData>();
                    foreach (string[] f in (File.Exists(file) ? File.ReadAllLines(file) : new string[0]).Select(l => l.Split('\t')).Where(f => f.Length >= 3))
                    {
                        sm_manufacturers[f[0]] = new SHManufacturerData(bool.Parse(f[1]), bool.Parse(f[2]));
                    }
                }
                return sm_manufacturers;
            }
        }

        /// <summary>
        /// A file of the support and hanger tools' settings folder, %APPDATA%/BelviLix/SH.
        /// </summary>
        public static string SettingsFile(string name)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "SH", name);
        }

        private static Dictionary<string, SHManufacturerData> sm_manufacturers;
    }
}

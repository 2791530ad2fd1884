using System;
using System.IO;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// Helpers of the ribbon layout: which licence-gated tabs show, and the saved configuration of
    /// the contextual tab.
    /// </summary>
    public static class CRevBelviLixRibbonUtils
    {
        /// <summary>
        /// A licence-gated tab shows only when the licence grants its product right.
        /// </summary>
        public static bool showBelviLixTab(CRevApplication.BelviLixProductRights right)
        {
            return CRevApplication.hasProductRight(right);
        }

        /// <summary>
        /// Reads the contextual tab configuration saved in the user's settings folder. Returns false,
        /// leaving tabConfig as it is, when no configuration has been saved or it can't be read.
        /// </summary>
        public static bool readTabConfig(ref CRevContextualTabConfig tabConfig)
        {
            CRevContextualTabConfig read = CRevContextualTabConfig.load(tabConfigPath);
            if (read == null)
            {
                return false;
            }
            tabConfig = read;
            return true;
        }

        /// <summary>
        /// The contextual tab file the Options name, else the one in the user's settings folder.
        /// </summary>
        public static String tabConfigPath
        {
            get
            {
                String file = CMrvAppSettings.read(CMrvAppSettings.Text.TabFile);
                return String.IsNullOrEmpty(file) ? defaultTabConfigPath : file;
            }
        }

        public static String defaultTabConfigPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelviLix", "ContextualTab.txt");
            }
        }
    }
}

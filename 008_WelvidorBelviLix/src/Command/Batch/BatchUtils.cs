using System;
using System.IO;

namespace Welvidor.BelviLix.Command.Batch
{
    /// <summary>
    /// Helpers of batch runs.
    /// </summary>
    public static class BatchUtils
    {
        /// <summary>
        /// The log file of a feature's batch runs, in the user's BelviLix batch folder.
        /// </summary>
        public static string DefaultLogFileLocation(string featureName)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welvidor", "BelviLix", "Batch");
            return Path.Combine(folder, featureName + ".log");
        }
    }
}

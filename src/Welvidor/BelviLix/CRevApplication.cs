using System.Reflection;
using CommonUtils.License;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// The running add-in: its version and the product rights its licence grants.
    /// </summary>
    public static class CRevApplication
    {
        /// <summary>
        /// The licensed products, each gating its own ribbon tab.
        /// </summary>
        public enum BelviLixProductRights
        {
            VENTILATION,
            PIPING,
            ELECTRICAL,
            SCHEMATICS,
            DEVELOPER
        }

        /// <summary>
        /// The add-in's major version, from its assembly.
        /// </summary>
        public static short version()
        {
            return (short)typeof(CRevApplication).Assembly.GetName().Version.Major;
        }

        /// <summary>
        /// Asks the licence service whether the user holds the product right.
        /// </summary>
        public static bool hasProductRight(BelviLixProductRights right)
        {
            return LicenseService.HasRight((LicenseType)right);
        }
    }
}

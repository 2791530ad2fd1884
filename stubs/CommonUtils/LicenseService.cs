// Stand-in for the licence service's client (CommonUtils.License). The licence server can't be had: this
// client always refuses, so no product right is ever granted.
namespace CommonUtils.License
{
    /// <summary>The licensed products.</summary>
    public enum LicenseType
    {
        Ventilation,
        Piping,
        Electrical,
        Schematics,
        Developer
    }

    public static class LicenseService
    {
        /// <summary>Whether the user's licence grants the product; the stand-in always answers no.</summary>
        public static bool HasRight(LicenseType type)
        {
            return false;
        }
    }
}

namespace BelviLixClashDetection
{
    /// <summary>
    /// Ids of virtual elements: a raised or lowered floor grouped with a region stands in the
    /// clearance analysis as an element of its own, named by the region's project, the region and
    /// the floor. The real element behind one is the floor.
    /// </summary>
    public static class ClearanceVirtualInterface
    {
        private const string Prefix = "Virtual|";

        public static string ToVirtualObjectId(string linkId, string regionId, string floorId)
        {
            return Prefix + linkId + "|" + regionId + "|" + floorId;
        }

        public static bool IsVirtualElement(string objectId)
        {
            return objectId != null && objectId.StartsWith(Prefix, System.StringComparison.Ordinal);
        }

        public static string ToRealObjectId(string objectId)
        {
            return IsVirtualElement(objectId) ? objectId.Substring(objectId.LastIndexOf('|') + 1) : objectId;
        }
    }
}

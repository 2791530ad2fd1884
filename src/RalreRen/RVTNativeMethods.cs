namespace RalreRen
{
    /// <summary>
    /// The clash engine's calls on its first pass.
    /// </summary>
    public static class RVTNativeMethods
    {
        /// <summary>
        /// Forgets the unique id kept for a deleted element's id.
        /// </summary>
        public static void RemovEleIdToUniqueIdCacheFormMap(ClashBroadphase broadphase, long elementId)
        {
            broadphase.m_eleIdToUniqueId.Remove(elementId);
        }
    }
}

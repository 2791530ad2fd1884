namespace WelvidorUtils.CPPWrapper
{
    /// <summary>
    /// The add-in's resources (texts, images) held in native memory for its lifetime; made at
    /// start-up, freed by Delete at shut-down.
    /// </summary>
    public struct CRevResourceWrapper
    {
        public static unsafe CRevResourceWrapper* New()
        {
            return (CRevResourceWrapper*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(CRevResourceWrapper));
        }

        public static unsafe void Delete(CRevResourceWrapper* resource)
        {
            if (resource != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)resource);
            }
        }

        private int m_language;
    }
}

namespace WelvidorUtils.CPPWrapper
{
    /// <summary>
    /// The add-in's unit settings held in native memory for its lifetime; made at start-up, freed by
    /// Delete at shut-down.
    /// </summary>
    public struct CRevUnitManager
    {
        public static unsafe CRevUnitManager* New()
        {
            return (CRevUnitManager*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(CRevUnitManager));
        }

        public static unsafe void Delete(CRevUnitManager* manager)
        {
            if (manager != null)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)manager);
            }
        }

        private int m_unitSystem;
    }
}

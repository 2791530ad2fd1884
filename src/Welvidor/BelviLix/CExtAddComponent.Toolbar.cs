namespace Welvidor.BelviLix
{
    public abstract partial class CExtAddComponent
    {
        /// <summary>
        /// Closes the tool window, if it is open, and lets its view model go.
        /// </summary>
        private void removeToolbar()
        {
            if (m_toolWnd != null)
            {
                m_toolWnd.Close();
                m_toolWnd.DataContext = null;
                m_toolWnd = null;
            }
            m_toolVM = null;
        }
    }
}

namespace Welvidor.WPFAPI.ViewModels
{
    /// <summary>
    /// View model of a window: the window calls OnWindowLoaded when it has loaded and
    /// OnWindowClosed when it closes; in between the view model is in use.
    /// </summary>
    public class WindowVM : VMBase
    {
        public virtual void OnWindowLoaded()
        {
            if (!m_loaded)
            {
                m_loaded = true;
                windowInUse(true);
            }
        }

        public virtual void OnWindowClosed()
        {
            if (m_loaded)
            {
                m_loaded = false;
                windowInUse(false);
            }
        }

        /// <summary>
        /// The window has closed, with OK when result is true.
        /// </summary>
        public virtual void OnWindowClosed(bool result)
        {
            OnWindowClosed();
        }

        private bool m_loaded;
    }
}

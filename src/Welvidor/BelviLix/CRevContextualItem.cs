namespace Welvidor.BelviLix
{
    /// <summary>
    /// A command of the contextual tab in its saved configuration: whether the user keeps it enabled.
    /// </summary>
    public class CRevContextualItem
    {
        internal CRevContextualItem(CRevContextualTabConfig config, long commandId)
        {
            m_config = config;
            m_commandId = (int)commandId;
        }

        public bool enabled
        {
            get { return m_config.isItemEnabled(m_commandId); }
            set { m_config.setItemEnabled(m_commandId, value); }
        }

        private readonly CRevContextualTabConfig m_config;

        private readonly int m_commandId;
    }
}

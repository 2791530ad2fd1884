using System;
using System.Collections.Generic;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// What one ribbon panel holds: its name and its commands in order. One template can be laid
    /// out on several tabs.
    /// </summary>
    public class CRevRibbonPanelTemplate
    {
        /// <summary>
        /// A command of the panel: its class, button text and tool tip. A large item gets a button of
        /// its own; the others are stacked three high.
        /// </summary>
        public class CItem
        {
            public Type commandType;
            public String text;
            public String toolTip;
            public bool large;
        }

        public CRevRibbonPanelTemplate(String name)
        {
            m_name = name;
        }

        public String name
        {
            get { return m_name; }
        }

        public IList<CItem> items
        {
            get { return m_items; }
        }

        public CRevRibbonPanelTemplate add(Type commandType, String text, String toolTip, bool large = false)
        {
            m_items.Add(new CItem { commandType = commandType, text = text, toolTip = toolTip, large = large });
            return this;
        }

        private readonly String m_name;

        private readonly List<CItem> m_items = new List<CItem>();
    }
}

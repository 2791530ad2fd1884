using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Welvidor.BelviLix.Command;

namespace Welvidor.BelviLix
{
    /// <summary>
    /// A BelviLix panel on a Revit ribbon tab, made from a panel template. Its buttons are added by
    /// applyFoldingLayout, each keyed by the command id of its command class.
    /// </summary>
    public class CRevRibbonPanel
    {
        public event EventHandler visibleChanged;

        /// <summary>
        /// A contextual panel is not folded: marking the panel contextual lays its commands out as
        /// buttons of their own.
        /// </summary>
        public bool isContextual
        {
            get { return m_isContextual; }
            set
            {
                if (value && !m_isContextual)
                {
                    addButtons(m_template.items);
                }
                m_isContextual = value;
            }
        }

        public RibbonPanel panel
        {
            get { return m_panel; }
        }

        public bool visible
        {
            get { return m_panel.Visible; }
            set
            {
                if (m_panel.Visible != value)
                {
                    m_panel.Visible = value;
                    visibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Makes the panel on the named tab, or returns null when there is no template for it.
        /// </summary>
        public static CRevRibbonPanel create(CRevRibbonPanelTemplate template, UIControlledApplication application, String tabName)
        {
            if (template == null)
            {
                return null;
            }
            return new CRevRibbonPanel(template, application.CreateRibbonPanel(tabName, template.name));
        }

        /// <summary>
        /// Lays the template's commands out on the panel: a large item as a button of its own, the
        /// others stacked three high, a lone one as a button.
        /// </summary>
        public void applyFoldingLayout()
        {
            List<CRevRibbonPanelTemplate.CItem> stack = new List<CRevRibbonPanelTemplate.CItem>();
            foreach (CRevRibbonPanelTemplate.CItem item in m_template.items)
            {
                if (item.large)
                {
                    addStack(stack);
                    addButtons(new[] { item });
                }
                else
                {
                    stack.Add(item);
                    if (stack.Count == 3)
                    {
                        addStack(stack);
                    }
                }
            }
            addStack(stack);
        }

        public void resetCommandItemsEnabled(Func<int, bool> isItemEnabled)
        {
            foreach (KeyValuePair<RibbonItem, CommandId> button in m_commandIds)
            {
                button.Key.Enabled = isItemEnabled((int)button.Value);
            }
        }

        private CRevRibbonPanel(CRevRibbonPanelTemplate template, RibbonPanel panel)
        {
            m_template = template;
            m_panel = panel;
        }

        private void addStack(List<CRevRibbonPanelTemplate.CItem> stack)
        {
            if (stack.Count == 1)
            {
                addButtons(stack);
            }
            else if (stack.Count > 1)
            {
                List<PushButtonData> data = stack.Select(buttonData).ToList();
                IList<RibbonItem> added = data.Count == 2 ? m_panel.AddStackedItems(data[0], data[1]) : m_panel.AddStackedItems(data[0], data[1], data[2]);
                for (int i = 0; i < added.Count; i++)
                {
                    m_commandIds[added[i]] = CommandIdAttribute.of(stack[i].commandType);
                }
            }
            stack.Clear();
        }

        private void addButtons(IEnumerable<CRevRibbonPanelTemplate.CItem> items)
        {
            foreach (CRevRibbonPanelTemplate.CItem item in items.ToList())
            {
                m_commandIds[m_panel.AddItem(buttonData(item))] = CommandIdAttribute.of(item.commandType);
            }
        }

        private static PushButtonData buttonData(CRevRibbonPanelTemplate.CItem item)
        {
            PushButtonData data = new PushButtonData(item.commandType.Name, item.text, item.commandType.Assembly.Location, item.commandType.FullName);
            data.ToolTip = item.toolTip;
            return data;
        }

        private readonly CRevRibbonPanelTemplate m_template;

        private bool m_isContextual;

        private readonly RibbonPanel m_panel;

        private readonly Dictionary<RibbonItem, CommandId> m_commandIds = new Dictionary<RibbonItem, CommandId>();
    }
}

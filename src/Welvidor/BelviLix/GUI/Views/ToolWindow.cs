using System;
using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The small modeless window of a tool's options that stays beside Revit while the tool runs.
    /// Its OK and Cancel, or closing it, are handed to the tool's actions, which end the tool's wait
    /// in Revit.
    /// </summary>
    public class ToolWindow : Window
    {
        public ToolWindow()
        {
            Closed += (sender, args) =>
            {
                if (!m_done)
                {
                    CancelAction?.Invoke(this);
                }
            };
        }

        public Action<object> OkAction { get; set; }

        public Action<object> CancelAction { get; set; }

        protected void onOk(object sender, RoutedEventArgs args)
        {
            m_done = true;
            OkAction?.Invoke(this);
            Close();
        }

        protected void onCancel(object sender, RoutedEventArgs args)
        {
            Close();
        }

        private bool m_done;
    }
}

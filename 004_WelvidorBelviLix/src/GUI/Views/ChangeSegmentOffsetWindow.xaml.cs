using System;
using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The modeless segment offset window: OK and Cancel, or closing it, are handed to the tool's
    /// actions, which end the tool's wait in Revit.
    /// </summary>
    public partial class ChangeSegmentOffsetWindow : Window
    {
        public ChangeSegmentOffsetWindow()
        {
            InitializeComponent();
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

        private void onOk(object sender, RoutedEventArgs args)
        {
            m_done = true;
            OkAction?.Invoke(this);
            Close();
        }

        private void onCancel(object sender, RoutedEventArgs args)
        {
            Close();
        }

        private bool m_done;
    }
}

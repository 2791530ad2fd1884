using System.Windows;

namespace Welvidor.BelviLix.GUI.Views
{
    /// <summary>
    /// The device or symbol groups, ticked to be selected or ungrouped.
    /// </summary>
    public partial class CRevDeviceGroupsWindow : Window
    {
        public CRevDeviceGroupsWindow()
        {
            InitializeComponent();
        }
    }
}
